/*
 * Drives the particle systems under this object. play first turns their emission off, onEffectPlay
 * turns it on and restarts them, and resize scales each system's start size from the value it had
 * at Awake.
 */
using UnityEngine;

public class Efx_ParticlePlayer : BaseEffect {

	public ParticleSystem[] m_particleArray;
	private float[] m_sourceSize;

	public override void play ()
	{
		base.play ();
		if( m_particleArray != null ) {
			for( int i = 0 ;i < m_particleArray.Length ;i ++ ) {
				m_particleArray[ i ].enableEmission = false;
			}
		}
	}

	protected override void onEffectPlay ()
	{
		if( m_particleArray != null ) {
			for( int i = 0 ;i < m_particleArray.Length ;i ++ ) {
				m_particleArray[ i ].enableEmission = true;
				m_particleArray[ i ].Play();
			}
		}
	}

	protected override void onDestroy()
	{
		if( m_particleArray != null ) {
			for( int i = 0 ; i < m_particleArray.Length; i++ ) {
				m_particleArray[ i ] = null;
			}
		}
	}

	public override void resize ( float size )
	{
		if( m_particleArray != null ) {
			for( int i = 0 ;i < m_particleArray.Length ; i++ ) {
				// Example: a start size of 0.5 recorded at Awake and size 2 give 1. m_sourceSize
				// shares its indexes with m_particleArray.
				m_particleArray[ i ].startSize = size * m_sourceSize[ i ];
			}
		}
	}

	protected override void onInit ()
	{		
		m_particleArray = gameObject.GetComponentsInChildren<ParticleSystem>( true );		
	}

	void OnEnable() {	
		// A delayed effect that has not started yet switches itself off again when enabled.
		if( base.delay <= 0 ) {
			return;
		}
		if( base.m_bIsStart ) {
			return;
		}
		gameObject.SetActive( false );
	}	

	void Awake() {
		if( m_particleArray == null || m_particleArray.Length == 0 ) {
			onInit();
		}

		m_sourceSize = new float[ m_particleArray.Length ];
		for( int i =0 ;i < m_particleArray.Length ; i++ ) {
			m_sourceSize[ i ] = m_particleArray[ i ].startSize;
		}
	}

}
