/*
 * Rotates this object from one set of Euler angles to another, in world or local space, weighted
 * by a curve at the effect's progress. onEffectPlay snaps it to from first.
 */
using UnityEngine;

public class Efx_TramsEular : BaseEffect {
	
	private Transform m_transform;
	private float m_fCureFactor = 0.0f;
	private Vector3 m_tEular = Vector3.zero;

	public Vector3 from = Vector3.zero;		
	public Vector3 to = Vector3.zero;
	public bool spaceWorld = true;
	public AnimationCurve eularCure = AnimationCurve.Linear( 0 , 0 , 1 , 1 );

	// Awake, not Start: Run activates an inactive piece and plays it in the same call, before its Start.
	void Awake() {
		m_transform = gameObject.transform;	
	}	

	protected override void onEffectPlay()
	{
		m_fCureFactor = 0.0f;
		m_tEular = from;
		if( spaceWorld ) {
			m_transform.eulerAngles = m_tEular;
		} else {
			m_transform.localEulerAngles = m_tEular;
		}
	}	

	protected override void onUpdate ()
	{		
		m_fCureFactor = eularCure.Evaluate( DurationRate );
		// Angles blend per component, not along the shortest turn: from 0 to 350 on y passes
		// through 175, a turn of 350 degrees.
		m_tEular = m_fCureFactor * to + ( 1 - m_fCureFactor ) * from;
		if( spaceWorld ) {
			m_transform.eulerAngles = m_tEular;
		} else {
			m_transform.localEulerAngles = m_tEular;
		}	
	}

}
