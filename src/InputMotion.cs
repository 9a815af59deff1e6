/*
 * Turns Unity touch, key and axis input into static per-frame queries. The public IsActive flag
 * gates most of them, which return false or zero while it is off; some take ingnoreFlag to bypass
 * it, and the delta, position and two-finger readers ignore it. Single-touch queries act only when
 * exactly one finger is down. Both double-tap detectors share one set of static counters and
 * advance a timer by Time.deltaTime, so whichever is used must be called once every frame.
 */
using UnityEngine;

public class InputMotion
{
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public static float deadZoom = 0.1f;
    /// <summary>
    /// Screen position of the last touch that began, set by TouchInputDown and kept after the
    /// finger lifts.
    /// </summary>
    public static Vector2 pos_screenTouch = Vector2.zero;
    /// <summary>
    /// Pixels of per-frame finger movement that map to a full swipe value of 1.
    /// </summary>
    public static float touchDeltaZoom = 20;
    /// <summary>
    /// Seconds allowed between the first and second tap.
    /// </summary>
    static float double_tap_interval = 0.3f;
    static float time_buffer = 0;//计时
    static bool ifClicked = false;
    static int click_count = 0;//点击单位时间多少次
    static Vector2 source_device_pos = Vector2.zero;

    //摄像机移动增量
    public static float MoveDelta_touch
    {
        get
        {
            return GetMovDelta();
        }
    }

