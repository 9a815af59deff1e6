/*
 * Draws a bowed line between two transforms and recomputes it on every update, so it follows them
 * as they move. setChain stores the ends and the bow offset and sizes the point array. onUpdate
 * samples section+1 points along the straight segment, pushes each one sideways by the offset
 * times a sine hump, writes them into every line renderer and moves the optional end markers. stop
 * clears the ends and marks the chain invalid, so onUpdate draws nothing.
 */
using UnityEngine;

public class Efx_ChainLine : BaseEffect {

	public Transform tran_form;
	public Transform tran_to;
	public Transform point_start;
	public Transform point_end;
	public LineRenderer[] lineSet;
	private Vector3[] point_set;
	public Vector3 vec_radian = Vector3.up;
	public int section = 16;
	public float scale_param = 0.3f;
	public Vector3 offset = Vector3.zero;
	public Vector3 form_ofs = Vector3.zero;
	public Vector3 to_ofs = Vector3.zero;
	public bool m_isInvalid = true;

	/// <summary>
	/// This overload keeps whatever form_ofs and to_ofs were set earlier or in the inspector.
	/// </summary>
	public void setChain( GameObject from, GameObject to  , Vector3 offs ) {
		if( from == null || to == null ) return;
		setChain( from.transform , to.transform , offs );
	}

	public void setChain( GameObject from, GameObject to  , Vector3 offs , Vector3 tform_ofs , Vector3 tto_ofs ) {
		form_ofs = tform_ofs;
		to_ofs = tto_ofs;
		setChain( from.transform , to.transform , offs );
	}

	/// <summary>
	/// lineSet must already be filled, by the inspector or by onInit, because its length is read
	/// here.
	/// </summary>
	public void setChain( Transform from , Transform to , Vector3 offs ) {
		if( from == null || to == null ) return;

		vec_radian = offs;
		tran_form = from;
		tran_to = to;
		m_isInvalid = false;

		fillPointList( ( section ) + 1 );

		//存储区间
		for( int i = 0 ;i < lineSet.Length ;i ++ ) {
			lineSet[ i ].SetVertexCount( point_set.Length );
		}
	}

	private float calc_point_set() {
		float current = 0;
		const float pi = Mathf.PI;
		float distance = 0;
		float param = 0;
		float x = 0;
		float y = 0;
		float z = 0;
		for( int i = 0 ; i < point_set.Length ; i++ ) {
			current = i / ( point_set.Length - 1.0f );
			// The sine is 0 at both ends and 1 in the middle, so the ends stay on the transforms.
			// With 17 points, point 8 has current 0.5 and gets the full vec_radian.
			param = Mathf.Sin( pi * current );
			x = param * vec_radian.x;
			y = param * vec_radian.y;
			z = param * vec_radian.z;
			float px = Mathf.Lerp( tran_form.position.x + form_ofs.x, tran_to.position.x + to_ofs.x , current );
			float py = Mathf.Lerp( tran_form.position.y + form_ofs.y, tran_to.position.y + to_ofs.y , current );
			float pz = Mathf.Lerp( tran_form.position.z + form_ofs.z, tran_to.position.z + to_ofs.z , current );
			point_set[ i ] = new Vector3( px + x , py + y , pz + z );
			if( i == 0 ) continue;
			// The summed segment lengths give the curve's length for texture tiling.
			distance += Vector3.Distance( point_set[ i - 1 ] , point_set[ i ] );
		}

		return distance;
	}

	private void fillPointList( int tCount ) {
		// At least two points, so the divisor in calc_point_set is never zero.
		if( tCount <= 1 ) tCount = 2;
		point_set = new Vector3[ tCount ];
		for( int i = 0 ;i < point_set.Length ; i++ ) {
			point_set[ i ] = Vector3.zero;
		}
	}

	protected override void onUpdate() {
		if( m_isInvalid ) return;

		float distance = calc_point_set();
		for( int n = 0 ;n < lineSet.Length ;n ++ ) {
			for( int i = 0 ;i < point_set.Length ;i ++ ) {
				lineSet[ n ].SetPosition( i , point_set[ i ] );
				lineSet[ n ].material.mainTextureScale = new Vector2( distance * scale_param , 1.0f );
			}
		}
		if( point_start != null ) {
			point_start.position = point_set[ 0 ];
		}
		if( point_end != null ) {
			point_end.position = point_set[ ( point_set.Length - 1 ) ];
		}
	}

	public override void stop ()
	{
		tran_form = null;
		tran_to = null;
		m_isInvalid = true;
		base.stop ();
	}

	protected override void onInit() {
		lineSet = gameObject.GetComponentsInChildren<LineRenderer>( true );
		if( lineSet != null ) {
			for( int i = 0 ; i < lineSet.Length ; i++ ) {
				lineSet[ i ].useWorldSpace = true;
			}
		}
	}

	void Awake() {
		NameEffect = "ChainLine" ;
	}

	void Start() {
		if( lineSet == null || lineSet.Length == 0 ) {
			onInit();
		}
	}

}
