/*
 * On play, asks CEfxManager to batch-create the named effect. In world mode position and euler are
 * used as given; otherwise they are offsets from this object's local position and rotation.
 */
using UnityEngine;

public class Efx_CreateEfx : BaseEffect {

	public bool scpaceWorld;
	public string efxName = string.Empty;
	public Vector3 position;
	public Vector3 euler;

	protected override void onEffectPlay ()
	{
		if( scpaceWorld ) {
			CEfxManager.getInstance().batchCreateAndPlay( efxName , position , euler );
		} else {
			CEfxManager.getInstance().batchCreateAndPlay( efxName , gameObject.transform.localPosition + position , gameObject.transform.localEulerAngles + euler );
		}
	}
}
