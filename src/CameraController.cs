/*
 * Moves the object it sits on as a camera in one of two modes. TARGETLOOKAT keeps it at world-axis
 * offsets from a target (height on y, length on z, left on x) at a fixed pitch, and the mouse
 * wheel changes Distance. FREE glides toward a stored position and rotation. SetTargetLookAt,
 * SetToTramsform and SetViewBetween only record targets and reset velocities, and LateUpdate
 * advances the motion each frame, ending with an optional vertical shake. _isReach is shared by
 * both modes and turns true once the current glide has snapped to its target.
 */
using UnityEngine;


public class CameraController : MonoBehaviour
{
    #region MotionType

    public enum MotionType
    {
        FREE,
        TARGETLOOKAT,
    }

    public enum MoveType
    {
        QUICK,
        SMOOTH,
    }

    public MotionType motionType;
    #endregion
    public GameObject targetLookAt;
    /// <summary>
    /// Distance and angle_row fix the follow offsets as length = -Distance·cos(angle_row) and
    /// height = Distance·sin(angle_row); the defaults 3 and 45 give about 2.12 up and 2.12 toward
    /// -z. minDistance and maxDistance bound only the wheel zoom.
    /// </summary>
    public float Distance = 3;  //注视点摄像机距离
    public float minDistance = 2;
    public float maxDistance = 10;
    public float angle_row = 45;    //注视点摄像机角度
    /// <summary>
    /// SmoothDamp times for position and rotation glides; smaller values arrive sooner.
    /// </summary>
    public float smooth_Position = 0.2f;
    public float smooth_Angle = 0.3f;
    public float shake_rate = 0.05f;
    public float time_shake = 0.2f;

    static CameraController _instance;

    public static CameraController Instance
    {
        get
        {
            return getInstance();
        }
    }

    public static CameraController getInstance()
    {
        // AddComponent runs the new component's Awake at once, which stores it in _instance, so
        // the value returned is the component just added. Without a main camera, a bare object
        // named CameraController is created to carry it.
        if (_instance == null)
        {
            if (Camera.main != null)
            {
                Camera.main.gameObject.AddComponent<CameraController>();
            }
            else
            {
                GameObject go = new GameObject("CameraController");
                go.AddComponent<CameraController>();
            }

            return _instance;
        }

        return _instance;
    }

    float _heigth;
    float _length;
    float _left;

    [HideInInspector]
    public bool IsShake = false;
    float _shake_time_buffer = 0;
    Vector3 _sourceShakePos = Vector3.zero;


    Vector3 _pre_eular = Vector3.zero;
    Vector3 _pre_position = Vector3.zero;

    /// <summary>
    /// The _pre_ fields hold glide targets: offsets and rotation in follow mode, position and
    /// rotation in FREE. _vel_vector and _vel_eular are the SmoothDamp velocities; in follow mode
    /// their x, y and z carry height, left and length.
    /// </summary>
    float _pre_height;
    float _pre_length;
    float _pre_left;

    Vector3 _vel_vector = Vector3.zero;
    Vector3 _vel_eular = Vector3.zero;

    /// <summary>
    /// Setting the pitch recomputes the current follow offsets right away but leaves the _pre_
    /// targets that a pending smooth follow damps toward.
    /// </summary>
    public float Angle_ROW { get { return angle_row; } set { angle_row = value; _length = -Distance * Mathf.Cos(angle_row * Mathf.Deg2Rad); _heigth = Distance * Mathf.Sin(angle_row * Mathf.Deg2Rad); } }

    bool _isReach = true;

    public bool IsSmoothReach { get { return _isReach; } }


    void Awake()
    {
        // Only the first instance registers; later ones still run but getInstance does not return
        // them.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        // Sets the global frame-rate target as a side effect of this component starting.
        Application.targetFrameRate = 45;
        _pre_position = gameObject.transform.position;
        _pre_eular = gameObject.transform.eulerAngles;
        ReSet();
    }

    /// <summary>
    /// In follow mode the rotation is pitch angle_row with zero yaw, so the camera looks along +z.
    /// The offsets are recomputed from Distance in either mode.
    /// </summary>
    public void ReSet()
    {
        if (motionType == MotionType.TARGETLOOKAT)
        {
            transform.eulerAngles = new Vector3(angle_row, 0, 0);
        }

        _length = -Distance * Mathf.Cos(angle_row * Mathf.Deg2Rad);
        _heigth = Distance * Mathf.Sin(angle_row * Mathf.Deg2Rad);
    }

