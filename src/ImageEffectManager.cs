/*
 * Singleton on the main camera. Awake adds IMGE_Bloom and IMGE_Vortex to the main camera,
 * disabled, with the inspector intensity and angle. Activation and tween calls are forwarded to
 * those two effects. It can also set a shader's maximumLOD by name.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class ImageEffectManager:MonoBehaviour
{
    //blooming
    public float Bloom_Intensity = 0.4f;
    //vortex
    public float Vortex_Angle;
    private IMGE_Bloom im_bloom;
    private IMGE_Vortex im_vortex;

    private static ImageEffectManager g_instance;
   
	public static ImageEffectManager getInstance()
    {
        if (g_instance == null)
        {
            // An existing component on Camera.main is reused before a new one is added. Adding one
            // runs Awake, which adds the two effects.
            g_instance = Camera.main.gameObject.GetComponent<ImageEffectManager>();
            if (g_instance == null)
            {
                g_instance=Camera.main.gameObject.AddComponent<ImageEffectManager>();
               
            }
        }
        return g_instance;
    }
    //改变shader版本
    public void setShaderLOD(string shaderName, int Lod)
    {
        Shader shader =Shader.Find(shaderName);
        // Shader.Find returns null for a shader not in the build; there is nothing to set then.
        if (shader != null)
            shader.maximumLOD = Lod;
    }

    void Awake()
    {
        
		// The effects go on Camera.main, which may not be the camera this component sits on.
		im_bloom= Camera.main.gameObject.AddComponent<IMGE_Bloom>();
        im_bloom.Intensity = Bloom_Intensity;
        im_bloom.setActive(false);
        im_vortex = Camera.main.gameObject.AddComponent<IMGE_Vortex>();
        im_vortex.Angle = Vortex_Angle;
        im_vortex.setActive(false);

	
    }

    public void activeBloom(bool active)
    {
        im_bloom.setActive(active);
    }

    public void activeVortex(bool active)
    {
        im_vortex.setActive(active);
    }
    //tween
    public void tweenBloom(float fFrom, float fTo,float fDuration, int tMode = 0, EVENT_ELEMENT cb = null)
    {
        im_bloom.tweenBloom(fFrom, fTo, fDuration, tMode, cb);
    }

    public void tweenVortex(float fFrom,float fTo,float fDuration,EVENT_ELEMENT cb=null)
    {
        im_vortex.tweenVortex(fFrom, fTo, fDuration, cb);
    }

}
