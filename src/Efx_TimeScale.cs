/*
 * While the effect updates, sets Time.timeScale to a curve sampled at the effect's progress times
 * CTimeScale's base value. stop restores the base value.
 */
using UnityEngine;

public class Efx_TimeScale : BaseEffect {

	private Transform m_transform;
	public AnimationCurve scaleCure = AnimationCurve.Linear( 0.0f , 1.0f , 1,1);
	private Vector3 m_tScale = Vector3.zero;

	void Start() {
		m_transform = gameObject.transform;
	}

	public override void stop ()
	{
		Time.timeScale = CTimeScale.getInstance().getScaleValue();
		base.stop ();
	}

	protected override void onUpdate ()
	{
		Time.timeScale = scaleCure.Evaluate( DurationRate ) * CTimeScale.getInstance().getScaleValue() ;
	}

}
