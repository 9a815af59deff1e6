/*
 * Animates a named float shader property on every material of the non-particle renderers below
 * this object, between from and to, weighted by a curve at the effect's progress.
 */
using UnityEngine;

public class Efx_RenderValue : BaseEffect {

	public Renderer[] m_render;
	private float m_fCureFactor = 0.0f;

	public string valueName = "_Value";

	public float from = 1.0f;		
	public float to = 1.0f;
	public AnimationCurve valueCure = AnimationCurve.Linear(0,0,1,1);

	protected override void onEffectPlay ()
	{
		m_fCureFactor = 0.0f;
	}

	protected override void onUpdate ()
	{
		if( m_render != null ) {
			m_fCureFactor = valueCure.Evaluate( DurationRate );
			for( int i = 0 ;i < m_render.Length ; i++ ) {
				for( int j = 0 ;j < m_render[ i ].materials.Length ; j++ ) {
					// Example: from 1, to 0 and a curve value of 0.3 write 0.7.
					m_render[ i ].materials[j].SetFloat( valueName , from * ( 1.0f - m_fCureFactor ) + to * m_fCureFactor );
				}
			}
		}
	}

	protected override void onInit ()
	{
		Renderer[] r = gameObject.GetComponentsInChildren<Renderer>( true );
		if( r != null && r.Length > 0 ) {
			System.Collections.Generic.List<Renderer> tRender = new System.Collections.Generic.List<Renderer>();
			for( int i = 0 ; i < r.Length ; i++ ) {
				// An exact type test: only ParticleSystemRenderer objects are excluded.
				if( r[ i ].GetType() != typeof( ParticleSystemRenderer ) ) {
					tRender.Add( r[ i ] );
				}
			}
			m_render = tRender.ToArray();
		}
	}
	
	/// <summary>
	/// Fills m_render only when the inspector left it empty.
	/// </summary>
	void Start() {
		if( ( m_render == null || m_render.Length == 0 ) ) {
			onInit();
		}
	}

}
