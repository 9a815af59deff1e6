/*
 * Moves this object from from to to, in world or local space, weighted by a curve at the effect's
 * progress. onEffectPlay snaps it to from and onEffectEnd snaps it to to.
 */
using UnityEngine;

public class Efx_TramsPosition : BaseEffect {

	private Transform m_transform;
	private float m_fCureFactor = 0.0f;
	private Vector3 m_tPosition = Vector3.zero;

	public Vector3 from = Vector3.zero;	
	public Vector3 to = Vector3.zero;	
	public bool spaceWorld = true;
	public AnimationCurve positionCure = AnimationCurve.Linear( 0 , 0 , 1 , 1 );
		
	// Awake, not Start: Run activates an inactive piece and plays it in the same call, before its Start.
	void Awake() {
		m_transform = gameObject.transform;	
	}	

	protected override void onEffectEnd()
	{
		if( spaceWorld ) {
			m_transform.position = to;
		} else {
			m_transform.localPosition = to;
		}
	}

	protected override void onEffectPlay()
	{
		m_fCureFactor = 0.0f;
		m_tPosition = from;
		if( spaceWorld ) {
			m_transform.position = m_tPosition;
		} else {
			m_transform.localPosition = m_tPosition;
		}
	}	
	
	protected override void onUpdate ()
	{
		m_fCureFactor = positionCure.Evaluate( DurationRate );
		// Example: from (0,0,0) to (10,0,0) with a curve value of 0.2 gives (2,0,0). Curve values
		// above 1 overshoot to.
		m_tPosition = m_fCureFactor * to + ( 1 - m_fCureFactor ) * from;
		if( spaceWorld ) {
			m_transform.position = m_tPosition;
		} else {
			m_transform.localPosition = m_tPosition;
		}	
	}

}
