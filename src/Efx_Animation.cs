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

	void Start() {
		if( m_animation == null ) {
			if( ( m_animation = gameObject.GetComponent<Animation>() ) == null ) {
				m_animation = gameObject.GetComponentInChildren<Animation>();
			}
		}
	}

}
