/*
 * Mirrors CAssetUpdateManager's per-file and overall download progress on two sliders, but only
 * while setActive(true) is in effect. CVersionManager hides them in its Start and turns them on
 * when the asset update begins.
 */
using UnityEngine;

public class UIDownLoadSlider : MonoBehaviour
{
    public UISlider slider_uint;
    public UISlider slider_whole;

    public static UIDownLoadSlider Instance;
    void Awake()
    {
        // Only the first instance becomes Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private bool m_isActive = false;
    public void setActive(bool active)
    {
        // The flag gates Update, so the sliders stop following progress once hidden.
        m_isActive = active;
        if(slider_uint != null)
        {
            slider_uint.gameObject.SetActive(active);
        }

        if(slider_whole != null)
        {
            slider_whole.gameObject.SetActive(active);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isActive)
        {
            slider_uint.value = CAssetUpdateManager.getInstance().DownloadProgress_Single;
            slider_whole.value = CAssetUpdateManager.getInstance().DownloadProgress_Whole;
        }
    }
}
