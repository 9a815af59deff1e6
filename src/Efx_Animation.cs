using UnityEngine;

/// <summary>
/// Restarts the Animation on this object, or on the first child that has one, whenever the effect
/// plays.
/// </summary>
public class Efx_Animation : BaseEffect {

	private Animation m_animation;

	protected override void onEffectPlay ()
	{
		if( m_animation != null ) {
			m_animation.Stop();
			m_animation.Play();
		}
	}

	// Awake, not Start: Run activates an inactive piece and plays it in the same call, before its Start.
	void Awake() {
		if( m_animation == null ) {
			if( ( m_animation = gameObject.GetComponent<Animation>() ) == null ) {
				m_animation = gameObject.GetComponentInChildren<Animation>();
			}
		}
	}

}