    /// <summary>
    /// One-finger vertical swipe scaled to -1..1: a 10-pixel move gives 0.5, and a 30-pixel move
    /// gives 1.5, clamped to 1. Zero with no touch or with several.
    /// </summary>
    public static float TouchDeltaUpDown()
    {
        if (Input.touchCount == 1)
        {
            float v = Input.touches[0].deltaPosition.y / touchDeltaZoom;
            if (v > 1)
                return 1;
            else if (v < -1)
                return -1;
            return v;
        }
        return 0f;
    }
    /// <summary>
    /// Same scaling and clamping as TouchDeltaUpDown, on the x axis.
    /// </summary>
    public static float TouchDeltaLeftRight()
    {
        if (Input.touchCount == 1)
        {
            float v = Input.touches[0].deltaPosition.x / touchDeltaZoom;
            if (v > 1)
                return 1;
            else if (v < -1)
                return -1;
            return v;
        }
        return 0f;
    }
    //手指点击
    public static bool TouchInput(bool ingnoreFlag = false)
    {
        // ingnoreFlag true skips the IsActive check.
        if (!IsActive && !ingnoreFlag)
            return false;

        if (Input.touchCount > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 鼠标双击
    /// </summary>
    public static bool DeviceInputDoubleDown(int _index = 0)
    {
        if (!IsActive)
            return false;

        // DeviceInputDown reads touches through TouchInputDown, so this detects taps, not mouse
        // clicks.
        if (DeviceInputDown(_index))
        {
            click_count++;
            ifClicked = true;
        }

        // The timer counts from the frame of the first tap. At 60 fps, a second tap 12 frames
        // later (about 0.2 s) returns true; with no second tap by 0.3 s, all three counters reset.
        if (ifClicked)
        {
            time_buffer += Time.deltaTime;
            if (time_buffer > double_tap_interval)
            {
                time_buffer = 0;
                click_count = 0;
                ifClicked = false;
                return false;
            }
        }
        if (click_count > 1)
        {
            time_buffer = 0;
            click_count = 0;
            ifClicked = false;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Like DeviceInputDoubleDown: true once, on the second tap begun within the window.
    /// </summary>
    public static bool TouchInputDoubleDown()
    {
        if (!IsActive)
            return false;
        if(TouchInputDown())
        {
            click_count++;
            if (!ifClicked)
                ifClicked = true;
        }
            
        if(ifClicked)
        {
            time_buffer += Time.deltaTime;
            if(time_buffer > double_tap_interval)
            {
                time_buffer = 0;
                click_count = 0;
                ifClicked = false;
                return false;
            }
            if(click_count > 1)
            {
                time_buffer = 0;
                click_count = 0;
                ifClicked = false;
                return true;
            }
        }
        return false;
    }
    //手指点击
    public static bool TouchInputDown(bool ingnoreFlag = false)
    {
        if (!IsActive && !ingnoreFlag)
            return false;

        // Only the Began phase of a single touch counts, so this is true on one frame per tap; it
        // also records the position used by TouchDownPosition.
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                pos_screenTouch = Input.touches[0].position;
                source_device_pos = Input.touches[0].position;
                return true;
            }
            else if (Input.touches[0].phase == TouchPhase.Ended)
            {
                return false;
            }
        }
        return false;
    }
    public static Vector3 TouchDownPosition
    {
        get
        {
            return new Vector3(pos_screenTouch.x, pos_screenTouch.y, 0);
        }
    }
    public static Vector3 TouchPosition0
    {
        get
        {
            // Any number of fingers gives the first one's position; DevicePosition requires
            // exactly one.
            if (Input.touchCount > 0)
                return Input.touches[0].position;
            return Vector3.zero;
        }
    }
    //=====>自制手机按钮=========================
    public static bool DeviceInput(int index, bool ingnoreFlag = false)
    {
        if (!IsActive && !ingnoreFlag)
            return false;

        return TouchInput(ingnoreFlag);
    }
    //与Input.GetMouseButtonUp  等效
    public static bool DeviceInputUp(int index, bool ingnoreFlag = false)
    {
        if (!IsActive && !ingnoreFlag)
            return false;

        // True on the frame a lone finger lifts.
        if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended)
        {
            return true;
        }
        return false;
    }
    //  与Input.GetMouseButtonDown()  等效
    public static bool DeviceInputDown(int index, bool ingnoreFlag = false)
    {
        return TouchInputDown(ingnoreFlag);
    }
    //与Input.GetAxis()  等效
    public static Vector3 DeviceDeltaPosition()
    {
        if (Input.touchCount == 1)
        {
            // The Vector2 delta is widened to a Vector3 with z 0.
            return Input.touches[0].deltaPosition;
        }
        return Vector3.zero;
    }
    // 与Input.mousePosition 等效
    public static Vector3 DevicePosition
    {
        get
        {
            if (Input.touchCount == 1)
            {
                return Input.touches[0].position;
            }
            return Vector3.zero;
        }
    }
    //单点获取
    public static Vector3 DeviceInputPosition
    {
        get
        {
            if (Input.touchCount > 0)
            {
                return Input.touches[0].position;
            }
            return Vector3.zero;
        }
    }
    //双手指缩放
    public static float GetMovDelta()
    {
        // A result is set only when touch 1 moved. The x part is the x delta of whichever touch
        // lies further right, and the y part is the y delta of the higher one; a touch 0 that
        // didn't move counts as zero. Touch 0 at (300,200) moving (5,2) and touch 1 at (100,400)
        // moving (-3,4) give 5 + 4 = 9.
        float mov = 0.0f;
        if (Input.touchCount > 1)
        {
            Vector2 pos1 = new Vector2();
            Vector2 pos2 = new Vector2();
            Vector2 delta1 = new Vector2();
            Vector2 delta2 = new Vector2();
            for (int i = 0; i < 2; i++)     //单点移动最大值
            {
                Touch touch = Input.touches[i];
                // A lifting finger ends the scan; if it is touch 0, the result stays 0.
                if (touch.phase == TouchPhase.Ended)
                    break;
                if (touch.phase == TouchPhase.Moved)
                {
                    if (i == 0)
                    {
                        pos1 = touch.position;
                        delta1 = touch.deltaPosition;
                    }
                    else
                    {
                        pos2 = touch.position;
                        delta2 = touch.deltaPosition;
                        if (pos1.x > pos2.x)
                        {
                            //左指移动大
                            mov = delta1.x;
                        }
                        else
                        {
                            //右推移动小
                            mov = delta2.x;
                        }
                        if (pos1.y > pos2.y)
                        {
                            //左指移动大
                            mov += delta1.y;
                        }
                        else
                        {
                            //右推移动小
                            mov += delta2.y;
                        }
                    }
                }

            }
        }
        return mov;
    }
    // eqvl Input.GetAxis mouse x , joyStick RS horizontal
    public static float DeviceGetAxisVertical
    {
        get
        {
            if (!IsActive)
                return 0f;
            // Reads the Mouse X input axis; zero while IsActive is false.
            return Input.GetAxis("Mouse X");
            
        }
    }
    // eqvl Input.GetAxis mouse y , joyStick RS vertical
    public static float DeviceGetAxisHorizontal
    {
        get
        {
            if (!IsActive)
                return 0f;
            // Reads the Mouse Y input axis; zero while IsActive is false.
            return Input.GetAxis("Mouse Y");
        }
    }
    //eqvl Input.GetKeyDown(KeyCode.UpArrow) or  JoyStick LS up
    public static bool DeviceKeyInputUp
    {
        get
        {
            if (!IsActive)
                return false;
            // True only on the frame W or the up arrow goes down; the other three key properties
            // follow the same pattern.
            return Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow);
        }
    }
    //..eqvl Input.GetKeyDown(KeyCode.DownArrow) or  joyStick LS down
    public static bool DeviceKeyInputDown
    {
        get
        {
            if (!IsActive)
                return false;
            return Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow);
        }
    }
    //..eqvl Input.GetKeyDown(KeyCode.LeftArrow) or  joyStick LS left
    public static bool DeviceKeyInputLeft
    {
        get
        {
            if (!IsActive)
                return false;
            return Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow);
        }
    }
    //..eqvl Input.GetKeyDown(KeyCode.RightArrow) or  joyStick LS right
    public static bool DeviceKeyInputRight
    {
        get
        {
            if (!IsActive)
                return false;
            return Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow);
        }
    }
    /// <summary>
    /// Global gate read by most queries here; setting it false mutes them until it is set true
    /// again.
    /// </summary>
    public static bool IsActive = true;
}
