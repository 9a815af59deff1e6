/*
 * Moves a rig transform and copies its pose, plus posOffset and eulerOffet, onto Camera.main in
 * each LateUpdate. In TARGETLOOKAT the rig orbits a target at distance, pitch angle_raw and yaw
 * angle_rot, which touch input can change within limits, and looks at the target. In FREE it
 * glides toward a stored pose and can fire a callback on arrival. The setters only record targets;
 * updateSmoothReach moves toward them while _isReach is false. Nothing moves while the CTimeScale
 * value is zero or below.
 */
using UnityEngine;

public class TCameraController : MonoBehaviour
{
    #region MotionType

    public enum MotionType
    {
        FREE,
        TARGETLOOKAT,
    }

    public MotionType motionType;
    #endregion
    public GameObject targetLookAt;

    /// <summary>
    /// Assigned only in getInstance, on a newly created object.
    /// </summary>
    static TCameraController g_instance;

    public float distance = 9;  //摄像机距离
    public float mindistance = 2;
    public float maxdistance = 10;
    /// <summary>
    /// angle_raw is the pitch, where negative values put the camera above the target, and angle_rot
    /// is the yaw, both in degrees and used by getCamPosition.
    /// </summary>
    public float angle_raw = -45;  //摄像机角度
    public float angle_rot = 180;
    /// <summary>
    /// lockRaw and lockRot block touch changes to pitch and yaw. focusDistance blocks touch zoom,
    /// and focusRot clamps yaw to [limtMinRot, limtMaxRot].
    /// </summary>
    public bool lockRaw = true;
    public bool lockRot = true;
    public float limtMaxRaw = 45;  //垂直角度限制
    public float limtMinRaw = -45;
    public float limtMinRot = -180;
    /// <summary>
    /// Has no initializer, so it is 0 unless set elsewhere; with focusRot on, yaw is then held
    /// between -180 and 0.
    /// </summary>
    public float limtMaxRot ;
    public float mSpeed = 5;
    public bool focusRot = false;
    public bool focusDistance = false;

    /// <summary>
    /// SmoothDamp time for glides and orbit following; at 0 or below, setTargetLookAt and
    /// setToTramsform jump instead of gliding.
    /// </summary>
    public float smooth = 0;

    public Vector3 posOffset = Vector3.zero;
    public Vector3 eulerOffet = Vector3.zero;

    Vector3 _pre_eular = Vector3.zero;
    Vector3 _pre_position = Vector3.zero;
    float _pre_distance = 2;
    Vector3 _vel_vector = Vector3.zero;
    Vector3 _vel_eular = Vector3.zero;
    /// <summary>
    /// _vel_move is kept apart from _vel_vector, so orbit following in getCamPosition and gliding
    /// in updateSmoothReach keep separate velocities.
    /// </summary>
    Vector3 _vel_move = Vector3.zero;
    float _vel_distance;
    float _smooth_dis = 0.2f;
    bool _isReach_dis = true;

    bool _isReach=true;

    public bool IsReach { get { return _isReach; } }

    public bool isMotionStatic { get { return _isReach; } }

    private Camera m_mainCam;

    public static TCameraController getInstance()
    {
        if (g_instance == null)
        {
            GameObject gobj = new GameObject("CameraController");
            g_instance = gobj.AddComponent<TCameraController>();
        }

        return g_instance;
    }

    void Awake()
    {
        // Camera.main is cached once, so setFOV and LateUpdate keep using this camera even if
        // another one becomes main later.
        m_mainCam = Camera.main;
    }

    void Start()
    {
        _pre_position = gameObject.transform.position;
        _pre_eular = gameObject.transform.eulerAngles;
        ReSet();
    }

    public void ReSet()
    {
        if (motionType == MotionType.TARGETLOOKAT)
        {
            transform.eulerAngles = new Vector3(angle_raw, 0f, 0f);
        }
    }

    bool lockInput = false;
    public void setLockInput(bool bLock)
    {
        lockInput = bLock;
    }

    public void setFOV(float Value)
    {
        m_mainCam.fieldOfView = Value;
    }

    public void setViewBetween(Vector3 _posa, Vector3 _posb, Vector3 _forward, float _distance, float height, float smoothSpeed = 0.2f)
    {
        motionType = MotionType.FREE;

        // Unlike the follow camera's version, height is an absolute world y rather than an offset
        // above the midpoint, and the pose is handed to setToTramsform with smoothSpeed.
        Vector3 pos_mid = (_posa + _posb) * 0.5f;
        Vector3 dir_mid = CMathX.Direction(_posa, _posb);
        if (Vector3.Dot(dir_mid, _forward) > 0)
        {
            dir_mid = CMathX.Direction(_posb, _posa);
        }

        smooth = smoothSpeed;
      
        dir_mid = Vector3.Cross(dir_mid, Vector3.up);

        Vector3 pos = _distance * dir_mid + pos_mid;

        pos.y = height;

        Vector3 eul = Quaternion.LookRotation(CMathX.Direction(pos, pos_mid)).eulerAngles;

        setToTramsform(pos, eul, smoothSpeed);
    }