    /// <summary>
    /// 将摄像机移动到AB位置观察 
    /// </summary>
    /// <param name="_posa"></param>
    /// <param name="_posb"></param>
    /// <param name="_forward"></param>
    /// <param name="_height"></param>
    /// <param name="_distance"></param>
    /// <param name="_type"></param>
    public void SetViewBetween(Vector3 _posa, Vector3 _posb, Vector3 _forward, float _height, float _distance,MoveType _type)
    {
        motionType = MotionType.FREE;

        // The camera sits beside the segment from _posa to _posb. Their direction is flipped when
        // it points along _forward, turned horizontal and perpendicular by the cross product with
        // up, then scaled by _distance from the midpoint and raised by _height. The camera looks
        // back at the midpoint.
        Vector3 pos_mid = (_posa + _posb) / 2;
        Vector3 dir_mid = CMathX.Direction(_posa, _posb);
        if (Vector3.Dot(dir_mid, _forward) > 0)
        {
            dir_mid = CMathX.Direction(_posb, _posa);
        }

        dir_mid = Vector3.Cross(dir_mid, Vector3.up);

        Vector3 pos = _distance * dir_mid + pos_mid + new Vector3(0, _height, 0);

        Vector3 eul = Quaternion.LookRotation(CMathX.Direction(pos, pos_mid)).eulerAngles;

        if (_type == MoveType.QUICK)
        {
            gameObject.transform.position = pos;
            gameObject.transform.eulerAngles = eul;
            _isReach = true;
            return;
        }
        else if(_type == MoveType.SMOOTH)
        {
            // SetToTramsform already clears _isReach and zeroes the velocities for the smooth
            // glide.
            SetToTramsform(pos, eul,MoveType.SMOOTH);
            _isReach = false;
            return;
        }
    }

    public void SetTargetLookAt(GameObject _target, MoveType _type = MoveType.QUICK)
    {
        if (_target == null)
        {
            return;
        }

        targetLookAt = _target;

        motionType = MotionType.TARGETLOOKAT;

        // Targets: height and length from Distance and angle_row, no sideways offset and zero yaw,
        // so the glide ends straight behind the target along -z.
        _pre_height = Distance * Mathf.Sin(angle_row * Mathf.Deg2Rad);	//注视点目位距离
        _pre_length = -Distance * Mathf.Cos(angle_row * Mathf.Deg2Rad);	//摄像机目标距离

        _pre_left = 0;
        _pre_eular = new Vector3(angle_row, 0, 0);


        if (_type == MoveType.QUICK)
        {
            _length = _pre_length;
            _heigth = _pre_height;

            transform.position = Vector3.zero;
            transform.eulerAngles = new Vector3(angle_row, 0, 0);
            transform.position = new Vector3(targetLookAt.transform.position.x, targetLookAt.transform.position.y + _heigth,
                                    targetLookAt.transform.position.z + _length);
            _isReach = true;
        }
        else if (_type == MoveType.SMOOTH)
        {
            // Height, length and left start as the camera's current offsets from the target.
            _heigth = gameObject.transform.position.y - _target.transform.position.y;
            _length = gameObject.transform.position.z - _target.transform.position.z;
            _left = gameObject.transform.position.x - _target.transform.position.x;

            // Velocities are zeroed so the glide does not inherit speed from an earlier one.
            _vel_vector = Vector3.zero;
            _vel_eular = Vector3.zero;
            _isReach = false;
        }
    }

    public void SetToTramsform(Vector3 _position, Vector3 _eular, MoveType _type)
    {
        motionType = MotionType.FREE;

        // The pose is stored even for QUICK so that the end of a shake can return a FREE camera to
        // it.
        _pre_eular = _eular;
        _pre_position = _position;

        if (_type == MoveType.QUICK)
        {
            transform.position = _position;
            transform.eulerAngles = _eular;
            _isReach = true;
            return;
        }
        else if (_type == MoveType.SMOOTH)
        {
            _vel_vector = Vector3.zero;
            _vel_eular = Vector3.zero;
            _isReach = false;
        }
    }

    public void SetToTramsform(Vector3 _position, Vector3 _eular,float _smooth_pos,float _smooth_eular, MoveType _type)
    {
        // These smoothing times stay in effect for all later glides, not only this one.
        smooth_Position = _smooth_pos;
        smooth_Angle = _smooth_eular;

        motionType = MotionType.FREE;

        _pre_eular = _eular;
        _pre_position = _position;

        if (_type == MoveType.QUICK)
        {
            transform.position = _position;
            transform.eulerAngles = _eular;
            _isReach = true;
            return;
        }
        else if (_type == MoveType.SMOOTH)
        {
            _vel_vector = Vector3.zero;
            _vel_eular = Vector3.zero;
            _isReach = false;
        }
    }


    public void SetEffectShake()
    {
        // In FREE mode the jitter is applied around this captured position rather than the stored
        // pose.
        IsShake = true;
        _sourceShakePos = gameObject.transform.position;
        _shake_time_buffer = 0;
    }

