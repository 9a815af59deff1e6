/*
 * Base behaviour for a UI view that keeps a key-to-value data dictionary bound to its child
 * widgets and reports button events to Lua. init lifts child panel depths above the parent panel,
 * seeds the data dictionary from child UIInput fields, and prepares CMonGrid children.
 * m_dicDataDic holds current values and m_dicChild the target object per key; createOneProperty
 * and delOneProperty keep the two in step. updateOneProperty resolves an
 * "object/component/property" path, caches the target, records the value and applies it through
 * SetUIInfo.setValue. User edits flow back through updateUIInputByUser, and sendEvent passes the
 * whole dictionary with each event.
 */
using UnityEngine;
using System.Collections.Generic;


//============================================================
/// <summary>
/// 视图的基类
/// </summary> 
//==============================================================================
public class CMonViewBase : MonoBehaviour, ICViewBase
    //==============================================================================
{

    // 用来缓存mon的数据
    private Dictionary<string, object> m_dicDataDic = new Dictionary<string, object>();

    // UI面板的引用列表，用来缓存
    public List<UIPanel> m_lstUIPanel = new List<UIPanel>();

    // player avata ev player id the child, name must unique
    private Dictionary<string, object> m_dicChild = new Dictionary<string, object>();

    // node tree
    public string m_strFileName = string.Empty;


    // sys structure
    public struct TButtonClickData
    {
        public string m_strBtnKey;           // button key
        public string m_strViewName;          // view name key 
        /// <summary>
        /// Caller-supplied payload passed through unchanged by sendEvent.
        /// </summary>
        public object param;
        /// <summary>
        /// The pos argument of sendEvent, 0 unless given.
        /// </summary>
        public int pos;
        public Vector3 position; // button Position
        /// <summary>
        /// sendEvent assigns the view's own dictionary, not a copy, so receivers see later edits to
        /// it.
        /// </summary>
        public Dictionary<string, object> m_dicViewData; // input value 
    } // the button click type

    /// <summary>
    /// Public field with no use in this class.
    /// </summary>
    public CRefreshView cRefreshView;

    /// <summary>
    /// Panels are fixed first, then inputs seeded, then grids set up, each over inactive children
    /// as well.
    /// </summary>
    public void init()
    {
        initPanel();
        initUIInput();
        initMonGrid();
    }

    //------------------------------------------------------------------------------------
    // 初始化界面depath
    // 孩子的depath，要在父亲的depath之上
    private void initPanel()
    {
        // A view whose parent has no UIPanel keeps its authored depths.
        if (this.gameObject.transform.parent != null)
        {
            UIPanel comParentPanel = this.gameObject.transform.parent.GetComponent<UIPanel>();
            if (comParentPanel != null)
            {
                UIPanel[] lstChildPanel = this.gameObject.transform.GetComponentsInChildren<UIPanel>(true);
                for (int i = 0, nCnt = lstChildPanel.Length; i < nCnt; i++)
                {
                    // The search includes this object's own panel; with parent depth 10 a child at
                    // 2 becomes 13, and running init again would add the offset again.
                    lstChildPanel[i].depth = comParentPanel.depth + lstChildPanel[i].depth + 1;
                }

            }
        }
    }

    //------------------------------------------------------------------------------------
    // 初始化动态列表
    private void initMonGrid()
    {
        CMonGrid[] lstMonGrid = this.gameObject.transform.GetComponentsInChildren<CMonGrid>(true); ;
        for (int i = 0, nCnt = lstMonGrid.Length; i < nCnt; i++)
        {
            // Grids are told this view's GameObject name, the same name sendEvent reports as
            // m_strViewName.
            lstMonGrid[i].setViewName(this.gameObject.name);
            lstMonGrid[i].resetSize();
            // Grids without createInStart are resized but left empty for later initData calls.
            if(lstMonGrid[i].createInStart)
                lstMonGrid[i].initData();
        }
    }

    //------------------------------------------------------------------------------------
    // 界面的数据提取
    private void initUIInput()
    {
        // set UI input value

        UIInput[] comUIInput = this.gameObject.transform.GetComponentsInChildren<UIInput>(true);
        for (int i = 0, nCnt = comUIInput.Length; i < nCnt; i++)
        {
            // An input with a label key is also registered as a child target, its label text as
            // the initial value.
            if (comUIInput[i].m_strLabelKey != string.Empty)
                this.createOneProperty(comUIInput[i].m_strLabelKey, comUIInput[i].label.text, comUIInput[i]);

            // Seeds the label's refresh-event key with the input value so userControlValue, which
            // updates only existing keys, can later store user edits; the first input wins when
            // two share an event name.
            if (!this.m_dicDataDic.ContainsKey(comUIInput[i].label.refreshEvent))
                m_dicDataDic.Add(comUIInput[i].label.refreshEvent, (comUIInput[i].value));
        }
    }

    //------------------------------------------------------------------------------------
    // 发送按钮消息
    public void sendEvent(string strEventID, Transform transformTar, System.Object param, int pos = 0, string sendType = "NET")
    {
        TButtonClickData data = new TButtonClickData();
        // The whole data dictionary travels with every event.
        data.m_dicViewData = this.dataDic;

        if(transformTar != null)
        {
            data.m_strBtnKey = transformTar.name;
            // Uses UICamera.currentCamera, so the reported screen position depends on which camera
            // is current when the event is sent.
            data.position = UICamera.currentCamera.WorldToScreenPoint(transformTar.position);
        }else
        {
            data.m_strBtnKey = string.Empty;
            data.position = Vector3.zero;
        }

        data.m_strViewName = this.gameObject.name;
        data.pos = pos;
        data.param = param;
        // sendType is compared with the enum names: "BOTH" goes to both receivers, "NET" only to
        // the network Lua call, "MAIN" only to the main dispatch, and any other text sends
        // nothing.
        if (sendType == UIButtonColor.SEND_TYPE.BOTH.ToString() || sendType == UIButtonColor.SEND_TYPE.NET.ToString())
            CNetworkMonitor.getInstance().callLuaFunc(strEventID, data);
        if (sendType == UIButtonColor.SEND_TYPE.BOTH.ToString() || sendType == UIButtonColor.SEND_TYPE.MAIN.ToString())
            CLuaMain.getInstance().callEventDispatch(strEventID, data);
    }

    //------------------------------------------------------------------------------------
    // 用户入更新UIInput的value
    public void updateUIInputByUser(IUpdateControl updateTarget, System.Object objValue)
    {
        // Null target or null value leaves the data unchanged.
        if (updateTarget == null || objValue == null)
            return;
        // An input is swapped for its label so the key used is label.refreshEvent, the key
        // initUIInput seeded.
        if (updateTarget is UIInput)
            updateTarget = (updateTarget as UIInput).label;

        this.userControlValue(updateTarget.refreshEvent, objValue);
    }

    //------------------------------------------------------------------------------------
    // 创建一个子界面
    public GameObject createChild(string strAssetName, string strRootName)
    {
        return CMonUIManager.getInstance().createView(strAssetName, strRootName, string.Empty, false);
    }

    //------------------------------------------------------------------------------------
    // 创建一条数据的反射
    public void createOneProperty(string strKey, System.Object objValue, System.Object objTarget)
    {
        // Presence is judged by m_dicChild alone; a key already in the data dictionary without a
        // child entry (an input's seeded refresh event) takes the new value.
        if (!m_dicChild.ContainsKey(strKey))
        {
            m_dicDataDic[strKey] = objValue;
            m_dicChild.Add(strKey, objTarget);
        }
        else
        {
            m_dicDataDic[strKey] = objValue;
        }

    }

    //------------------------------------------------------------------------------------
    // 删除UI的数据反射
    public void delOneProperty(string strKey)
    {
        // Keys present only in the data dictionary, such as seeded refresh events, are not removed
        // here.
        if (m_dicChild.ContainsKey(strKey))
        {
            this.m_dicChild.Remove(strKey);
            this.m_dicDataDic.Remove(strKey);
        }
    }

    //------------------------------------------------------------------------------------
    // 是的数据匹配的单元处理
    #region logic bind
    public Dictionary<string, object> dataDic
    {
        get { return m_dicDataDic; }
    }

    // User Change
    public void userControlValue(string strKey, object objValue)
    {
        // Unknown keys are ignored, so a user edit never creates a new entry.
        if (m_dicDataDic.ContainsKey(strKey))
            m_dicDataDic[strKey] = objValue;
    }

    // Lua Control
    public void updateOneProperty(string strObj, string strCom, string strPro, System.Object objValue)
    {
        System.Object objTarget = null;
        Transform comTransform = null;
        Component comTarget = null;
        // Path key such as "Panel/UILabel/text", used for both the target cache and the data
        // dictionary.
        string strChildKey = strObj + "/" + strCom + "/" + strPro;

        // 已经访问过
        if (m_dicChild.ContainsKey(strChildKey))
        {
            // A cached target is reused without searching the hierarchy again.
            objTarget = m_dicChild[strChildKey];
        }
        else
        {
            comTransform = this.gameObject.transform.Find(strObj);
            if (comTransform != null)
            {
                // "GameObject" is handled apart because GetComponent cannot return the GameObject
                // itself.
                if (strCom == "GameObject")
                {
                    m_dicChild[strChildKey] = comTransform.gameObject;
                    objTarget = comTransform.gameObject;
                }

                else
                {
                    // GetComponent by type name; when nothing is found nothing is cached, so the
                    // search repeats on the next call and no value is applied.
                    comTarget = comTransform.GetComponent(strCom);
                    if (comTarget != null)
                    {
                        m_dicChild[strChildKey] = comTarget;
                        objTarget = comTarget;
                    }

                }
            }
        }

        if (objTarget != null)
        {
            // The value is recorded in the data dictionary before being pushed to the widget.
            createOneProperty(strChildKey, objValue, objTarget);
            SetUIInfo.setValue(objTarget, strCom, strPro, objValue);
        }

    }


    #endregion

    //------------------------------------------------------------------------------------
    // 改变所有UIPanel的depath
    public void updatePanel(int nChange)
    {
        // Shifts every listed panel by nChange, which may be negative; null entries, such as
        // destroyed panels, are skipped.
        for (int i = 0, nCnt = m_lstUIPanel.Count; i < nCnt; i++)
        {
            if (m_lstUIPanel[i] != null)
            {
                m_lstUIPanel[i].depth = m_lstUIPanel[i].depth + nChange;
            }
        }
    }

}
