/*
 * Runs the timeline of one visual effect. Each Run call first counts down the delay, then counts
 * the playing phase up to duration, and calls overridable hooks at start, on each tick and at the
 * end. Subclasses override onEffectPlay, onUpdate and onEffectEnd rather than Update, because the
 * timing only advances when an owner calls Run. play resets every counter. In Loop mode, reaching
 * the end calls play again, so the delay phase repeats on each cycle.
 */
using UnityEngine;

public class BaseEffect : MonoBehaviour ,IEffect
{
    public enum ModeType
    {
        Once,
        Loop
    }

    public string NameEffect = "effect";
    public ModeType modeType = ModeType.Once;
    public float duration = 2f;
    public float delay = 0f;

    public bool ingoreTimeScale = false;

    protected float m_timedelta;
    protected float m_fDelayBuf;
    protected float m_fDurationBuf;
    protected bool m_bIsPlay;
    protected bool m_bIsStart;
    protected bool m_bIsOver;

    public bool IsPlay
    {
        get { return m_bIsPlay; }
    }

    public float DurationRate
    {
        // Clamped to 0..1. durationRate below is the raw ratio, which goes past 1 on the tick that
        // ends the effect. Both divide by duration, so a zero duration gives no finite ratio.
        get { return Mathf.Clamp01(m_fDurationBuf / duration); }
    }
    public float durationRate
    {
        get { return (m_fDurationBuf / duration); }
    }

    public virtual void play()
    {
        m_bIsPlay = true;
        m_bIsStart = false;
        m_bIsOver = false;
        m_fDelayBuf = 0;
        m_fDurationBuf = 0;
        

    }

    public virtual void stop()
    {
        m_bIsPlay = false;
        // Setting m_bIsOver makes Run return at once until play is called again.
        m_bIsOver = true;
        m_bIsStart = false;
    }

	//size
	public virtual void resize(float size)
	{
	
	}
    //events
    protected virtual void onEffectPlay()
    {

    }

    protected virtual void onEffectEnd()
    {

    }

    protected virtual void onUpdate()
    {

    }

    protected virtual void onDestroy()
    {
      
    }

    protected virtual void onInit()
    {

    }

    public void Init()
    {
        onInit();
    }

    public void Run()
    {
        if (m_bIsOver) return;
        // Unscaled time lets the effect keep running while Time.timeScale is 0.
        m_timedelta = ingoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_bIsStart)
        {
            //run
            if (m_bIsPlay)
            {
                m_fDurationBuf += m_timedelta;
                // The check is strictly greater. With duration 2 and 0.5 s ticks, the fourth tick
                // reaches 2.0 and still calls onUpdate; the fifth reaches 2.5 and ends or restarts
                // the effect.
                if (m_fDurationBuf > duration)
                {
                    //结束
                    if (modeType == ModeType.Once)
                    {
                        m_bIsPlay = false;
                        onEffectEnd();
                        m_bIsOver = true;
                        m_bIsStart = false;
                    }
                    else if (modeType == ModeType.Loop)
                    {
                        // play zeroes both buffers and clears m_bIsStart, so the next Run
                        // re-enters the delay branch and onEffectPlay fires again once the delay
                        // has passed.
                        play();
                    }
                }
                else
                {

                    onUpdate();
                }

            }
        }
        else 
        {
            //延时
            m_fDelayBuf += m_timedelta;
            // Because the test is strictly greater, even a zero delay needs one positive time
            // step. With scaled time at timeScale 0, the effect never starts.
            if (m_fDelayBuf > delay)
            {
                m_bIsStart = true;
                // The object is re-activated here in case it was hidden while the effect waited
                // out its delay.
                if (!this.gameObject.activeSelf)
                    this.gameObject.SetActive(true);
                onEffectPlay();
            }

            
        }
    }

    /// <summary>
    /// This Unity message only forwards to the overridable hook.
    /// </summary>
    void OnDestroy()
    {
        onDestroy();
    }
   

}
