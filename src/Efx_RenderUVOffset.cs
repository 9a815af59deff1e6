/*
 * Scrolls the main texture offset of every material below this object from from to to, weighted by
 * a curve at the effect's progress.
 */
using UnityEngine;

public class Efx_RenderUVOffset : BaseEffect {

	private float m_fCureFactor = 0.0f;
	public Vector2 m_offset = Vector2.zero;
	public Renderer[] m_render;
	public Vector2 from;
	public Vector2 to;
	public AnimationCurve uvCure = AnimationCurve.Linear(0,0,1,1);

	protected override void onEffectPlay ()
	{
		m_fCureFactor = 0.0f;
		m_offset = from;
	}

	protected override void onUpdate ()
	{
		if( m_render != null ) {
			m_fCureFactor = uvCure.Evaluate( DurationRate );
			// Example: from (0,0) to (1,0) with a curve value of 0.5 gives (0.5,0).
			m_offset = ( 1 - m_fCureFactor ) * from + m_fCureFactor * to;
			for( int i = 0 ;i < m_render.Length ; i++ ) {
				for( int j = 0 ;j < m_render[ i ].materials.Length ; j++ ) {
					m_render[ i ].materials[j].mainTextureOffset = m_offset;
				}
			}
		}
	}

	protected override void onInit ()
	{
		// Unlike the colour and alpha effects, this one includes particle renderers.
		m_render = gameObject.GetComponentsInChildren<Renderer>( true );
	}

	void Start() {
		if( ( m_render == null || m_render.Length == 0 ) ) {
			onInit();
		}
	}
}
