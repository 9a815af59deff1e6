/*
 * Bloom image effect on a camera: bright parts of the frame are taken at low resolution, blurred
 * both ways and blended back. tweenBloom starts an intensity animation. Update advances it with
 * scaled frame time and fires a one-shot callback at the end.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
public class IMGE_Bloom : IMGE_Base {
	
	//目标发光值
	private float sourceValue;
	private float targetValue;
	
	private float intensity_bloom = 0.4f;
	private float duration = 0.5f;
	private float current_time = 0; //当前时间
	private bool m_isPlay = false; //展现动画
	private EVENT_ELEMENT callback; //回调函数
	private int m_showMode = 0; //动画类型 //1 正弦动画 || 0 线性动画
	public float Intensity {
		get {
			return intensity_bloom;
		}
		set {
			intensity_bloom = value;
		}
	}
	
	void Awake ()
	{
		// Set before setActive, which looks the shader up by this name.
		shaderName = "Hidden/Bloom";
		
		sourceValue = intensity_bloom;
		targetValue = intensity_bloom;
		
		setActive( true );
		
		setRenderTextureSize( size_tmpRenderTexture );
	}
	
	public void tweenBloom( float fFrom , float fTo , float fDuration , int tMode = 0 , EVENT_ELEMENT cb = null ) {
		sourceValue = fFrom;
		targetValue = fTo;
		// Update replaces this on its next run with a value near fFrom.
		intensity_bloom = fTo;
		duration = fDuration;
		current_time = 0.0f;
		m_showMode = tMode;
		callback = cb;
		m_isPlay = true;
	}
	
	void Update() {
		if( !m_isActive ) return;
		if( !m_isPlay ) return;
		
		current_time += Time.deltaTime;
		float param = current_time / duration ;
		if( m_showMode == 1 ) {
			// Mode 1 rises and falls. Halfway the sine is 1, giving targetValue; at the end it is
			// 0, back at sourceValue.
			intensity_bloom = Mathf.Lerp( sourceValue , targetValue , Mathf.Sin( Mathf.PI * param ) );
		} else {
			intensity_bloom = Mathf.Lerp( sourceValue , targetValue , param );
		}		
		if( param >= 1 ) {
			if( callback != null ) {
				// Called once with null, then cleared so it cannot fire again.
				callback( null );
			}
			callback = null;
			m_isPlay = false;
		}
		
	}
	
	void OnRenderImage( RenderTexture source , RenderTexture destination ) {
		
		if( !m_isActive ) {
			Graphics.Blit( source , destination );
			return;
		}
		
		//低分辨率暴光
		RenderTexture lowRT1 = RenderTexture.GetTemporary( renderTexture_width , renderTexture_height , 0 , rtFormat );
		//低分辨率高斯模糊
		RenderTexture lowRT2 = RenderTexture.GetTemporary( renderTexture_width , renderTexture_height , 0 , rtFormat );
		
		// Example: intensity 0.4 passes 0.6 to the shader.
		m_Material.SetFloat( "_Parameter" , 1.0f - intensity_bloom );
		
		//pass1 ， 处理曝光以下的东西，输出的就是高亮度的东西
		Graphics.Blit( source , lowRT1 , m_Material , 1 );
		//pass2 ， 横向模糊（光晕）
		Graphics.Blit( lowRT1 , lowRT2 , m_Material , 2 );
		//pass3 ， 纵向模糊（光晕）
		Graphics.Blit( lowRT2 , lowRT1 , m_Material , 3 );
		//pass0 , 通过高亮度混合处理后的颜色，输出最终效果
		m_Material.SetTexture( "_Bloom" , lowRT1 );
		Graphics.Blit( source , destination , m_Material , 0 );
		
		// Both temporary textures are returned on every frame.
		RenderTexture.ReleaseTemporary( lowRT1 );
		RenderTexture.ReleaseTemporary( lowRT2 );
		
	}
}
