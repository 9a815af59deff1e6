/*
 * Holds a game-wide base time scale and plays a timed slow-motion pulse on top of it.
 * setScaleMotion arms the pulse. Update then eases Time.timeScale to the slow value over the cross
 * time, holds it for the duration, eases back and restores the base. The phases count unscaled
 * time, so they last real seconds however slow the game runs.
 */
using UnityEngine;
using System.Globalization;

public class CTimeScale : MonoBehaviour
{
	private static CTimeScale g_instance;

	private bool m_isActive; //是否开启运动变速
	private float m_cross; //衔接时间
	private float m_bufCross; //缓存衔接时间
	private float m_bufRecover;
	private float m_bufDuration; //缓存停留时间

	private float m_scaleValue = 1.0f; //变速值
	private float m_scaleMotionValue = 0.2f;
	private float m_duration = 1.0f; //停留时间

	/// <summary>
	/// Builds the host object on first use, and again once the old one is destroyed, since Unity
	/// compares a destroyed object equal to null.
	/// </summary>
	public static CTimeScale getInstance() {
		if( g_instance == null ) {
			GameObject goEmpty = new GameObject("CTimeScale");
			g_instance = goEmpty.AddComponent<CTimeScale>();
		}
		return g_instance;
	}

	public float scaleValue {

		get { return m_scaleValue ; }
		set { 
			m_scaleValue = value;
			//修改TimeScale
			Time.timeScale = m_scaleValue ;
		}

	}

	void Start() {
		Time.timeScale = m_scaleValue ;
	}

	public float getScaleValue() {
		return m_scaleValue ;
	}

	public void setScaleValue( float fValue ) {
		m_scaleValue = fValue ;
		//修改TimeScale
		Time.timeScale = m_scaleValue ;
	}


	public void setScaleMotion( string param ) {
		string[] strParam = CDataTranslator.StringToArray( param , ';' );
		if( strParam == null || strParam.Length <3 ) return;
		// Example: "0.2;1;0.1" gives value 0.2, duration 1 and cross 0.1. Fewer than three parts
		// changes nothing.
		setScaleMotion( float.Parse( strParam[0] , CultureInfo.InvariantCulture ) , float.Parse( strParam[1] , CultureInfo.InvariantCulture ) , float.Parse( strParam[2] , CultureInfo.InvariantCulture ) );
	}

	public void setScaleMotion( float fValue = 0.2f , float fDuration = 1.0f , float tCross = 0 ) {
		if( !gameObject.activeSelf ) gameObject.SetActive( true );
		m_isActive = true;

		// The slow value is relative to the base and clamped: 0.2 at base 1.5 gives 0.3, and 0.8
		// at base 1.5 gives 1.
		m_scaleMotionValue = Mathf.Clamp01( fValue*m_scaleValue );
		m_duration = fDuration;
		m_cross = tCross;
		m_bufDuration = 0;
		m_bufCross = 0;
		m_bufRecover = 0;

	}


	void Update() {

		if( m_isActive == false ) return;

		// With a duration of 0 this is already true on the first frame, so the ease-in and hold
		// are skipped.
		if( m_bufDuration >= m_duration ) {
			m_bufRecover += Time.unscaledDeltaTime;
			if( m_bufRecover >= m_cross ) {
				m_isActive = false;
				Time.timeScale = m_scaleValue;
				return;
			} else {
				float value = m_bufRecover / m_cross;
				value = Mathf.Clamp01( value );
				Time.timeScale = Mathf.Lerp( m_scaleMotionValue , m_scaleValue , value );
			}
			return;
		}

		//动画播放已到达缓动值.
		if( m_bufCross >= m_cross ) {//战术软停留卡帧时间
			// Holds the slowed value; with a cross of 0 this is the first frame that applies it.
			Time.timeScale = m_scaleMotionValue;
			m_bufDuration += Time.unscaledDeltaTime;
		} else { //战术动画缓动.
			m_bufCross += Time.unscaledDeltaTime;
			// Example: with a cross of 0.1 s and 0.05 s gone, value is 0.5, so base 1 and slow 0.2
			// give 0.6.
			float value = m_bufCross  / m_cross;
			value = Mathf.Clamp01( value );
			Time.timeScale = Mathf.Lerp( m_scaleValue , m_scaleMotionValue , value );
		}

	}

}
