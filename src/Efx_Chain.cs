/*
 * Draws a line that grows from a source point to a target point over the effect's duration, then
 * spawns an optional head effect at the target. setChain stores the ends and restarts the lines.
 * onUpdate moves the tip by durationRate and retiles the texture to the current length.
 */
using UnityEngine;

//渲染线索.
public class Efx_Chain : BaseEffect {
	public LineRenderer[] lineSet;
	public string head_efx = string.Empty;
	public float scale_param = 0.5f;
	private Vector3 target_pos = Vector3.forward * 10.0f;
	private Vector3 source_pos = Vector3.zero;
	private Vector3 current_pos = Vector3.zero;

	private float getDistance { get { return Vector3.Distance( source_pos , current_pos ); } }

	public void setChain( Vector3 from , Vector3 to  , string headEfx , float dur ) {
		target_pos = to;
		source_pos = from;
		head_efx = headEfx;

		duration = dur;
		current_pos = source_pos;

		onEffectPlay();
	}

	protected override void onEffectPlay ()
	{
		// On play, every line is collapsed at the source. The next update then draws it growing.
		current_pos = source_pos;
		if( lineSet != null ) {
			for( int i = 0 ; i < lineSet.Length ; i++ ) {
				lineSet[ i ].SetPosition( 0 , source_pos );
				lineSet[ i ].SetPosition( 1 , source_pos );
			}
		}
	}

	protected override void onEffectEnd() {
		if( string.IsNullOrEmpty( head_efx ) ) return;
		CEfxManager.getInstance().createAndPlay( head_efx , target_pos , Vector3.zero , 1.0f , null );
	}

	protected override void onUpdate() {
		current_pos.x = Mathf.Lerp( source_pos.x , target_pos.x , durationRate );
		current_pos.y = Mathf.Lerp( source_pos.y , target_pos.y , durationRate );
		current_pos.z = Mathf.Lerp( source_pos.z , target_pos.z , durationRate );

		if( lineSet != null ) {
			for( int i = 0 ; i < lineSet.Length ; i++ ) {
				lineSet[ i ].SetPosition( 0 , source_pos );
				lineSet[ i ].SetPosition( 1 , current_pos );
				// Texture repeats grow with length: a 4-unit line with scale_param 0.5 repeats
				// twice along it.
				lineSet[ i ].material.mainTextureScale =  new Vector2( getDistance * scale_param , 1.0f );
			}
		}
	}
	
	protected override void onInit ()
	{
		// The true argument includes inactive children. World space makes SetPosition take the
		// world coordinates stored by setChain.
		lineSet = gameObject.GetComponentsInChildren<LineRenderer>( true );
		if( lineSet != null ) {
			for( int i = 0 ; i < lineSet.Length ;i ++ ) {
				lineSet[ i ].useWorldSpace = true;
			}
		}
	}

	void Awake() {
		NameEffect = "Chain" ;
	}

	void Start() {
		// Fills lineSet only when the inspector left it empty.
		if( lineSet == null || lineSet.Length == 0 ) {
			onInit();
		}
	}

}
