/*
 * Shared base for camera image effects. setActive checks device support, builds the material from
 * shaderName and toggles the component. setRenderTextureSize derives the reduced buffer size from
 * the screen.
 */
using UnityEngine;

public class IMGE_Base : MonoBehaviour {
	
	public string shaderName = string.Empty;
	protected Material m_Material = null;
	protected bool m_isActive = false;

	
	//低分辨率高斯的时候用的
	protected int m_size_tmpRenderTexture = 4;
	public int size_tmpRenderTexture {
		get {
			return m_size_tmpRenderTexture;
		}
		set {
			m_size_tmpRenderTexture = value;
			setRenderTextureSize( m_size_tmpRenderTexture );
		}
	}
	
	protected int renderTexture_height = 256;
	protected int renderTexture_width = 256;
	protected RenderTextureFormat rtFormat = RenderTextureFormat.Default;
	
	/// <summary>
	/// The material is made once and reused. Unity compares a destroyed material equal to null, so
	/// turning the effect back on builds a new one.
	/// </summary>
	public void setActive( bool active ) {
		
		if( !CheckSupport() ) {
			enabled = false;
			m_isActive = false;
			return;
		}
		
		if( shaderName == string.Empty ) {
			enabled = false;
			m_isActive = false;
			return;
		}
		
		if( active ) {
			if( m_Material == null ) {
				Shader sh = Shader.Find( shaderName );
				if( sh == null || !sh.isSupported ) {
					enabled = false;
					return;
				}
				m_Material = new Material( sh );
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			enabled = true;
			m_isActive = true;
		} else if( m_Material ) {
			DestroyImmediate( m_Material );
			m_isActive = false;
			enabled = false;
		}

	}
	
	//渲染尺寸
	public void setRenderTextureSize( int size ) {
		// Integer division: a 1920x1080 screen with size 4 gives 480x270. A size of 0 throws.
		renderTexture_height = Screen.height / size;
		renderTexture_width = Screen.width / size;
	}

	protected bool CheckSupport() {
		if( !SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures ) {
			return false;
		}
		// Also picks the format later used for the temporary render textures.
		rtFormat = SystemInfo.SupportsRenderTextureFormat( RenderTextureFormat.RGB565 ) ? RenderTextureFormat.RGB565 : RenderTextureFormat.Default;

		return true;
	}

}
