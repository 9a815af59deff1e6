/*
 * Plays a named clip on a child Animation and tracks its length with unscaled time, so a callback
 * can run once the clip has finished even while the game is paused. It also exposes a refresh
 * event name and a class name through IUpdateControl.
 */
using UnityEngine;

public class UIAnimation : MonoBehaviour, IUpdateControl {

    public string t_refreshEvent = string.Empty;		// time refresh callback event

    public GameObject efx_point;

    private Animation anima;

    private float m_current_time;
    private float m_clip_length;
    private bool m_isPlay = false;

    private EVENT_ELEMENT callback = null;

    private string m_clipName = string.Empty;

    [HideInInspector]
    [SerializeField]
    protected string m_className = string.Empty;

    public bool isPlay
    {
        get {
            return this.m_isPlay;
        }
    }

    public string clipName
    {
        get {
            return this.m_clipName;
        }
    }

    #region IUpdateControl stuff

    public string refreshEvent {
        get {
            return this.t_refreshEvent;
        }
        set {
            this.t_refreshEvent = value;
        }
    }

    public string className
    {
        get {
            return this.m_className;
        }
        set {
            this.m_className = value;
        }
    }

    #endregion

    void Awake() {
        this.anima = this.gameObject.GetComponentInChildren<Animation>();
    }

    void Start()
    {
        if (this.efx_point == null) {
            this.efx_point = this.gameObject;
        }
    }

    /// <summary>
    /// On success this also records the clip's length and name, which Update and clipName then use.
    /// </summary>
    private bool checkClipExist(string clipName)
    {
        if (this.anima != null) {
            AnimationClip clip = this.anima.GetClip(clipName);
            if (clip != null) {
                m_clip_length = clip.length;
                this.m_clipName = clipName;
                return true;
            }
        }
        return false;
    }

    public void play(string clipName, EVENT_ELEMENT ecall = null) {
        if (this.checkClipExist(clipName)) {
            this.anima.Play(clipName);
            this.callback = ecall;
            this.m_current_time = 0.0f;
            this.m_isPlay = true;
        }
        else {
            // A missing clip still calls the callback at once, so code waiting on the animation
            // carries on.
            DebugConsole.LogWarn("UIAnimation can not find clip :" + clipName, 3);
            if (ecall != null) {
                ecall(null);
            }
        }
    }

    void Update()
    {
        if (this.m_isPlay) {
            // Unscaled time keeps counting when Time.timeScale is 0.
            this.m_current_time += Time.unscaledDeltaTime;
            
            // The callback runs on the first frame past the clip length, and isPlay turns false on
            // that same frame; for a 1 s clip with 0.3 s frames, that is the fourth frame, at 1.2
            // s.
            if (this.m_current_time > this.m_clip_length && this.callback != null) {
                this.callback(null);
                this.callback = null;
            }
            this.m_isPlay = this.m_current_time <= this.m_clip_length;
        }
    }
}
