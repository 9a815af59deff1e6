/*
 * Fades the alpha of a colour property on every material of the non-particle renderers below this
 * object, following a curve over the effect's progress. Only alpha changes; the RGB is read back
 * from each material.
 */
using UnityEngine;

public class Efx_RenderAlpha : BaseEffect {

	private float m_fCureFactor = 0.0f;
	private Color m_Color = Color.white;

	public Renderer[] m_render;
	public string ColorName = "_Color";
	[Range(0,1)]
	public float from = 1.0f;
	[Range(0,1)]
	public float to = 1.0f;
	public AnimationCurve alphaCure = AnimationCurve.Linear(0,0,1,1);

	protected override void onEffectPlay ()
	{
		m_fCureFactor = 0.0f;
	}

	protected override void onEffectEnd() {
		// On end, alpha is set to exactly the to value, whatever the last curve value was.
		for( int i = 0 ;i < m_render.Length ; i++ ) {
			for( int j = 0 ;j < m_render[ i ].materials.Length ; j++ ) {
				m_Color = m_render[ i ].materials[j].GetColor( ColorName );
				m_Color.a = to;
				m_render[ i ].materials[j].SetColor( ColorName , m_Color );
			}
		}
	}
	
	protected override void onUpdate ()
	{
		if( m_render != null ) {
			m_fCureFactor = alphaCure.Evaluate( DurationRate );
			for( int i = 0 ;i < m_render.Length ; i++ ) {
				for( int j = 0 ;j < m_render[ i ].materials.Length ; j++ ) {
					m_Color = m_render[ i ].materials[j].GetColor( ColorName );
					// Example: from 1, to 0 and a curve value of 0.25 give alpha 0.75.
					m_Color.a = from * ( 1.0f - m_fCureFactor ) + to * m_fCureFactor;
					m_render[ i ].materials[j].SetColor( ColorName , m_Color );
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
				// An exact type test: particle renderers are left out and every other renderer
				// kind is kept.
				if( r[ i ].GetType() != typeof( ParticleSystemRenderer ) ) {
					tRender.Add( r[ i ] );
				}
			}
			m_render = tRender.ToArray();
		}
	}

	void Start() {
		if( ( m_render == null || m_render.Length == 0 ) ) {
			onInit();
		}
	}

}