    public void setViewNear(Vector3 _posa, Vector3 _posb, float _distance, float height, float smoothSpeed = 0.2f)
    {
        motionType = MotionType.FREE;

        Vector3 pos_center = (_posa + _posb) * 0.5f;
        smooth = smoothSpeed;

        // The direction CMathX.Direction gives for the midpoint and the current camera position
        // has its y forced to 1 before normalising. For (1,0,0) that gives about (0.707,0.707,0),
        // so the camera ends 0.707·_distance away horizontally, at the absolute height.
        Vector3 dir_mid = CMathX.Direction(pos_center, base.gameObject.transform.position);
        dir_mid.y = 1.0f;
        dir_mid.Normalize();

        Vector3 pos = _distance * dir_mid + pos_center;

        pos.y = height;

        Vector3 eul = Quaternion.LookRotation(CMathX.Direction(pos, pos_center)).eulerAngles;

        setToTramsform(pos, eul, smoothSpeed);
    }

    public void setTargetLookAround(GameObject gTarget, float smoothSpeed = 0)
    {
        // Same as setTargetLookAt, then opens pitch and yaw to touch input without a yaw clamp.
        setTargetLookAt(gTarget, smoothSpeed);
        lockRot = false;
        lockRaw = false;
        focusRot = false;
        return;
    }

    public void setTargetLookAt(GameObject _target)
    {
        if (_target == null)
        {
            return;
        }

        targetLookAt = _target;

        motionType = MotionType.TARGETLOOKAT;

        // The target pose is the position getCamPosition returns now, plus the angles
        // CMathX.EularAngle gives from there to the target. With smooth above 0 the rig glides
        // there first and only then follows the orbit.
        _pre_position = getCamPosition();
        _pre_eular = CMathX.EularAngle(_pre_position, _target.transform.position);

        if (smooth <= 0)
        {
            gameObject.transform.eulerAngles = _pre_eular;
            gameObject.transform.position = _pre_position;
            _isReach = true;
        }
        else
        {
            _isReach = false;
        }
    }

    public void setTargetLookAt(GameObject _target, float smoothSpeed)
    {
        smooth = smoothSpeed;
        setTargetLookAt(_target);
    }

    public void setPosition(Vector3 pos)
    {
        transform.position = pos + posOffset;
    }

    public void setEuler(Vector3 eul)
    {
        transform.eulerAngles = eul + eulerOffet;
    }

    EVENT_ELEMENT callback;
    /// <summary>
    /// The callback fires once when the pose is reached (immediately if smoothSpeed &lt;= 0); it is
    /// cleared first, so it may start another move with its own. A new call replaces a pending one
    /// without firing it.
    /// </summary>
    public void setToTramsform(Vector3 _position, Vector3 _eular, float smoothSpeed, EVENT_ELEMENT cBack = null)
    {
        motionType = MotionType.FREE;

        _pre_eular = _eular;
        _pre_position = _position;

        smooth = smoothSpeed;

        callback = cBack;

        if (smoothSpeed <= 0)
        {
            transform.position = _position;
            transform.eulerAngles = _eular;
            _isReach = true;

            if (callback != null)
            {
                EVENT_ELEMENT call = callback;
                callback = null;
                call(null);
            }

            return;
        }
        else
        {
            _vel_vector = Vector3.zero;
            _vel_eular = Vector3.zero;
            _isReach = false;
        }
    }

    public void setFree()
    {
        motionType = MotionType.FREE;
        targetLookAt = null;
        _isReach = true;
    }

    public void setSmooth(float fsmooth)
    {
        smooth = fsmooth;
    }

    public void setDistance(float fdistance, float fsmooth = 0)
    {
        if (fsmooth <= 0)
        {
            // Pitch is derived from distance as distance / maxdistance · limtMinRaw and then
            // clamped. With distance 5, maxdistance 10 and limtMinRaw -45 it is -22.5, so a nearer
            // camera looks flatter.
            distance = fdistance;
            float prop = distance / maxdistance;
            angle_raw = prop * limtMinRaw;
            angle_raw = Mathf.Clamp(angle_raw,limtMinRaw,limtMaxRaw);
            _isReach_dis = true;
        }
        else
        {
            _smooth_dis = fsmooth;
            _isReach_dis = false;
        }
    }

