/*
 * Drives the launch screen through two phases: installing the base package, then downloading
 * updates. Start waits two frames, then asks CGameVersion for an install check, passing
 * check_need_install and install_call_back. After any install, install_call_back initialises the
 * global paths, and their callback sets isCheckInstall. That flag switches Update from mirroring
 * install progress to the update phase. The first update starts by itself and later ones on a
 * double tap; while isStart is true, Update copies CGameFileUpdate's progress, speed and status
 * into the UI, and update_call_back either loads scene 1 or resets for a retry.
 */
using UnityEngine;
using System.Collections;
using System;

public class CGameUpdateView : MonoBehaviour
{
    /// <summary>
    /// Kept across scene loads in Awake and given a CGameUIStartView component; nothing happens to
    /// it when unassigned.
    /// </summary>
    public GameObject StartView;
    public UISlider slider_progress;
    public UISlider slider_progress_whole;
    public UILabel label_version;
    public UILabel label_info;

    /// <summary>
    /// True while an update is running; update_call_back clears it on failure, so Update goes back
    /// to waiting for a double tap.
    /// </summary>
    bool isStart;
    /// <summary>
    /// Set only in callback_init_global_settings; until then Update shows install progress and
    /// returns early.
    /// </summary>
    bool isCheckInstall;
    /// <summary>
    /// Lets the first update start without input; once cleared, every retry needs a double tap.
    /// </summary>
    bool firstStartUpdate = true;

    void Awake()
    {
        if(label_version != null)
        {
            label_version.text = "Version " + CGameVersion.Version_Current;
        }
        if(label_info != null)
        {
            label_info.text = string.Empty;
        }

        if(StartView != null)
        {
            DontDestroyOnLoad(StartView);
            StartView.AddComponent<CGameUIStartView>();
        }
        // -1 is Unity's never-sleep value, so the screen stays on, and runInBackground keeps the
        // app running when it loses focus.
        Screen.sleepTimeout = -1;
        Application.runInBackground = true;
    }

	// Use this for initialization
	IEnumerator Start () 
    {
        slider_progress.gameObject.SetActive(false);
        slider_progress_whole.gameObject.SetActive(false);
        yield return null;

        if(label_version != null)
        {
            label_version.text = "Version " + CGameVersion.Version_Current;
        }
        
        yield return null;

        // The first callback runs only when an install is needed; the second runs after the
        // install, or at once with false when none is needed.
        CGameVersion.getInstance().start_install(new EVENT_ELEMENT(check_need_install), new EVENT_ELEMENT(install_call_back));
	}

    private void check_need_install(object e)
    {
        // e is true when the stored version is below the base package version.
        if((bool)e) //需要更新
        {
            if (label_info != null)
            {
                label_info.text = "正在安装 (此过程不消耗流量)";
            }
            if(slider_progress_whole != null)
            {
                slider_progress_whole.gameObject.SetActive(true);
            }
        }
    }

    private void install_call_back(object e)
    {
        // Re-reads the version file the install may have written, so the label below shows the
        // installed version.
        CGameVersion.getInstance().refresh();

        //刷新版本号
        if(label_version != null)
        {
            label_version.text = "Version " + CGameVersion.Version_Current;
        }

        // The update phase in Update is unlocked only through this callback, after the paths are
        // set up.
        GlobalPath.init_global_path(this,new EVENT_ELEMENT(callback_init_global_settings));

    }

    private void callback_init_global_settings(object e)
    {
        isCheckInstall = true;
        if(slider_progress_whole != null)
        {
            slider_progress_whole.gameObject.SetActive(false);
        }
    }

