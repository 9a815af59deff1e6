/*
 * Builds a circular skill selector. Mark points are laid out on a circle under a rotating axis,
 * and skill buttons are parented to them. Touch drags that start near the bottom-right screen
 * corner turn the axis one step at a time. Each step shifts the selected index, restyles the old
 * and new selection, and raises CallEvent_SelectChange with the selected family. When the
 * selection reaches the recorded head or end button, one button is re-parented onto another mark
 * point and the ends are recorded again.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// UI Skill Roll
/// </summary>
public class UISkillRoll : MonoBehaviour
{
    [HideInInspector]
    public int countroll = 12;
    [HideInInspector]
    public float distanceroll = 280f;
    public List<UISkillButton> skillButton = new List<UISkillButton>();

    public event EVENT_ELEMENT CallEvent_SelectChange;

    private static UISkillRoll g_instance;
    /// <summary>
    /// g_instance is assigned only here. A UISkillRoll added to a scene any other way is not what
    /// this returns; a new one is created on a fresh GameObject instead.
    /// </summary>
    public static UISkillRoll getInstance()
    {
        if (g_instance == null)
        {
            GameObject gameO = new GameObject("UISkillRoll");
            g_instance = gameO.AddComponent<UISkillRoll>();
        }
        return g_instance;
    }

    private bool _isActive = true;
    public bool IsActive
    {
        get { return _isActive; }
    }

    private Transform rollAxis;

    private UISkillButton _selected;
    public UISkillButton Selected
    {
        get { return _selected; }
    }
    private GameObject _g_end;
    private GameObject _g_head;
    /// <summary>
    /// 每一个标记点的角度偏移，
    /// 用于调节整体skill的方向
    /// </summary>
    private float _angleOffset = 105 * Mathf.Deg2Rad;
    /// <summary>
    /// Takes degrees and stores radians. It only affects mark points built by a later
    /// createSkillRoll.
    /// </summary>
    public void setAngleOffset(float offset)
    {
        _angleOffset = offset * Mathf.Deg2Rad;
    }

    private bool m_isPress = false;
    public bool IsPress
    {
        get { return m_isPress; }
    }

    public void setSourceScale(Vector3 vec)
    {
        sourceScale = vec;
    }
    public void setSelectScale(Vector3 vec)
    {
        selectScale = vec;
    }

    private Vector3 sourcePos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;
    private Vector3 sourceScale = Vector3.one;
    private Vector3 selectScale = new Vector3(1.3f, 1.3f, 1.3f);

    List<GameObject> markPoint;
    /// <summary>
    /// Step size in degrees, which createSkillRoll recomputes as 360 / countroll with integer
    /// division: 12 points give 30 and 7 give 51. A drag must sweep more than this angle to move
    /// one step.
    /// </summary>
    public int deadzoom = 30;

    float _source_angle;
    float _roll_angle;
    float _vel;
    int _rcount = 0;
    int _selectIndex;

    bool _isCreate = false;
    private Vector3 _start_pos = new Vector3(Screen.width, 0, 0);
    void Awake()
    {
        // Reuses the named child or creates it. All mark points hang under this transform, so
        // rotating it turns the whole ring.
        rollAxis = gameObject.transform.FindChild("aixes");
        if (rollAxis == null)
        {
            GameObject go = new GameObject("aixes");
            rollAxis = go.transform;
            rollAxis.parent = this.transform;
        }
    }

    //创建轮盘
    public void createSkillRoll(int _countroll = 12)
    {
        if (_countroll < 3)
        {
            countroll = 3;
        }
        else
        {
            countroll = _countroll;
        }


        if (markPoint != null)
        {
            // The old points go; the buttons move onto the new ones below before the destroy runs.
            for (int i = 0; i < markPoint.Count; i++)
            {
                Destroy(markPoint[i]);
            }
            markPoint.Clear();
        }
        markPoint = new List<GameObject>();

        for (int i = 0; i < countroll; i++)
        {
            //生成标记点，用于安放技能按钮
            GameObject go = new GameObject("markP");
            markPoint.Add(go);
            // Point i sits at angle 2πi/countroll plus the offset, at radius distanceroll. With 12
            // points and the default 105°, point 0 is near (-72, 270) and point 1 is at 135°.
            float x = distanceroll * Mathf.Cos(2 * Mathf.PI * i / countroll + _angleOffset);
            float y = distanceroll * Mathf.Sin(2 * Mathf.PI * i / countroll + _angleOffset);
            go.transform.parent = rollAxis.transform;
            go.transform.localScale = sourceScale;
            go.transform.localPosition = new Vector3(x, y, 0);
        }

        deadzoom = 360 / countroll;

        // skillButton[i] is placed on markPoint[i], so the button list must be no longer than the
        // point count.
        for (int i = 0; i < skillButton.Count; i++)
        {
            skillButton[i].gameObject.transform.parent = markPoint[i].gameObject.transform;
            skillButton[i].gameObject.transform.localScale = sourceScale;
            skillButton[i].gameObject.transform.localPosition = Vector3.zero;
            skillButton[i].gameObject.transform.eulerAngles = Vector3.zero;
        }

        // The selection starts on the second button, with the first and last buttons as the two
        // ends. With two buttons or fewer, no selection is set up.
        if (skillButton.Count > 2)
        {
            _g_head = skillButton[0].gameObject;
            _g_end = skillButton[skillButton.Count - 1].gameObject;

            _selected = skillButton[1];
            _selectIndex = 1;

            _end_index = skillButton.Count - 1;
            _s_end_index = _end_index;
        }

        // Update does nothing until this flag is set.
        _isCreate = true;
    }
    public void addSkillButton(UISkillButton _sbut)
    {
        if (_sbut != null)
        {
            skillButton.Add(_sbut);
        }
    }

    public void skillStart()
    {
        updateSelected();
        callSelectChange();
    }
    public void callSelectChange()
    {
        if (CallEvent_SelectChange != null)
        {
            CallEvent_SelectChange(_selected.family);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isCreate)
        {
            return;
        }

        if (IsActive)
        {
            if (InputMotion.DeviceInput(0,true) && !m_isPress)
            {
                // A press only starts within a quarter of the screen width of the bottom-right
                // corner. On a 1000 px wide screen, that means within 250 px of (1000, 0).
                _start_pos = new Vector3(Screen.width, 0, 0);
                if (Vector3.Distance(InputMotion.TouchPosition0, _start_pos) < (Screen.width / 4))
                {
                    sourcePos = InputMotion.TouchPosition0;
                    _source_angle = rollAxis.transform.localEulerAngles.z;
                    m_isPress = true;
                }
            }
        }
        else
        {
            m_isPress = false;
        }



        if (m_isPress)
        {
            if (InputMotion.DeviceInput(0,true))
            {
                // While the touch is held, movement only counts on the right half of the screen;
                // leaving that half pauses tracking without ending the press.
                if (InputMotion.TouchPosition0.x > (Screen.width / 2))
                {
                    targetPos = InputMotion.TouchPosition0;

                    // Measures the angle at the corner between the press point and the current
                    // point; only a sweep beyond one step turns the ring.
                    _roll_angle = Vector3.Angle(sourcePos - _start_pos, targetPos - _start_pos);
                    if (_roll_angle > deadzoom)
                    {
                        // Moving down adds a step and moving up removes one. updateSelectChanged
                        // then moves sourcePos to the current point, so a long drag steps again
                        // each time it sweeps another deadzoom degrees.
                        if (sourcePos.y - targetPos.y > 0)
                        {
							update_round_add(1);
                        }
                        else
                        {
							 update_round_reduce(1);
                        }
                        updateSelectChanged();

                        callSelectChange();
                    }
                }
            }
            else
            {
                m_isPress = false;
            }
        }


        // The axis eases toward _rcount * deadzoom degrees over about 0.2 s, and SmoothDampAngle
        // takes the shorter way around.
        rollAxis.transform.localEulerAngles = new Vector3(0, 0, Mathf.SmoothDampAngle(rollAxis.transform.localEulerAngles.z, _rcount * deadzoom, ref _vel, 0.2f));

        for (int i = 0; i < skillButton.Count; i++)
        {
            // Counter-rotates each button in world space so the icons stay upright while the axis
            // turns.
            skillButton[i].gameObject.transform.eulerAngles = Vector3.zero;
        }

    }

    public void setRollPos(int index)
    {
        update_round_add(index);
    }
    int _end_index = 0;
    int _head_index = 0;
    int _s_end_index = 0;
    int _s_head_index = 0;
    /// <summary>
    /// Each step lowers the selected index and the four end indices by num. A negative num becomes
    /// 0, and a num above the button count has the count subtracted once. Only the selected index
    /// is wrapped right away; the end indices wait for the wrap below.
    /// </summary>
    void update_round_add(int num)
    {
        if (num < 0)
        {
            num = 0;
        }
        else if (num > skillButton.Count)
        {
            num -= skillButton.Count;
        }

        _rcount += num;


        _selectIndex -= num;

        _s_head_index -= num;

        _s_end_index -= num;

        _head_index -= num;

        _end_index -= num;

        if (_selectIndex < 0)
        {
            _selectIndex += skillButton.Count;
        }

        // Example with 5 buttons on 12 points, starting from selection 1: one add step selects
        // button 0, which is the head. Button 4 is moved onto point 11, beside point 0, and
        // becomes the new head, while button 3 becomes the end.
        if (skillButton[_selectIndex].gameObject == _g_head)
        {
            if (_s_head_index < 0)
            {
                _s_head_index += skillButton.Count;
            }

            if (_s_end_index < 0)
            {
                _s_end_index += skillButton.Count;
            }

            if (_head_index < 0)
            {
                _head_index += markPoint.Count;
            }

            if (_end_index < 0)
            {
                _end_index += markPoint.Count;
            }

            skillButton[_s_head_index].gameObject.transform.parent = markPoint[_head_index].gameObject.transform;
            skillButton[_s_head_index].gameObject.transform.localPosition = Vector3.zero;

            _g_head = skillButton[_s_head_index].gameObject;
            _g_end = skillButton[_s_end_index].gameObject;
        }

    }
    /// <summary>
    /// Mirror of update_round_add: the indices rise and wrap at the top. When the selection reaches
    /// the end button, the button at _s_end_index is moved onto mark point _end_index and both ends
    /// are recorded again.
    /// </summary>
    void update_round_reduce(int num)
    {
        if (num < 0)
        {
            num = 0;
        }
        else if (num > skillButton.Count)
        {
            num -= skillButton.Count;
        }

        _rcount -= num;


        _selectIndex += num;

        _s_head_index += num;

        _s_end_index += num;

        _head_index += num;

        _end_index += num;

        if (_selectIndex >= skillButton.Count)
        {
            _selectIndex -= skillButton.Count;
        }


        if (skillButton[_selectIndex].gameObject == _g_end)
        {
            if (_s_head_index >= skillButton.Count)
            {
                _s_head_index -= skillButton.Count;
            }

            if (_s_end_index >= skillButton.Count)
            {
                _s_end_index -= skillButton.Count;
            }

            if (_head_index >= markPoint.Count)
            {
                _head_index -= markPoint.Count;
            }

            if (_end_index >= markPoint.Count)
            {
                _end_index -= markPoint.Count;
            }

            skillButton[_s_end_index].gameObject.transform.parent = markPoint[_end_index].gameObject.transform;
            skillButton[_s_end_index].gameObject.transform.localPosition = Vector3.zero;

            _g_head = skillButton[_s_head_index].gameObject;
            _g_end = skillButton[_s_end_index].gameObject;
        }
    }
    /// <summary>
    /// Returns the old selection to half alpha and sourceScale, and gives the new one full alpha
    /// and selectScale. Each tween restarts from its beginning.
    /// </summary>
    void updateSelectChanged()
    {
        sourcePos = targetPos;

        _selected.talpha.to = 0.5f;
        _selected.talpha.ResetToBeginning();
        _selected.talpha.PlayForward();

        _selected.tscale.to = sourceScale;
        _selected.tscale.ResetToBeginning();
        _selected.tscale.PlayForward();
        _selected = skillButton[_selectIndex];
        _selected.talpha.to = 1f;
        _selected.talpha.ResetToBeginning();
        _selected.talpha.PlayForward();
        _selected.tscale.to = selectScale;
        _selected.tscale.ResetToBeginning();
        _selected.tscale.PlayForward();
    }
    void updateSelected()
    {
        _selected = skillButton[_selectIndex];
        _selected.talpha.to = 1f;
        _selected.talpha.ResetToBeginning();
        _selected.talpha.PlayForward();
        _selected.tscale.to = selectScale;
        _selected.tscale.ResetToBeginning();
        _selected.tscale.PlayForward();
    }
}
