/*
 * Mirrors asset bundle loading progress on two sliders: slider2 follows the global progress
 * through smoothToVaule, and slider takes the per-unit progress directly each frame.
 */
using UnityEngine;

/// <summary>
/// Progress Slider
/// </summary>
public class UILoadProgress : MonoBehaviour {

	public UISlider slider;
	public UISlider slider2;
	public bool IsActive = true;

	void OnEnable()
	{
        if (slider2 != null)
        {
            slider2.smoothToVaule(0f, 0f);
        }

        if (slider != null)
        {
            slider.smoothToVaule(0f, 0f);
        }
	}

	void Update () {		
		if(IsActive){
			if(slider2 != null){
                float p = CAssetBundleManager.getInstance().getGlobalProgress();
                // The first argument is 0 when progress is at or beyond either end, and 0.2 only
                // while it lies strictly between 0 and 1.
                if (p <= 0f || p>=1f)
                {
                    slider2.smoothToVaule(0f, p);
                }
                else
                {
                    slider2.smoothToVaule(0.2f, p);
                }
			}
			
			if(slider != null){
                slider.value = CAssetBundleManager.getInstance().getUnitProgress();
			}
		}
	}
	
}