    private void update_call_back(object e)
    {
        // false comes back when the update failed, for example when CGameVersion could not
        // download the version list; the UI returns to the idle prompt.
        if (!(bool)e)
        {
            CHttpHelper.SendInformationPoint(13, "0", " ");

            isStart = false;
            if(label_info != null)
            {
                label_info.text = "双击屏幕开始游戏";
            }
            if(slider_progress != null)
            {
                slider_progress.gameObject.SetActive(false);
            }
            if(slider_progress_whole != null)
            {
                slider_progress_whole.gameObject.SetActive(false);
            }
        }
        else
        {
            CHttpHelper.SendInformationPoint(12, "0", " ");

            if(label_info != null)
            {
                label_info.text = "正在玩命加载中。。。";
            }
            // Scene index 1 is loaded only after an update reports success.
            Application.LoadLevel(1);
        }
    }

    private void start_update_lgc()
    {
        CHttpHelper.SendInformationPoint(7, "0", " ");

        CGameVersion.getInstance().start_update(new EVENT_ELEMENT(update_call_back));
        // Setting isStart makes Update show the version and download progress from the next frame
        // on.
        isStart = true;
    }

    /// <summary>
    /// Waits one frame, so the first update begins on the frame after Update schedules it.
    /// </summary>
    IEnumerator asyn_start_update_lgc()
    {
        yield return null;
        start_update_lgc();
    }
	
	/// <summary>
	/// Picks the largest unit that keeps the value at least 1 and rounds to two decimals: 500 gives
	/// "500 b/s", 1536 gives 1536/1024 = 1.5, so "1.5 Kb/s", and 3145728 gives "3 Mb/s".
	/// </summary>
	public string get_web_speed(float bPersec)
    {
        float kbPersec = bPersec / 1024.0f;

        if (kbPersec < 1.0f)
        {
            return Math.Round(bPersec, 2) + " b/s";
        }

        float mbPersec = kbPersec / 1024.0f;

        if(mbPersec < 1.0f)
        {
            return Math.Round(kbPersec, 2) + " Kb/s";
        }

        return Math.Round(mbPersec, 2) + " Mb/s";
    }
	// Update is called once per frame
	void Update () 
    {
        // Install phase: only the whole-progress slider moves, following Install_Progress.
        if (!isCheckInstall)
        {
            if (slider_progress_whole != null)
            {
                slider_progress_whole.value = CGameFileUpdate.Install_Progress;
            }
            return;
        }

        if (!isStart)
        {
            if (firstStartUpdate)
            {
                firstStartUpdate = false;
                StartCoroutine(asyn_start_update_lgc());

            }
            else
            {
                // Reached only after a failed update, since firstStartUpdate is already false; a
                // double tap retries.
                if (InputMotion.DeviceInputDoubleDown())
                {
                    start_update_lgc();
                }
            }
        }
        else
        {
            if (label_version != null)
            {
                label_version.text = "Version " + CGameVersion.Version_Current;
            }

            if (slider_progress != null)
            {
                // Each slider is shown the first time its progress rises above zero and is never
                // hidden here; update_call_back hides both on failure.
                if (CGameFileUpdate.Single_Progress > 0)
                {
                    if (!slider_progress.gameObject.activeSelf)
                    {
                        slider_progress.gameObject.SetActive(true);
                    }
                }

                slider_progress.value = CGameFileUpdate.Single_Progress;
            }

            if (slider_progress_whole != null)
            {
                if (CGameFileUpdate.Total_Progress > 0)
                {
                    if (!slider_progress_whole.gameObject.activeSelf)
                    {
                        slider_progress_whole.gameObject.SetActive(true);
                    }
                }

                slider_progress_whole.value = CGameFileUpdate.Total_Progress;
            }

            if (label_info != null)
            {
                // A negative Download_Speed shows the status tag alone, without the speed suffix.
                if (CGameFileUpdate.Download_Speed < 0)
                { 
                    label_info.text = CGameFileUpdate.info_updatefile_tag;
                    return;
                }

                string info = string.Format("{0} ({1})", CGameFileUpdate.info_updatefile_tag,get_web_speed(CGameFileUpdate.Download_Speed));
                label_info.text = info;
            }
        }
	}

   
}
