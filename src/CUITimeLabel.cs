/*
 * Runs a one-second countdown, or shows the system clock, on a UILabel and notifies Lua-side
 * listeners through CMessageTranslator when the countdown ends. startTime registers a repeating
 * CTimer whose callback, updateTime, decrements m_Time and calls updateLabel. updateLabel formats
 * the remaining seconds with m_strFormat and, once m_Time reaches zero, fires callLua and removes
 * the timer. timeID holds the current timer handle, and stopTimer, OnDisable and startTime release
 * it.
 */
using System;
using UnityEngine;

public class CUITimeLabel : MonoBehaviour, IUpdateControl
{
    [SerializeField]
    private UIButtonColor.SEND_TYPE callBackType;
    [SerializeField]
    private string callBackEvent = string.Empty;
    [SerializeField, HideInInspector]
    protected string m_className = string.Empty;
    [SerializeField]
    protected string m_strRefreshEvent = string.Empty;
    [SerializeField]
    private string m_strFormat = string.Empty;
    [SerializeField]
    private bool systemTime;
    [SerializeField]
    private bool useTimeClick;
    /// <summary>
    /// When m_Time is a multiple of this rate, updateLabel sends callBackEvent to the network with
    /// m_Time divided by the rate; for example, rate 5 with 20 seconds left sends 4.
    /// </summary>
    [SerializeField]
    private int timeClickRate = 1;
    private int m_Time;
    /// <summary>
    /// Zero means no timer is registered; updateLabel checks this before firing the end callback.
    /// </summary>
    private int timeID;
    public UILabel lblTime;
    private TimeSpan timeSpan;

    private void callLua()
    {
        if ((this.callBackType == UIButtonColor.SEND_TYPE.BOTH) || (this.callBackType == UIButtonColor.SEND_TYPE.NET))
        {
            CMessageTranslator.getInstance().passToNet(this.callBackEvent, 0);
        }
        if ((this.callBackType == UIButtonColor.SEND_TYPE.BOTH) || (this.callBackType == UIButtonColor.SEND_TYPE.MAIN))
        {
            CMessageTranslator.getInstance().passToMainDirect(this.callBackEvent, 0);
        }
    }

    /// <summary>
    /// Pads 0 to 9 with a leading zero, so 5 becomes "05" while 12 or 100 stay unchanged.
    /// </summary>
    private string changeOneTime(int value)
    {
        return ((value <= 9) ? ("0" + value) : value.ToString());
    }

    private void OnDisable()
    {
        if (this.timeID != 0)
        {
            CTimer.getInstance().removeTimer(this.timeID);
        }
    }

    public void startTime(int value)
    {
        // A zero or negative start stops any running timer, fires the callback at once and starts
        // no timer.
        if (value <= 0)
        {
            this.stopTimer();
            this.callLua();
        }
        else
        {
            // Falls back to a UILabel on the same GameObject; if none is found, no timer starts
            // and no callback fires.
            if (this.lblTime == null)
            {
                this.lblTime = base.gameObject.GetComponent<UILabel>();
            }
            if (this.timeID != 0)
            {
                CTimer.getInstance().removeTimer(this.timeID);
                this.timeID = 0;
            }
            if (this.lblTime != null)
            {
                if (this.systemTime)
                {
                    UnityEngine.Debug.Log(1);
                    // Clock mode ignores value and passes -1 as the last addTimer argument;
                    // countdown mode passes the remaining seconds.
                    this.timeID = CTimer.getInstance().addTimer(1f, new EVENT_ELEMENT(this.updateTime), true, -1);
                }
                else
                {
                    this.m_Time = value;
                    this.timeID = CTimer.getInstance().addTimer(1f, new EVENT_ELEMENT(this.updateTime), true, this.m_Time);
                }
                this.updateLabel();
            }
        }
    }

    public void stopTimer()
    {
        if (this.timeID != 0)
        {
            CTimer.getInstance().removeTimer(this.timeID);
            this.timeID = 0;
        }
    }

    /// <summary>
    /// The label is redrawn from the last computed span (or the clock), so a new format takes effect
    /// before the next tick; without {3} the days are folded into the hours, as updateLabel does.
    /// </summary>
    public void timeFormat(string value)
    {
        this.m_strFormat = value;
        if (this.lblTime != null)
        {
            this.lblTime.text = this.systemTime ? DateTime.Now.ToString(this.m_strFormat) :
                string.Format(this.m_strFormat, new object[] { this.changeOneTime(this.m_strFormat.IndexOf("{3}") != -1 ? this.timeSpan.Hours : (this.timeSpan.Days * 24) + this.timeSpan.Hours), this.changeOneTime(this.timeSpan.Minutes), this.changeOneTime(this.timeSpan.Seconds), this.changeOneTime(this.timeSpan.Days) });
        }
    }

    private void updateLabel()
    {
        if (this.lblTime != null)
        {
            if (this.systemTime)
            {
                this.lblTime.text = DateTime.Now.ToString(this.m_strFormat);
            }
            else if (this.m_Time > 0)
            {
                if (this.useTimeClick && ((this.m_Time % this.timeClickRate) == 0))
                {
                    int time = this.m_Time / this.timeClickRate;
                    CMessageTranslator.getInstance().passToNet(this.callBackEvent, time);
                }
                // 90000 seconds is 1 day and 1 hour, so a format containing {3} gets "01" hours
                // and "01" days, while without it the hours become 25.
                this.timeSpan = new TimeSpan(0, 0, this.m_Time);
                if (this.m_strFormat.IndexOf("{3}") != -1)
                {
                    this.lblTime.text = string.Format(this.m_strFormat, new object[] { this.changeOneTime(this.timeSpan.Hours), this.changeOneTime(this.timeSpan.Minutes), this.changeOneTime(this.timeSpan.Seconds), this.changeOneTime(this.timeSpan.Days) });
                }
                else
                {
                    this.lblTime.text = string.Format(this.m_strFormat, this.changeOneTime((this.timeSpan.Days * 24) + this.timeSpan.Hours), this.changeOneTime(this.timeSpan.Minutes), this.changeOneTime(this.timeSpan.Seconds));
                }
            }
            else if (this.timeID != 0)
            {
                // Reached once m_Time is 0 or less; clearing timeID makes the callback fire only
                // once.
                this.callLua();
                CTimer.getInstance().removeTimer(this.timeID);
                this.timeID = 0;
            }
        }
    }

    private void updateTime(object e)
    {
        if (!this.systemTime)
        {
            // Decrementing before redrawing means a start of 2 shows 2, then 1, and the second
            // tick reaches 0 and ends.
            this.m_Time--;
        }
        this.updateLabel();
    }

    public string className
    {
        get
        {
            return this.m_className;
        }
        set
        {
            this.m_className = value;
        }
    }

    public string refreshEvent
    {
        get
        {
            return this.m_strRefreshEvent;
        }
        set
        {
            this.m_strRefreshEvent = value;
        }
    }
}
