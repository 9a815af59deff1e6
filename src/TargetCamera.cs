/*
 * Orbit camera around TargetLookAt. While the left mouse button is held, mouse movement changes
 * yaw and pitch, and the wheel changes the distance within Distance_Min..Distance_Max. Each
 * LateUpdate damps this object toward the computed orbit point and turns it to face the target.
 * Nothing runs while TargetLookAt is null.
 */
using UnityEngine;

public class TargetCamera : MonoBehaviour
{
    public GameObject TargetLookAt;
	public float Distance_FormTarget = 4.0f;	//距离目标的距离  
	
	public float Distance_Max = 10f;	//拉开时，实际摄影机最大偏移距离  
	public float Distance_Min = 3f;	//拉进时，实际摄影机最大偏移距离  
	
	public float Distance_Smooth = 0.05f;	//近 暂停后拉开时平滑距离 
	public float Distance_Smooth_Resume = 1f;	//远 预防高速滚动镜头 时的平滑过渡  
	
	public float OcclusionDistanceStep = 0.5f;
	private float distanceSmooth;
	private float preOccludedDistance;
	private float desiredDistance;
	private float velDistance;
	private Vector3 desiredPositon = Vector3.zero;
	
	public float X_MouseSensitivity = 5.0f;
	public float Y_MouseSensitivity = 5.0f;
	
	public float MouseWheelSensitivity = 5.0f;
	
	public float Y_Limit_Max = 80f;
	public float Y_Limit_Min = -40f;
	
	private float mouse_X=0;
	private float mouse_Y=40;
	
	public float Smooth_X_Axis = 0.05f;
	public float Smooth_Y_Axis = 0.1f;
	
	
	public float Dead_Camera_Distance = 5f;	//摄影机拉开的距离
	public float Dead_Camera_SpinRate = 10;	//旋转速率
	public float Dead_Camera_Height = 60f;	//旋转拉高高度
	
	//--计算用
	private float vel_X;
	private float vel_Y;
	private float vel_Z;
	private  RaycastHit  hitInfo ;
	//--计算用
	void Start ()
	{
		Distance_FormTarget= Mathf.Clamp(Distance_FormTarget, Distance_Min, Distance_Max);
        // initReset overrides the clamp above, setting the distance to half of Distance_Max (5
        // with the defaults) and the pitch to 10.
        initReset();
	}
	
	//**********处理输入************ 
	void LateUpdate ()
	{
		if (TargetLookAt ==null)
			return; 
		HandlePlayerInput ();
		UpdateCameraPosition ();  
	}
	
	void HandlePlayerInput ()
	{
		var deadZone = 0.01f; 
		if (Input.GetMouseButton (0)) { 
			mouse_X += Input.GetAxis ("Mouse X") * X_MouseSensitivity; 
			mouse_Y -= Input.GetAxis ("Mouse Y") * Y_MouseSensitivity;
		} 
		// Pitch is clamped every frame, to -40..80 by default; yaw is unbounded.
		mouse_Y = Mathf.Clamp (mouse_Y, Y_Limit_Min, Y_Limit_Max);
		// Wheel input inside ±0.01 is ignored.
		if (Input.GetAxis ("Mouse ScrollWheel") < -deadZone || Input.GetAxis ("Mouse ScrollWheel") > deadZone) { 
			// Scrolling forward gives a positive axis value and moves the camera closer.
			Distance_FormTarget -= Input.GetAxis ("Mouse ScrollWheel") * MouseWheelSensitivity; 
			Distance_FormTarget = Mathf.Clamp (Distance_FormTarget, Distance_Min, Distance_Max); 
			preOccludedDistance = desiredDistance;
			distanceSmooth = Distance_Smooth; 
		} 
		desiredPositon = CalculatePosition (mouse_Y, mouse_X, Distance_FormTarget);  
	}

	Vector3 CalculatePosition (float rotationX, float rotationY, float distance)
    {

		Vector3 desiredPosition = new Vector3 (0, 0, -distance);
		// The offset (0,0,-distance) is rotated by pitch about X and yaw about Y. Pitch 10, yaw 0
		// and distance 5 give about (0, 0.87, -4.92): behind the target and above it.
		return TargetLookAt.transform.position + Quaternion.Euler (rotationX, rotationY, 0f) * desiredPosition; 
	}

    void initReset()
    {
        mouse_X = 0;
        mouse_Y = 10;
        Distance_FormTarget = Distance_Max / 2;
        desiredDistance = Distance_FormTarget;
        preOccludedDistance = Distance_FormTarget;
    }
	void UpdateCameraPosition ()
	{
		// Damping starts from Camera.main's position, not this transform's, and x and z share
		// Smooth_X_Axis.
		Vector3 position = Camera.main.transform.position; 
		
		transform.position = new Vector3 (Mathf.SmoothDamp (position.x, desiredPositon.x, ref vel_X, Smooth_X_Axis), Mathf.SmoothDamp (position.y, desiredPositon.y, ref vel_Y, Smooth_Y_Axis), Mathf.SmoothDamp (position.z, desiredPositon.z, ref vel_Z, Smooth_X_Axis)); 
		
		transform.LookAt (TargetLookAt.transform.position);
		
	}
}
