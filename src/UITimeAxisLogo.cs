/*
 * Moves a logo along a horizontal track, where a value in 0..1 maps to x = value * weightBoard.
 * The move is either set at once or animated linearly, optionally with a sine-shaped lift above
 * the base height. Update only animates after setActive(true), because the active flag starts
 * false.
 */
using UnityEngine;

public class UITimeAxisLogo : MonoBehaviour {
	
	public string family = "normal";
	public string camp = string.Empty;
	[HideInInspector]
	public int weightBoard =100;
	
	private UISprite bgSprite;
	private UISprite sprite;
	
	protected float m_sourceHeight;
	protected float m_currentHeight;

	public float boundHeight = 50;
	public float boundSpeed  = 8;
	public float boundSmooth = 0.3f;

	private bool m_isBound = false;

	public void setActive(bool active)
	{
		m_isActive = active;
	}

	public void activeSelectSprite(bool active)
	{
		
	}

    public UISprite spriteLogo
    {
        get
        {
            return sprite;
        }
    }

    public void setBgSprite(string strName)
    {
        if (bgSprite == null)
        {
            // Repeats the lookup Awake does when bgSprite is still unset.
            var sp = gameObject.transform.FindChild("bg_point");
            if (sp != null)
            {
                bgSprite = sp.gameObject.GetComponent<UISprite>();
            }            
        }

        if (bgSprite != null)
        {
            bgSprite.spriteName = strName;
        }
    }

    public void setLogoSprite(string strName)
    {
        if (sprite == null)
        {
            sprite = gameObject.GetComponent<UISprite>();

        }

        if (sprite != null)
        {
            sprite.spriteName = strName;
        }
    }


	float m_currentValue;
	float m_vel;
	float m_sourceValue;
	float m_targetToValue;
	float m_duration;

	float m_buf_duration;
	
	bool m_isReach = false;
	bool m_isActive = false;
	public float getValue()
	{
		return m_currentValue;
	}
	public void setValue( float value )
	{
		m_currentValue = value;
	}

	void Awake () 
	{
		if(sprite==null){		
			sprite = this.GetComponent<UISprite>();
		}
		if(bgSprite==null){
			Transform t = this.gameObject.transform.FindChild("bg_point");
			if(t!=null){
				bgSprite = t.gameObject.GetComponent<UISprite>();
			}
		}
	}
	//设置y坐标
	public void setSourceHeight( float _height )
	{
		m_sourceHeight = _height;
	}
	//设置弹起高度
	public void setBoundHeight( float _height)
	{
		boundHeight = _height;
	}
	//弹起到一个位置
	public void boundToValue(float btarget, float duration=1.0f )
	{
		// Starts a bounced move from the current value; Update derives the arc height from
		// boundHeight.
		btarget			= Mathf.Clamp01(btarget);
		m_targetToValue	= btarget;
		m_sourceValue	= m_currentValue;

		m_duration        = duration;
		m_buf_duration = 0;

		m_isReach		  = false;
		m_isBound		  = true;
	}
	
	public void setToValue(float value, float duration=1.0f )
	{
		
		// A plain move ends any bounce and its lift.
		m_isBound = false;
		m_currentHeight = 0;
		// A zero duration places the logo immediately, even while it is inactive.
		if(duration == 0)
		{
			m_currentValue = value;
			
			m_currentValue = Mathf.Clamp01(m_currentValue);
			
			gameObject.transform.localPosition = new Vector3 (m_currentValue * weightBoard, m_sourceHeight, 0);
			m_isReach = true;
		}
		else
		{
			// A logo at or past the end restarts from 0 before moving, so a move from 1 to 0.3
			// runs forward from the start.
			if(m_currentValue >= 1)	
			{
				m_currentValue = 0;
			}
			m_sourceValue	= m_currentValue;
			m_targetToValue = value;
			m_duration		= duration;
			
			m_buf_duration = 0;
			
			m_isReach		= false;
		}
	}
	
	void Update ()
	{
		if(m_isActive){
			if(!m_isReach)
			{			
				
				m_buf_duration += Time.unscaledDeltaTime;
				
				// Once elapsed time passes the duration, the logo lands exactly on the target and
				// any bounce ends.
				if(m_buf_duration>m_duration)
				{
					m_currentValue = m_targetToValue;	
					m_sourceValue = m_currentValue;		
					m_currentHeight = 0;
					m_buf_duration = 0;
					m_isReach = true;
					m_isBound = false;
				}else{
					float ratio = m_buf_duration/m_duration;
					if(m_isBound){
						// Lift is sin(π * ratio) * boundHeight. With the default 50 it is 0 at the
						// start, 50 halfway, and back to 0 at the end.
						m_currentHeight = Mathf.Sin(Mathf.Lerp(0.0f, Mathf.PI, ratio))*boundHeight;
					}
					// Example: moving from 0.2 to 0.8 over 1 s, the value is 0.35 after 0.25 s,
					// placing the logo at x = 35 with the default board width of 100.
					m_currentValue = Mathf.Lerp(m_sourceValue, m_targetToValue, ratio);
				}
			}		
			
			// Clamping here covers targets outside 0..1, which setToValue stores unclamped.
			m_currentValue = Mathf.Clamp01(m_currentValue);	
			gameObject.transform.localPosition = new Vector3 (m_currentValue * weightBoard, m_sourceHeight+m_currentHeight , 0);
		}
	}
	
	
}
