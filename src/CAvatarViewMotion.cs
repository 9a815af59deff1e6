/*
 * Lets the user spin this object about its vertical axis by pressing on its own collider and
 * dragging sideways. Update starts a drag only when a press ray from the UI camera hits this
 * object. From then on it subtracts the horizontal input delta times speedRoate from a stored yaw
 * each frame until release. Disabling restores the rotation captured in Start.
 */
using UnityEngine;

public class CAvatarViewMotion : MonoBehaviour {
    public bool IsActive = true;
    public float speedRoate = 10;

	private Camera myCamera;
	public bool isDrag = false;

	private RaycastHit _hit;

	/// <summary>
	/// Yaw in degrees that drag deltas accumulate into; it is re-read from the transform whenever a
	/// drag or activation starts, so a drag continues from the current rotation.
	/// </summary>
	private float _sourceAngle_y = 0.0f;
	private Vector3 sourceEuler;

	public void setActive()
	{
		IsActive = true;
		this._sourceAngle_y = this.gameObject.transform.eulerAngles.y;
		
	}


	// Use this for initialization
	void Start () {
		this._sourceAngle_y = this.gameObject.transform.eulerAngles.y;
		sourceEuler = this.gameObject.transform.eulerAngles;
		myCamera = UICamera.currentCamera;
	}

	void OnDisable()
	{
		// Restores the full rotation recorded in Start, so the drag rotation does not survive
		// disabling.
		this.gameObject.transform.eulerAngles = sourceEuler;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (!IsActive)
        {
            return;
        }

		if (!isDrag) {
			if( InputMotion.DeviceInputDown(0, true) && myCamera != null )
			{
				Ray ray = myCamera.ScreenPointToRay(InputMotion.DeviceInputPosition);
				// Only a hit within 10000 units whose collider belongs to this very object starts
				// a drag; hits on child colliders do not.
				if( Physics.Raycast(ray, out _hit, 10000 ) && _hit.collider.gameObject == this.gameObject )
				{
					isDrag = true;
					this._sourceAngle_y = this.gameObject.transform.eulerAngles.y;
				}
			}
		} else {
			//mouse up
			if( InputMotion.DeviceInputUp(0, true) )
			{
				isDrag = false;
				return;
			}

			// A delta of 0.5 with speedRoate 10 lowers the yaw by 5 degrees, turning the object
			// the other way.
			this._sourceAngle_y -= InputMotion.TouchDeltaLeftRight() * speedRoate;
			

			this.gameObject.transform.eulerAngles = new Vector3(this.gameObject.transform.eulerAngles.x, this._sourceAngle_y, this.gameObject.transform.eulerAngles.z);
		}
	}
}