    void LateUpdate()
    {

        if (motionType == MotionType.TARGETLOOKAT)
        {
            if (targetLookAt == null)
            {
                motionType = MotionType.FREE;
                return;
            }

            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                // One wheel step of 0.1 in a 0.02 s frame lowers Distance by 0.2. The result is
                // clamped to the min and max, and the offsets are recomputed.
                Distance -= Time.deltaTime * Input.GetAxis("Mouse ScrollWheel") * 100;
                Distance = Mathf.Clamp(Distance, minDistance, maxDistance);
                _length = -Distance * Mathf.Cos(angle_row * Mathf.Deg2Rad);
                _heigth = Distance * Mathf.Sin(angle_row * Mathf.Deg2Rad);
            }

            if (!_isReach)
            {
                // Arrival needs each offset near its target. After arrival it snaps to the exact
                // target values.
                if (Mathf.Abs(_heigth - _pre_height) < 0.01f && Mathf.Abs(_left - _pre_left) < 0.01f && Mathf.Abs(_length - _pre_length) < 0.01f && CMathX.GapValueBetweenEuler(transform.eulerAngles, _pre_eular) < 0.3f)
                {
                    _heigth = _pre_height;
                    _left = _pre_left;
                    _length = _pre_length;
                    transform.eulerAngles = _pre_eular;
                    _isReach = true;
                }
                else
                {
                    _heigth = Mathf.SmoothDamp(_heigth, _pre_height, ref _vel_vector.x, smooth_Position);
                    _left = Mathf.SmoothDamp(_left, _pre_left, ref _vel_vector.y, smooth_Position);
                    _length = Mathf.SmoothDamp(_length, _pre_length, ref _vel_vector.z, smooth_Position);

                    transform.eulerAngles = new Vector3(
                                                Mathf.SmoothDampAngle(transform.eulerAngles.x, _pre_eular.x, ref _vel_eular.x, smooth_Angle),
                                                Mathf.SmoothDampAngle(transform.eulerAngles.y, _pre_eular.y, ref _vel_eular.y, smooth_Angle),
                                                Mathf.SmoothDampAngle(transform.eulerAngles.z, _pre_eular.z, ref _vel_eular.z, smooth_Angle));
                }
            }

            // The position is rebuilt from the live target every frame, so the camera keeps
            // following after arrival; the rotation is left as last set.
            transform.position = new Vector3(targetLookAt.transform.position.x + _left, targetLookAt.transform.position.y + _heigth,
                                    targetLookAt.transform.position.z + _length);
        }
        else if (motionType == MotionType.FREE)
        {
            if (!_isReach)
            {
                // Arrival needs both the position and the rotation within their thresholds, and
                // then snaps exactly to the stored pose so no small residual offset remains.
                if (CMathX.DistanceSquare(gameObject.transform.position, _pre_position) < 0.01f && CMathX.GapValueBetweenEuler(transform.eulerAngles, _pre_eular) < 0.3f)
                {
                    transform.eulerAngles = _pre_eular;
                    transform.position = _pre_position;
                    _isReach = true;
                }
                else
                {
                    transform.position = new Vector3(
                                                    Mathf.SmoothDamp(transform.position.x, _pre_position.x, ref _vel_vector.x, smooth_Position),
                                                    Mathf.SmoothDamp(transform.position.y, _pre_position.y, ref _vel_vector.y, smooth_Position),
                                                    Mathf.SmoothDamp(transform.position.z, _pre_position.z, ref _vel_vector.z, smooth_Position));
                    transform.eulerAngles = new Vector3(
                                                    Mathf.SmoothDampAngle(transform.eulerAngles.x, _pre_eular.x, ref _vel_eular.x, smooth_Angle),
                                                    Mathf.SmoothDampAngle(transform.eulerAngles.y, _pre_eular.y, ref _vel_eular.y, smooth_Angle),
                                                    Mathf.SmoothDampAngle(transform.eulerAngles.z, _pre_eular.z, ref _vel_eular.z, smooth_Angle));
                }
            }
        }

        // Shake runs after the motion for this frame and overwrites its position with a random
        // vertical jitter within ±shake_rate for time_shake seconds.
        if (IsShake)
        {
            // Time.deltaTime is scaled, so a time scale of zero holds the shake until time
            // resumes.
            _shake_time_buffer += Time.deltaTime;

            if (_shake_time_buffer > time_shake)
            {
                IsShake = false;

                _shake_time_buffer = 0;

                if (motionType == MotionType.TARGETLOOKAT)
                {
                    // At the end of the shake the follow position is restored, with
                    // _left. A FREE camera returns to its stored pose only if it had arrived, so a
                    // glide in progress is not disturbed.
                    transform.position = new Vector3(targetLookAt.transform.position.x + _left, targetLookAt.transform.position.y + _heigth, targetLookAt.transform.position.z + _length);
                }
                else if (motionType == MotionType.FREE && _isReach)
                {
                    transform.position = _pre_position;
                }
            }
            else
            {
                if (motionType == MotionType.TARGETLOOKAT)
                {
                    // Follow-mode jitter is rebuilt from the live target each frame and moves with
                    // it.
                    transform.position = new Vector3(targetLookAt.transform.position.x + _left,
                                                     targetLookAt.transform.position.y + _heigth + UnityEngine.Random.Range(-shake_rate, shake_rate),
                                                     targetLookAt.transform.position.z + _length);

                }
                else if (motionType == MotionType.FREE)
                {
                    transform.position = new Vector3(_sourceShakePos.x, _sourceShakePos.y + UnityEngine.Random.Range(-shake_rate, shake_rate), _sourceShakePos.z);
                }

            }
        }
    }
}
