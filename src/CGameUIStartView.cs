using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Start screen singleton; Close removes it at once.
/// </summary>
public class CGameUIStartView : MonoBehaviour
{

    static CGameUIStartView g_instance;
    UIPanel panel;

    public CGameUIStartView()
    {
    }

    public static CGameUIStartView getInstance()
    {
        return g_instance;
    }

    void Awake()
    {
        if (g_instance == null)
        {
            g_instance = this;
        }
    }


    //立即关闭游戏初始界面
    public void Close()
    {
        // Clears the instance before destroying it so getInstance does not return a destroyed
        // view.
        g_instance = null;
        DestroyImmediate(gameObject);
    }

    IEnumerator panel_alpha_falloff(float duration)
    {
        float elapsed = 0;
        // Unscaled time keeps the fade running while the time scale is 0. Example: with duration = 2 and
        // 1 second gone, alpha is 0.5.
        while (elapsed < duration)
        {
            elapsed  += Time.unscaledDeltaTime;
            panel.alpha = 1 - elapsed / duration;
            yield return null;
        }
        DestroyImmediate(gameObject);
    }
}
