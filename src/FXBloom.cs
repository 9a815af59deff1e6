/*
 * Mobile bloom post-effect on a camera. OnRenderImage renders the source through passes 1, 2 and 3
 * of Hidden/MobileBloom into two 1/8-size temporary textures, then composites with pass 0, binding
 * the result as _Bloom. Start finds the shader and disables the component when image effects,
 * render textures or the shader are unavailable. While SetFXActive(false) is in effect, frames are
 * copied through unchanged.
 */
using UnityEngine;

public class FXBloom : MonoBehaviour {
    private Shader bloomShader;
    public float intensity = 0.45f;
	 private Material apply;
    private RenderTextureFormat rtFormat= RenderTextureFormat.Default;
	private bool _isActive = true;
	 private static FXBloom _instance;
	public static FXBloom Instance
	{
		get
		{
			return GetInstance();
		}
	}

	public bool IsActice
	{
		get
		{
			return _isActive;
		}

		set
		{
			SetFXActive(value);
		}

	}

	public void SetFXActive(bool active)
	{
			// If no instance has registered yet, one is added to Camera.main. Awake registers the
			// first instance.
			if(_instance==null)
		_instance=Camera.main.gameObject.AddComponent<FXBloom>();
		if(active)
		{

			_isActive = true;

		}else
		{
			_isActive = false;

		}
	}
	public static FXBloom GetInstance()
	{
		if(_instance==null)
			_instance=Camera.main.gameObject.AddComponent<FXBloom>();
		
		return _instance;
	}
	void Awake(){
		if(_instance==null)
		_instance=this;
	}
    void Start() {
		FindShaders();
		CheckSupport();
        CreateMaterials();
       
    }
	
	
	void FindShaders() {
		if (!bloomShader)
			bloomShader = Shader.Find("Hidden/MobileBloom");

    }
	
	void CreateMaterials() {    
		if (!apply) {
			apply = new Material(bloomShader);
			apply.hideFlags = HideFlags.DontSave;
		}
	}	
	
	
	
	bool Supported() {
		return SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures && bloomShader != null && bloomShader.isSupported;
	}
	
	bool CheckSupport() {
		if (!Supported()) {
			enabled = false;
			return false;
		}
        // RGB565 is used for the small buffers where the device supports it.
        rtFormat = SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565) ? RenderTextureFormat.RGB565 : RenderTextureFormat.Default;
		return true;
	}
    void OnDisable() {
        if (apply) {
            DestroyImmediate(apply);
            apply = null;
        }
    }
    
    void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if(_isActive!=true)
		{
			Graphics.Blit(source,destination);
			return;
		}
        // Integer division truncates: a 1920x1080 source gives 240x135 buffers.
        RenderTexture bt1 = RenderTexture.GetTemporary(source.width / 8, source.height / 8, 0, rtFormat);  
        RenderTexture bt2 = RenderTexture.GetTemporary(source.width / 8, source.height / 8, 0, rtFormat);
        
        // OnDisable destroyed the material; it is built again after the component is re-enabled.
        CreateMaterials();
        // The shader gets 1 - intensity, so intensity 0.45 sends 0.55.
        apply.SetFloat("_Parameter", 1.0f-intensity); 
        Graphics.Blit(source, bt1, apply, 1);		
        Graphics.Blit(bt1, bt2, apply, 2);
        Graphics.Blit(bt2, bt1, apply, 3);

        apply.SetTexture("_Bloom", bt1);
        Graphics.Blit (source, destination, apply, 0);
        
        // The temporaries are released every frame after the final blit.
        RenderTexture.ReleaseTemporary(bt1);
        RenderTexture.ReleaseTemporary(bt2);
    }
   

}//class
