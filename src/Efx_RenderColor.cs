/*
 * Blends a colour property on every material of the non-particle renderers below this object from
 * from to to, weighted by a curve sampled at the effect's progress. On end it writes the to colour
 * exactly.
 */
using UnityEngine;

public class Efx_RenderColor : BaseEffect {

	private float m_fCureFactor = 0.0f;
	private Color m_Color = Color.white;

	public Renderer[] m_render;
	public string ColorName = "_Color";
	public Color from = Color.white;		
	public Color to = Color.white;
	public AnimationCurve colorCure = AnimationCurve.Linear(0,0,1,1);

	protected override void onEffectPlay ()
	{
		m_fCureFactor = 0.0f;
		m_Color = from;		
	}

	protected override void onEffectEnd() {
		for( int i = 0 ;i < m_render.Length ; i++ ) {
			for( int j = 0 ;j < m_render[ i ].materials.Length ; j++ ) {
				m_render[ i ].materials[j].SetColor( ColorName , to );
			}
		}
	}

	protected override void onUpdate ()
	{
		if( m_render != null ) {
			m_fCureFactor = colorCure.Evaluate( DurationRate );
			// Example: white to red with a curve value of 0.5 gives (1, 0.5, 0.5, 1). Curve values
			// outside 0 to 1 extrapolate past the ends.
			m_Color = ( 1.0f - m_fCureFactor ) * from + m_fCureFactor * to;
			for( int i = 0 ;i < m_render.Length ; i++ ) {
				for( int j = 0 ;j < m_render[ i ].materials.Length ; j++ ) {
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
				// ParticleSystemRenderer objects are skipped by exact type.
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