    private Vector3 getCamPosition()
    {
        // distance is clamped in place. The orbit point is the target plus distance along
        // Euler(angle_raw, angle_rot, 0)·forward; the defaults -45, 180 and 9 put it about 6.36
        // above and 6.36 toward -z of the target. The result is one SmoothDamp step from the
        // current position toward that point.
        distance = Mathf.Clamp(distance, mindistance, maxdistance);
        Vector3 dir = Quaternion.Euler(new Vector3(angle_raw, angle_rot, 0f)) * Vector3.forward;
        dir.Normalize();
        Vector3 pos = dir * distance + targetLookAt.transform.position;
        Vector3 res = Vector3.zero;
        res.x = Mathf.SmoothDamp(transform.position.x, pos.x, ref _vel_move.x, smooth);
        res.y = Mathf.SmoothDamp(transform.position.y, pos.y, ref _vel_move.y, smooth);
        res.z = Mathf.SmoothDamp(transform.position.z, pos.z, ref _vel_move.z, smooth);
        return res;
    }

    private void handleInput()
    {
        // TouchDeltaLeftRight times mSpeed adds to yaw. MoveDelta_touch changes distance by 0.2
        // per unit and re-derives pitch as setDistance does, after which TouchDeltaUpDown can
        // still add to pitch when lockRaw is off. Pitch is clamped last.
        if (InputMotion.TouchInput(false))
        {
            if (!lockRot)
            {
                angle_rot += InputMotion.TouchDeltaLeftRight() * mSpeed;
            }
            if (!focusDistance)
            {
                distance -= InputMotion.MoveDelta_touch * 0.2f;
                distance = Mathf.Clamp(distance, mindistance, maxdistance);
                float prop = distance / maxdistance;
                angle_raw = prop * limtMinRaw;
                angle_raw = Mathf.Clamp(angle_raw, limtMinRaw, limtMaxRaw);
            }
            if (!lockRaw)
            {
                angle_raw += InputMotion.TouchDeltaUpDown() * mSpeed;
            }

            angle_raw = Mathf.Clamp(angle_raw, limtMinRaw, limtMaxRaw);

            if (focusRot && !lockRot)
            {
                angle_rot = Mathf.Clamp(angle_rot, limtMinRot, limtMaxRot);
            }
        }
    }

    void LateUpdate()
    {
        // Returning here also skips the copy to Camera.main, so the view freezes.
        if (CTimeScale.getInstance().scaleValue <= 0)
            return;

        if (!lockInput)
        {
            handleInput();
        }

        if (motionType == MotionType.TARGETLOOKAT)
        {
            if (targetLookAt == null)
            {
                motionType = MotionType.FREE;
                return;
            }

            // After arrival the rig tracks the orbit point each frame and looks at the target.
            // Before arrival, updateSmoothReach glides toward the pose fixed in setTargetLookAt.
            if (_isReach)
            {
                transform.position = getCamPosition();
                transform.LookAt(targetLookAt.transform.position);
            }

            updateSmoothReach();
        }
        else if (motionType == MotionType.FREE)
        {
            updateSmoothReach();
        }

        // Camera.main takes the rig pose plus the offsets, so the rig transform itself can differ
        // from what is shown.
        m_mainCam.transform.position = transform.position + posOffset;
        m_mainCam.transform.eulerAngles = transform.eulerAngles + eulerOffet; 
    }

    private void updateSmoothReach()
    {
        if (!_isReach)
        {
            // Arrival is tested before stepping. Once the position is within the DistanceSquare
            // threshold and the rotation within 0.1 of the Euler gap measure, the rig snaps to the
            // exact pose and _isReach turns true.
            if (CMathX.DistanceSquare(gameObject.transform.position, _pre_position) < 0.01f && CMathX.GapValueBetweenEuler(transform.eulerAngles, _pre_eular) < 0.1f)
            {
                transform.eulerAngles = _pre_eular;
                transform.position = _pre_position;
                _isReach = true;

                if (callback != null)
                {
                    EVENT_ELEMENT call = callback;
                    callback = null;
                    call(null);
                }
            }
            else
            {
                transform.position = new Vector3(
                                                   Mathf.SmoothDamp(transform.position.x, _pre_position.x, ref _vel_vector.x, smooth),
                                                   Mathf.SmoothDamp(transform.position.y, _pre_position.y, ref _vel_vector.y, smooth),
                                                   Mathf.SmoothDamp(transform.position.z, _pre_position.z, ref _vel_vector.z, smooth));
                transform.eulerAngles = new Vector3(
                                                   Mathf.SmoothDampAngle(transform.eulerAngles.x, _pre_eular.x, ref _vel_eular.x, smooth),
                                                   Mathf.SmoothDampAngle(transform.eulerAngles.y, _pre_eular.y, ref _vel_eular.y, smooth),
                                                   Mathf.SmoothDampAngle(transform.eulerAngles.z, _pre_eular.z, ref _vel_eular.z, smooth));
            }
        }
    }
}
