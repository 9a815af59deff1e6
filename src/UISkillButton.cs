/*
 * Drives a skill button's mask fill, either set at once or animated linearly over a duration.
 * Awake makes sure the button and its alpha and scale tweens exist on the same object. UISkillRoll
 * reads each button's tweens and family when it changes the selection.
 */
using UnityEngine;

/// <summary>
/// UI Skill Button
/// </summary>
public class UISkillButton : MonoBehaviour
{
    public string skillName = string.Empty;
    public string typeFamily = string.Empty;
    public int family = 0;
    public UIButton uiButton;
    public UISprite uiMask;
    public UISprite uiBoard;
	public TweenAlpha talpha;
	public TweenScale tscale;
	
	private float m_targetValue = 0f;
	private float m_sourceValue = 0f;
	private float m_duration = 0f;
	private float buf_duration = 0f;

	private bool m_isLerp = false;

	public float Value
	{
		get
		{
			return uiMask.fillAmount;
		}
	}
	// Use this for initialization
	private void Awake () {
		uiButton =this.gameObject.GetComponent<UIButton>();
		if(uiButton == null){
			uiButton = this.gameObject.AddComponent<UIButton>();
		}
		
		if(uiBoard == null){
			uiBoard = this.gameObject.GetComponent<UISprite>();
			uiBoard.spriteName = "ABC";
		}
		
		talpha = this.gameObject.GetComponent<TweenAlpha>();
		if(talpha== null){
			talpha = this.gameObject.AddComponent<TweenAlpha>();
		}
		tscale = this.gameObject.GetComponent<TweenScale>();
		if(tscale == null){
			tscale = this.gameObject.AddComponent<TweenScale>();
		}
	}
	
	public void setToValue(float target, float duration)
	{
		// Clamping comes first, so a target of 1.5 is treated as 1. The early return skips the
		// work when the mask already shows the target.
		target = Mathf.Clamp01(target);
		
		if(uiMask == null)
			return;
			
		if(target == uiMask.fillAmount)
			return;
		
		if(duration > 0)
		{
			m_sourceValue   = uiMask.fillAmount;
			buf_duration = 0;
			m_isLerp			= true;
		}
		else
		{
			// With no duration the fill jumps at once, and m_isLerp is cleared, so Update never
			// divides by a zero duration.
			m_sourceValue = target;
			uiMask.fillAmount = target;
			m_isLerp		  = false;
		}
		
		m_targetValue= target;
		m_duration   = duration;
	}	
	
	public void setButtonEventID( string strID)
	{
		if(uiButton != null)
		{
			uiButton.eventID = strID;
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if(m_isLerp)
		{			
			if(uiMask == null)
				return;
				
			// Unscaled time keeps the fill moving while Time.timeScale is zero. Example: going
			// from 0 to 1 over 2 s, the fill is 0.25 after 0.5 s. Once elapsed time passes 2 s it
			// snaps to 1 and stops.
			buf_duration += Time.unscaledDeltaTime;
			
			float time = buf_duration / m_duration;
			
			if(time > 1)
			{
				m_isLerp = false;
				uiMask.fillAmount = m_targetValue;
			}
			else
			{
			    uiMask.fillAmount = Mathf.Lerp(m_sourceValue, m_targetValue, time);
			}
		}
	}
}
