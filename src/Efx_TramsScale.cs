using UnityEngine;

/// <summary>
/// Tweens localScale along a curve from one vector to another.
/// </summary>
public class Efx_TramsScale : BaseEffect {

	private Transform m_transform;
	private float m_fCureFactor = 0.0f;
	private Vector3 m_tScale = Vector3.zero;

	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;	
	public AnimationCurve scaleCure = AnimationCurve.Linear( 0 , 0 , 1 , 1 );
	
	// Awake, not Start: Run activates an inactive piece and plays it in the same call, before its Start.
	void Awake() {
		m_transform = gameObject.transform;
	}	

	protected override void onEffectPlay()
	{
		m_fCureFactor = 0.0f;
		m_tScale = from;
		m_transform.localScale = m_tScale;
	}

	protected override void onEffectEnd() {
		// Snaps to the exact final scale on end.
		m_transform.localScale = to;
	}

	protected override void onUpdate ()
	{		
		m_fCureFactor = scaleCure.Evaluate( DurationRate );
		m_tScale = m_fCureFactor * to + ( 1 - m_fCureFactor ) * from;
		m_transform.localScale = m_tScale;
	}

}
