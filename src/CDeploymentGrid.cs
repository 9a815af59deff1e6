/*
 * Lets the player drag units between numbered slot children with the pointer. Start collects the
 * children whose names contain "node" into m_lstNode. Each Update first runs updateRayTrigger,
 * which picks up the unit under a press on a slot, then updateDrag, which moves that unit with the
 * pointer. On release, updateDrag sends [from, to] or [from, -1] through CMessageTranslator under
 * eventID. A drop that lands on no slot also recycles the unit here. A drop on another slot only
 * sends the message and leaves the unit where it was released. setObjectInNode, swapObjectInNode
 * and removeObjectInNode let other code place, exchange and recycle units.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 上阵布局管理控制器
/// 注：对NODE节点排序、搜索是有条件制约的
/// node_0 ~ node_9必须紧靠GameObject，且GameObject子节点必须包含这10个节点否则出错
/// </summary>
public class CDeploymentGrid : MonoBehaviour,IUIEvent,IUpdateControl {

    /// <summary>
    /// 点击事件检测的图层
    /// </summary>
    public int raylayer = 10;
    //射线检测最大距离
    public float rayDistance = 100f;
    /// <summary>
    /// 拖拽物体时的摆放矢量
    /// </summary>
    public Vector3 offset = new Vector3(0, -0.25f, -2.0f);
    /// <summary>
    /// 消息回调通知
    /// </summary>
    public string eventID="DEPLOYMENT_CHANGE";
    /// <summary>
    /// 资源引用
    /// </summary>
    Camera m_viewCamera;
    //UI事件刷新
    [SerializeField]
    private string m_refreshEvent;
    /// <summary>
    /// Slot number of the unit being dragged; it is still needed on release to build the message
    /// and to snap the unit back.
    /// </summary>
    private int select_index = 0;
    private int closer_index = 0;
    /// <summary>
    /// 射线检测对象
    /// </summary>
    RaycastHit m_hit;
    /// <summary>
    /// 拖拽标识
    /// </summary>
    bool m_bIsDrag = false;
    Vector3 source_screemPoint;
    /// <summary>
    /// 拖拽目标
    /// </summary>
    GameObject m_grabObject;
    /// <summary>
    /// 容器
    /// </summary>
    List<GameObject> m_lstNode = new List<GameObject>();
    /// <summary>
    /// 临时面板名
    /// </summary>
    private string m_viewName = string.Empty;
    /// <summary>
    /// Stored with the component but hidden in the inspector; it is only reached through className.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected string m_className = string.Empty;
    #region 接口
    public string refreshEvent
    {
        get
        {
            return m_refreshEvent;
        }
        set
        {
            m_refreshEvent = value;
        }
    }
    public string className
    {
        get
        {
            return m_className;
        }
        set
        {
            m_className = value;
        }
    }
    public void setViewName(string value)
    {
        m_viewName = value;
    }
    public void setCamera(Camera cam)
    {
        if (cam != null)
        {
            m_viewCamera = cam; 
        }
    }
    #endregion
    // Use this for initialization
    void Start () {
        //根据node_index排序
        initGrid();
        //如果为空获取主摄像机
        if (this.m_viewCamera == null)
        {
            this.m_viewCamera = UICamera.mainCamera;
        }
    }
    /// <summary>
    /// 初始化GRID列表
    /// </summary>
    private void initGrid()
    {
        // Keeps children in hierarchy order, not in the order of their parsed numbers. Elsewhere
        // the parsed number is used as the list position, so node_0..node_9 must be the first ten
        // matching children, in that order.
        m_lstNode.Clear();
        for (int i = 0; i < this.transform.childCount; i++)
        {
            GameObject child = this.transform.GetChild(i).gameObject;
            int index = getIndex(child.name);
            if(index>-1)
            {
                m_lstNode.Add(child);
            }
        }
    }
    /// <summary>
    /// 得到节点下标
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    int getIndex(string str)
    {
        // Any name containing "node" is parsed from the text after its last underscore, so
        // "node_7" gives 7. Such a name without a numeric tail makes int.Parse throw. Names
        // without "node" give -1.
        int nIndex = str.IndexOf("node");
        if(nIndex>-1)
        {
            int result = int.Parse(str.Substring(str.LastIndexOf('_') + 1));
            return result;
        }
        return -1;
    }
    /// <summary>
    /// 射线检测获得对象
    /// </summary>
    void updateRayTrigger()
    {
        // Acts only on the frame the press starts, and only on a collider within rayDistance.
        if(InputMotion.DeviceInputDown(0, true))
        {
            //射线检测
            if (Physics.Raycast(m_viewCamera.ScreenPointToRay(InputMotion.DevicePosition), out m_hit, rayDistance))
            {
                //判断碰撞位置是否落在布局点范围内
                GameObject touch = m_hit.collider.gameObject;
                select_index = getIndex(touch.name);
                if (select_index > -1)
                {
                    //判断布局点是否有角色存在
                    if(m_lstNode[select_index].transform.childCount<=0)
                    {
                        return;
                    }
                    m_grabObject = m_lstNode[select_index].transform.GetChild(0).gameObject;
                    if(m_grabObject !=null)
                    {
                        m_grabObject.transform.position = InputMotion.DevicePosition;
                    }
                    // updateDrag runs right after this in the same Update, so the unit is moved to
                    // its world-space drag position in this same frame.
                    m_bIsDrag = true;
                }
            }
        }
    }
    /// <summary>
    /// 拖拽布局
    /// </summary>
    void updateDrag()
    {
        if(m_bIsDrag)
        {
            // ScreenToWorldPoint uses the input's z as depth from the camera; the default offset
            // then moves the unit 0.25 down and 2 along -z in world space.
            if(m_grabObject!=null)
            {
                //屏幕映射世界坐标
                m_grabObject.transform.position = m_viewCamera.ScreenToWorldPoint(InputMotion.DevicePosition) + offset;
            }
            else
            {
                return;
            }
            // On release the slot under the pointer decides the result. On the slot the drag
            // started from, the unit snaps back to that slot.
            if (InputMotion.DeviceInputUp(0, true))
            {
                //检测触碰位置
                if (Physics.Raycast(m_viewCamera.ScreenPointToRay(InputMotion.DevicePosition), out m_hit, rayDistance))
                {
                    GameObject touch = m_hit.collider.gameObject;
                    int to_index = getIndex(touch.name);
                    // A hit on something that is not a slot counts as dropping the unit off the
                    // grid: a -1 target is sent and the unit is recycled.
                    if (to_index == -1)
                    {
                        //发送改变消息，使MxPlayer数据结构不变
                        int[] param = new int[] { select_index, -1 };
                        CMessageTranslator.getInstance().passToNet(eventID, param);
                        removeObjectInNode(select_index);
                        m_grabObject = null;
                    }
                    else if (select_index != to_index)
                    {
                        //发送改变消息，使MxPlayer数据结构不变
                        int[] param = new int[] { select_index, to_index };
                        // Only the message is sent here; nothing in this method reparents the unit
                        // or moves it back.
                        CMessageTranslator.getInstance().passToNet(eventID, param);                        
                    }
                    else
                    {
                        //还原到布局位置
                        m_grabObject.transform.position = m_lstNode[select_index].transform.position;
                    }
                }
                else
                {
                    //发送改变消息，使MxPlayer数据结构不变
                    int[] param = new int[] { select_index, -1 };
                    // Nothing hit at all: handled the same way as a drop off the grid.
                    CMessageTranslator.getInstance().passToNet(eventID, param);
                    removeObjectInNode(select_index);
                    m_grabObject = null;
                }
                // Reached after any of the three release results.
                m_bIsDrag = false;
            }
        }
    }

    /// <summary>
    /// Returns the literal text "null" for an empty slot; index must be within the collected slot
    /// list.
    /// </summary>
    public string getChildName(int index)
    {
        if (m_lstNode[index].transform.childCount > 0)
        {
            return m_lstNode[index].transform.GetChild(0).name;
        }
        return "null";
    }
    /// <summary>
    /// 交换布局
    /// </summary>
    /// <param name="from">起始</param>
    /// <param name="to">终止</param>
    public void swapObjectInNode(int from, int to)
    {
        // The source slot must hold a child. The target's unit moves out first, so GetChild(0) on
        // the target is never the moved unit.
        Transform transform_from = m_lstNode[from].transform.GetChild(0);
        if (m_lstNode[to].transform.childCount > 0)
        {
            Transform transform_to = m_lstNode[to].transform.GetChild(0);
            transform_to.parent = m_lstNode[from].transform;
            transform_to.position = m_lstNode[from].transform.position;
        }
        // When the target slot was empty, this is a plain move.
        transform_from.parent = m_lstNode[to].transform;
        transform_from.position = m_lstNode[to].transform.position;
    }
    /// <summary>
    /// 布局对象加入布局集合空间
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="index"></param>
    public void setObjectInNode(GameObject obj,int index)
    {
        if (m_lstNode.Count > 0)
        {
            // With no slots collected yet, for example before Start, nothing is placed. If the
            // slot holds a unit with the same name, nothing changes; a unit with a different name
            // is recycled first.
            if (m_lstNode[index].transform.childCount > 0)
            {
                GameObject grab = m_lstNode[index].transform.GetChild(0).gameObject;
                if (grab.name != obj.name)
                {
                    removeObjectInNode(index);
                }
                else
                {
                    return;
                }
            }
            // The zero local position puts the unit exactly on the slot.
            obj.transform.parent = m_lstNode[index].transform;
            obj.transform.localPosition = Vector3.zero;
        }
    }
    /// <summary>
    /// 布局对象移除
    /// </summary>
    /// <param name="index"></param>
    public void removeObjectInNode(int index)
    {
        // The unit is detached and its scale reset to one before it is handed back to the resource
        // pool.
        if (m_lstNode.Count > 0 && m_lstNode[index].transform.childCount > 0)
        {
            GameObject grab = m_lstNode[index].transform.GetChild(0).gameObject;
            grab.transform.parent = null;
            grab.transform.localScale = Vector3.one;
            CResourcePool.getInstance().recoverObject(grab, false, CRecyleType.Original);
        }
    }
    // Update is called once per frame
    void Update () {
        // Trigger runs before drag, so a new press is already dragged in the same frame.
        updateRayTrigger();
        updateDrag();
    }
}
