/*
 * Lays out pooled copies of one prefab as child items of this object in a row- or column-major
 * grid, and keeps them in m_lstItems in slot order. getGameObject loads items, setItemPlace
 * positions them from their list index, and delItemIndex returns them to the resource pool. The
 * add and delete helpers shift later items so each slot's position and button pos stay in step
 * with its index. updateAllItemPlace re-reads the line and page counts through resetSize before
 * placing, then resizes the back widget, centres the grid and re-sorts any UIWrapContent. Refresh
 * data and center events address items by 1-based position, and updateShowList turns items on or
 * off by whether they fall inside the parent panel's view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class CMonGrid : MonoBehaviour,IRefresh,IUIEvent,IUpdateControl
{

	public enum EExtendType
	{
		ExtendType_Row,
		ExtendType_Column
	}
	//预制件文件名
	[SerializeField]
	private string m_sItemFileName;		//文件名称，出现添加的预制件（同时设置的时候添加到go的子对象）
	//列表格子
	public EExtendType m_eExtendType;

	/// <summary>
	/// View name handed to every UIButton and nested CMonGrid in each item, and used as the view
	/// for center events.
	/// </summary>
	private string m_strViewName = string.Empty;//界面名字

	//是否创建物体
	[SerializeField]
	public bool createInStart=true;

	//刷新所有物体位置
	private bool m_bUpdateAll;
	
	//格子个数
	[SerializeField]
	private int m_nSize = 1;  //总的格子数量
	//格子宽度
	[RangeAttribute(0,65535)]
	[SerializeField]
	private int m_nItemWidth = 100;   //单位宽度
	//格子高度
	[RangeAttribute(0,65535)]
	[SerializeField]
	private int m_nItemHeight = 100;

	//格子间的距离(行间距)
	[RangeAttribute(-256,65535)]
	[SerializeField]
	private int m_nSpaceRow = 10;
	//格子宽度(列间距)
	[RangeAttribute(-256,65535)]
	[SerializeField]
	private int m_nSpaceColumn = 10;

	//起始坐标
	[SerializeField]
	private int m_nBaseX;
	[SerializeField]
	private int m_nBaseY;

	//缩放
	[SerializeField]
	private float m_nScale=1.0f;

	//修改控件尺寸
	[SerializeField]
	private int m_nSizeRow=1;//行数 改成内置属性
	[SerializeField]
	private int m_nSizeColumn=1;//列数 改成内置属性


	public bool isCenter;	//是否局中
	public bool xExtendAdd=true;
	public bool yExtendAdd=false;
	public Vector2 centerPlace=new Vector2();	//局中位置
	[SerializeField]
	public bool autoCreate=false;			//敌方是否排布自动生成物件
	public Vector2 backDistance=new Vector2(0,0);
	public UIWidget widgetBack;
	///缓存条目物体
	private List<GameObject> m_lstItems=new List<GameObject>();	//条目对象集合,对象已经是添加到挂载对象的子对象集合中


	//设置尺寸
	[RangeAttribute(1, 255)]
	[SerializeField]
	private	int m_nLineCount = 5;//每行个数
	[SerializeField]
	private int m_nOnePage = 28;//每页个数



	public int updateOneTimes;//现在一帧update几个 

	public float updateTime;//间隔时间 
	/// <summary>
	/// 消息sedType下拉选择
	/// </summary>
	[SerializeField]
	public UIButtonColor.SEND_TYPE sendType;

	private System.Collections.ArrayList arrShowList;
	public UIPanel parentPanel;
	private UIScrollView parentScrollView;
	/// <summary>
	/// Sentinel above any expected index; updateItemActive lowers it to the first visible index, so
	/// a value still at 10000 after a scan means nothing was visible.
	/// </summary>
	private int m_showStartIndex = 10000;
	private int m_showEndIndex;


	public void setViewName(string value)
	{
		m_strViewName = value;
	}

	//组号
	[SerializeField]
	public string m_strCenterEvent=string.Empty;		//响应消息
	[SerializeField]
	[HideInInspector]
	protected string m_strRefreshEvent=string.Empty;	//监听事件
	[SerializeField]
	[HideInInspector]
	protected string m_className=string.Empty;


	void Start()
	{
		// resetSize runs before any placement so the column count follows m_nLineCount rather than
		// the serialized default of 1.
		resetSize ();
		//格子回弹组件
		UICenterOnChild centerOnChild=GetComponent<UICenterOnChild>();
		if(centerOnChild!=null)
		{
			centerOnChild.onCenter=onCenter;
		}
	}

	#region 更新物体

	//清除Items列表
	public void clearItems()
	{
		// Count is captured once because every call removes slot 0 and shrinks the list;
		// delItemIndex does not remove a null slot, so the list is replaced at the end regardless.
		int objectLeft = m_lstItems.Count;
		for (int i = 0; i < objectLeft; ++i)
		{
			delItemIndex(0);
		}
		m_lstItems = new List<GameObject>();
	}
	//根据后面删除数量来移除物体
	public void delItemCountEnd( int count)
	{
		int realCount=Mathf.Min(m_lstItems.Count,count);
		lock (m_lstItems) {
			for (int i=0; i<realCount; i++) {
				// Always removes the current last slot, so delItemIndex's re-placing loop has
				// nothing after it to move.
				delItemIndex (m_lstItems.Count-1);
			}
		}
	}

	//根据前面删除数量来移除物体
	public void delItemCountBegin( int count)
	{
		int realCount=Mathf.Min(m_lstItems.Count,count);
		lock (m_lstItems) {
			for (int i=0; i < realCount; i++) {
				// Removing slot 0 places every remaining item again one cell back, so this costs
				// one pass over the list per removed item.
				delItemIndex (0);
			}
		}
	}	

	public void addItemCountEnd( int count)
	{
		GameObject _go=base.gameObject;
		// Slots are appended after the current last one; e.g. with 3 items and count 2,
		// addItemIndex gets 3 then 4.
		int oldCount=m_lstItems.Count;
		if(_go)
		{
			lock (m_lstItems) {
				for(int i=0;i<count;i++)
				{
					addItemIndex (oldCount+i);
				}
			}
		}
	}

	//根据前面添加数量来添加物体
	public void addItemCountBegin( int count)
	{
		GameObject _go=base.gameObject;
		if(_go)
		{
			lock (m_lstItems) {
				// New items take indexes 0 to count-1 and the old items follow, so the whole list
				// is rebuilt and every item placed again; an item the pool fails to load stays as
				// a null slot that setItemPlace skips.
				List<GameObject> _lst=new List<GameObject>();
				int i=0; 
				int oldCount=m_lstItems.Count;
				for(i=0;i<count;i++)
				{
					_lst.Add(getGameObject(i) );
				}
				for(i=0;i<oldCount;i++)
				{
					_lst.Add(m_lstItems[i]);
				}
				m_lstItems=_lst;
				oldCount=m_lstItems.Count;
				for(i=0;i<oldCount;i++)
				{
					setItemPlace (m_lstItems[i],i); 
				}
			}
		}
	}

	public void delItemIndex( int index)
	{
		if(index < m_lstItems.Count)
		{
			GameObject _target = m_lstItems[index];
			if ( _target!=null )
			{
				// Renamed back to the pool key, "ui_" plus the prefab name, the same name
				// getGameObject loads, before it is handed back; a null slot is left in the list
				// untouched.
				_target.name="ui_"+itemFileName;
				CResourcePool.getInstance().recoverObject(_target,false,CRecyleType.Original);
				lstItems.RemoveAt(index);
				// Later items are placed again one cell back, which also gives their buttons their new pos.
				for(int i = index; i < m_lstItems.Count; ++i)
				{
					setItemPlace(m_lstItems[i],i);
				}
			}
		}
	}

	/// <summary>
	/// Returns null for an index at or past the end.
	/// </summary>
	public GameObject getItemByIndex(int index)
	{
		if(index < m_lstItems.Count)
		{
			return m_lstItems[index];
		}
		return null;
	}

	//根据索引添加物体
	public void addItemIndex( int index)
	{
		// If no copy can be loaded the list is left unchanged. After placing, visibility is set
		// from the panel bounds cached by the last updateShowList.
		GameObject _target=getGameObject(index);
		if(_target!=null)
		{

			int oldCount=m_lstItems.Count;
			
			m_lstItems.Add(null);


			// Shifts items at index and after up one cell, from the last down so each item moves
			// before its predecessor overwrites its slot; the loop starts below oldCount, so the new slot
			// is only filled by these moves or by the target.
			for(int i = oldCount - 1; i >= index ; --i)
			{
				if (m_lstItems[i]!=null)
				{
					setItemPlace(m_lstItems[i],i+1);
				}			
			}
			
			// Placing the target writes it into the list slot as well; an index past the old
			// count is out of the list's range and throws.
			setItemPlace(_target,index);
			//显示的话进行遍历

			updateItemActive(index);
		}
	}

	/// <summary>
	/// 获取物体
	/// </summary>
	private GameObject getGameObject( int index)
	{
		GameObject _target=null;
		// Copies come from the resource manager under the same key delItemIndex restores when
		// recycling.
		_target=(GameObject)CResourceManager.getInstance().load("ui_"+itemFileName,true);
		if(_target==null)
			return null;
		// Names use the 0-based creation index; later shifts through setItemPlace do not rename
		// them.
		_target.name=(gameObject.name+"_"+index);
		_target.transform.parent=gameObject.transform;
		// Switching off and on makes Unity run the item's OnDisable and OnEnable again even when
		// the pooled copy was already active.
		_target.SetActive(false);
		_target.SetActive(true);
        UIWidget _uiwidget = _target.GetComponent<UIWidget>();
        if (_uiwidget != null)
        {
            _uiwidget.width = m_nItemWidth;
            _uiwidget.height = m_nItemHeight;
        }
		UIButton[] _arrUIButtons = _target.GetComponentsInChildren<UIButton>(true);
		for(int i = 0; i < _arrUIButtons.Length; ++i)
		{
			_arrUIButtons[i].setViewName(m_strViewName);
			// Button pos is 1-based: index 0 gives pos 1, matching the positions refreshView and
			// onCenter use.
			_arrUIButtons[i].pos = index + 1;
		}
		CMonGrid[] _arrMonGrid = _target.GetComponentsInChildren<CMonGrid>(true);
		for(int i = 0; i < _arrMonGrid.Length; ++i)
		{
			_arrMonGrid[i].setViewName(m_strViewName);
		}

		// The search starts at this grid's parent, so the grid needs a parent transform. Nested
		// panels below the ancestor panel's depth are raised by that depth; e.g. with ancestor
		// depth 5, a child at 2 becomes 7 while a child at 6 stays.
		UIPanel panel=NGUITools.FindInParents<UIPanel>(transform.parent.gameObject);
		if (panel!=null) 
		{
			UIPanel[] panels=_target.GetComponentsInChildren<UIPanel>(true);
			for(int i=0;i<panels.Length;++i)
			{
				if(panels[i].depth<panel.depth)
				{
					panels[i].depth+=panel.depth;
				}
			}
		}
		return _target;
	}
	private void setItemPlace ( GameObject goItem,int index)
	{
		if (goItem != null)
		{
			// Writes the slot as well as placing it, which is how addItemIndex fills its shifted
			// slots; index must already be within the list.
			m_lstItems[index]=goItem;
				
			int row;
			int column;
			if(m_eExtendType==EExtendType.ExtendType_Row)
			{
				// Integer division truncates, so with m_nSizeColumn 5, index 7 gives row 1 and
				// column 2; in column mode the same numbers swap, giving column 1 and row 2.
				row=Mathf.CeilToInt(index/m_nSizeColumn);
				column=index%m_nSizeColumn;
			}
			else
			{
				column=Mathf.CeilToInt(index/m_nSizeColumn);
				row=index%m_nSizeColumn;
			}
			Vector3 vec3Pos = new Vector3();
			if(yExtendAdd==false)
			{
				// Rows step by scaled height plus m_nSpaceColumn and columns by scaled width plus
				// m_nSpaceRow; with defaults and index 7 as above, y is baseY - 110 and x is baseX
				// + 220.
				vec3Pos.y = m_nBaseY - (row * (m_nItemHeight*m_nScale + m_nSpaceColumn));
			}
			else
			{
				vec3Pos.y = m_nBaseY + (row * (m_nItemHeight*m_nScale + m_nSpaceColumn));
			}
			
			if(xExtendAdd)
			{
				vec3Pos.x = m_nBaseX + (column * (m_nItemWidth*m_nScale + m_nSpaceRow));
			}
			else
			{
				vec3Pos.x = m_nBaseX - (column * (m_nItemWidth*m_nScale + m_nSpaceRow));
			}
			goItem.transform.localPosition = vec3Pos;
			// z scale stays 1 whatever m_nScale is.
			goItem.transform.localScale = new Vector3(m_nScale,m_nScale,1.0f);
			UIButton[] _arrUIButtons = goItem.GetComponentsInChildren<UIButton>(true);
			for(int i = 0; i < _arrUIButtons.Length; ++i)
			{
				_arrUIButtons[i].setViewName(m_strViewName);
				// Buttons get their new 1-based pos here, so any move through setItemPlace keeps
				// them in step with the slot.
				_arrUIButtons[i].pos = index + 1;
			}
			CMonGrid[] _arrMonGrid = goItem.GetComponentsInChildren<CMonGrid>(true);
			for(int i=0;i<_arrMonGrid.Length;++i)
			{
				_arrMonGrid[i].setViewName(m_strViewName);
			}
		}
	}
	//根据设置的pagesize 改变gameobject 大小 以及位置
	public void updateAllItemPlace()
	{
			lock (m_lstItems) {
				// resetSize comes first so placement uses the current lineCount; m_bUpdateAll is
				// cleared only after a full pass.
				resetSize ();
				int nCount = m_lstItems.Count;
				for (int i=0; i< nCount; i++) {
					setItemPlace (m_lstItems [i], i);
				}
				m_bUpdateAll = false;
				updateView ();
			}
	}

		#endregion 更新m物体

		#region 属性
	
	public int size
	{
		get
		{
			return m_nSize;
		}
		set
		{
			m_nSize = value;
		}
	}
	//列表单行个数
	public int lineCount
	{
		get
		{
			return m_nLineCount;
		}
		set {
			m_nLineCount = value;
		}
	}
	//格子宽度
	public int itemWidth
	{
		get
		{
			return m_nItemWidth;
		}
		set
		{
			m_nItemWidth = value;
		}
	}
	//格子高度
	public int itemHeight
	{
		get
		{
			return m_nItemHeight;
		}
		set
		{
			m_nItemHeight = value;
		}
	}
    //设置格子之间的水平距离
    public int spaceRow
    {
        get
        {
            return m_nSpaceRow;
        }
        set
        {
            m_nSpaceRow = value;
        }
    }
    //设置格子之间的垂直距离
    public int spaceColumn
    {
        get
        {
            return m_nSpaceColumn;
        }
        set
        {
            m_nSpaceColumn = value;
        }
    }
	//加载文件名
	public string itemFileName
	{
		get
		{
			return m_sItemFileName;
		}
		set
		{
			m_sItemFileName = value;
		}
	}
	//列表基准坐标
	public int baseX
	{
		get
		{
			return m_nBaseX;
		}
		set
		{
			m_nBaseX = value;
		}
	}

	public int baseY
	{
		get
		{
			return m_nBaseY;
		}
		set
		{
			m_nBaseY = value;
		}
	}


	public float scale
	{
		get
		{
			return m_nScale;
		}
		set
		{
			m_nScale = value;
		}
	}

	//每页的个数
	public int onePage
	{
		get{
			return m_nOnePage;
		}
		set
		{
			m_nOnePage=value;
		}
	}

	#endregion

	#region 初始化
	//检测添加删除
	private void checkItem()
	{
		// Positive means more items than size asks for, so the extra ones are deleted from the
		// end; e.g. 3 items and size 5 adds 2 at the end.
		int dataNum = m_lstItems.Count - m_nSize;
		if ( dataNum > 0)
		{
			delItemCountEnd(dataNum);
		}
		else if (dataNum < 0)
		{
			addItemCountEnd(Mathf.Abs(dataNum));
		}
	}

	//数据初始化
	public void initData()
	{
		// Rebuilds from scratch: old items go back to the pool, then m_nSize new ones are created
		// through checkItem and laid out.
		clearItems();
		resetSize ();
		m_lstItems = new List<GameObject>();
		size = m_nSize;
		checkItem();
		updateAllItemPlace();
	}
	//重新设置格子个数
	public void resetSize()
	{
		if(m_eExtendType==EExtendType.ExtendType_Row)
		{
			m_nSizeColumn=m_nLineCount;
			// Integer division again: onePage 28 and lineCount 5 give 5 rows. Both extend types
			// set the same values.
			m_nSizeRow=Mathf.CeilToInt(m_nOnePage/m_nSizeColumn);
		}
		else 
		{
			m_nSizeColumn=m_nLineCount;
			m_nSizeRow=Mathf.CeilToInt(m_nOnePage/m_nSizeColumn);
		}
	}

	//物体ob集合
	public List<GameObject> lstItems 
	{
		get{ return m_lstItems;}
	}

	//重新初始化数据
	[ContextMenu("ResetAll")]
	public void	resetAll()
	{
		initData();
	}

	//排布位置
	[ContextMenu("ResetPlace")]
	public void resetPlace()
	{
		updateAllItemPlace();
	}

	//刷新物体函数
	public void refreshView( object[] arrData)
	{
		// Expects event, 1-based position and two payload values; any other length is ignored.
		// Position 1 addresses m_lstItems[0], and only the two payload values reach the item's
		// CRefreshView.
		if(arrData.Length != 4)
		{
			return;
		}
		string sUpdateEvent = System.Convert.ToString(arrData[0]);
		int nPos = System.Convert.ToInt32(arrData[1]);
		object[] arrRefreshData = new object[2];
		arrRefreshData[0] = arrData[2];
		arrRefreshData[1] = arrData[3];
		
		if(nPos <= 0 || m_lstItems.Count < nPos)
		{
			DebugConsole.Log("格子位置不正确pos：" + nPos, (int)LogLevel.LOG_LEVEL_ERROR);
			return;
		}
		
		GameObject _target = m_lstItems[nPos-1];
		CRefreshView _refreshView = null;
		if(_target != null)
		{
			_refreshView = _target.GetComponent<CRefreshView>();
			if(_refreshView != null)
			{
				_refreshView.refresh(sUpdateEvent,arrRefreshData);
			}
		}
	}


	public string refreshEvent
	{
		get{ return m_strRefreshEvent;}
		set{ m_strRefreshEvent = value;}
	}

	//改变模版
	public void changeLoadFile(string strFile)
	{
		// Items are cleared under the old name so they return to the pool under their own key; new
		// items are not created here.
		clearItems();
		itemFileName= strFile;
	}


	//增减数量
	public void addToCount(int count)
	{
		// count is an absolute target: 5 items and count 3 delete 2 from the end, and an equal
		// count changes nothing.
		int _offset=count- m_lstItems.Count;
		if(_offset>0)
		{
			addItemCountEnd (_offset);
		}
		else
		{
			delItemCountEnd(-_offset);
		}
	}

	#endregion

	#region 脚本销毁
	//脚本销毁
	void OnDisable()
	{
		// Notifies the main side through CMessageTranslator, with this grid as payload, each time
		// the component is disabled.
		CMessageTranslator.getInstance().passToMain("C_GRID_DISABLE",this);
	}
	#endregion		//内部响应消息
	
	#region 居中
	private Vector2 getNowRowAndColumn()
	{
		// Returns (columns, rows) in use: x is lineCount capped by the item count and y rounds up
		// with float division; e.g. 12 items and lineCount 5 give (5, 3).
		Vector2 rowAndColumn=new Vector2(1,1);
		if (m_eExtendType==EExtendType.ExtendType_Row)
		{
			rowAndColumn.x=Mathf.Min(m_nLineCount, lstItems.Count);
			rowAndColumn.y=Mathf.CeilToInt((float)lstItems.Count/m_nSizeColumn);
		}
		else 
		{
			rowAndColumn.x=Mathf.Min(m_nLineCount, lstItems.Count);
			rowAndColumn.y=Mathf.CeilToInt((float)lstItems.Count/m_nSizeColumn);
		}
		return rowAndColumn;
	}

	public void center()
	{
		if(isCenter&&gameObject!=null)
		{
			// e.g. 5 columns of width 100 with spaceRow 10 put the grid at centerPlace.x - 275;
			// m_nScale is not applied here.
			Vector2 rowAndColumn=getNowRowAndColumn();
			// Offsets the grid left and down by half its span, with the gaps setItemPlace uses.
			float xpos=(float)(centerPlace.x-0.5*(rowAndColumn.x)*(spaceRow+m_nItemWidth));
			float ypos=(float)(centerPlace.y-0.5*(rowAndColumn.y)*(spaceColumn+m_nItemHeight));
			gameObject.transform.localPosition=new Vector3(xpos,ypos,gameObject.transform.localPosition.z);
		}
	}
	#region 尺寸

	public void updateBackSize()
	{
		if(widgetBack!=null&&widgetBack.gameObject!=null&&gameObject!=null)
		{

			Vector2 rowAndColumn=getNowRowAndColumn();
			// Spans all cells less one trailing gap, plus backDistance on both sides; 5 columns of
			// 100 with gap 10 give 540 + 2 * backDistance.x.
			int width=(int)(rowAndColumn.x*(spaceRow+m_nItemWidth)-spaceRow+(2*backDistance.x));
			int height=(int)(rowAndColumn.y*(spaceColumn+m_nItemHeight)-spaceColumn+(2*backDistance.y));
			widgetBack.width=width;
			widgetBack.height=height;
			// Puts the back at the outer top-left of the first cell, backDistance beyond it,
			// taking the grid position as that cell's centre, which holds when baseX and baseY are
			// zero.
			float xpos=(float)(gameObject.transform.localPosition.x-backDistance.x-0.5*m_nItemWidth);
			float ypos=(float)(gameObject.transform.localPosition.y+backDistance.y+0.5*m_nItemHeight);
			widgetBack.gameObject.transform.localPosition=new Vector3(xpos,ypos,widgetBack.gameObject.transform.localPosition.z);
		}
	}
	#endregion

	#endregion

	#region 

	public void initWrapContent()
	{
		// Lets an attached UIWrapContent re-sort its children after items have moved.
		UIWrapContent wc=GetComponent<UIWrapContent>();
		if(wc!=null)
		{
			wc.SortBasedOnScrollMovement();
		}
	}

	public void updateView() {
		updateBackSize ();
		center ();
		initWrapContent ();
	}
	#endregion

	#region IRefreshInfo

	//获取类名
	public string className
	{
		get{ return m_className;}
		set{m_className = value;}
	}


	#endregion
	public void onCenter(GameObject centeredObject)
	{
	
		// Fires only when an event name is set; the event carries the 1-based slot of the centred
		// item.
		if(m_strCenterEvent!=string.Empty)
		{

			for(int i=0;i<m_lstItems.Count;i++)
			{
				if(m_lstItems[i]==centeredObject)
				{
					CMessageTranslator.getInstance().sendUIEvent(m_strViewName,m_strCenterEvent,gameObject.transform,(i+1),0,sendType.ToString());
					break;
				}
			}
		}
	}

	public void centerIndex(int index)
	{
	    // Does nothing when index is at or past the end or when no UICenterOnChild is attached.
	    if(m_lstItems.Count>index)
	    {
            UICenterOnChild centerOnChild = GetComponent<UICenterOnChild>();
            if (centerOnChild != null)
            {
                centerOnChild.CenterOn(m_lstItems[index].transform,true);
            }
	    }
	}

	#region 格子列表显示与不显示
	private List<GameObject> showingList=new List<GameObject>();
	/// <summary>
	/// Margin in grid-local units added on every side of the panel view before items count as
	/// visible.
	/// </summary>
	public int offsetSize=100;		//偏移尺寸
	public void initShowList(UIScrollView scrollView,UIPanel panel)
	{
	}

	private bool getItemShowState(UIPanel panel,GameObject item)
	{
		return false;
	}
	private Vector2 parentPosChange=Vector2.zero;
	private Vector4 m_vec4PanelShowSize=Vector4.zero;
    private Vector4 getPanelShowSize()
    {
        // Panel corners are brought into this grid's local space so they compare directly with
        // item localPositions; the result packs (minX, maxX, minY, maxY) into x, y, z, w.
        Vector3[] corners = parentPanel.worldCorners;

        for (int i = 0; i < 4; ++i)
        {
            Vector3 v = corners[i];
            v = base.transform.InverseTransformPoint(v);
            corners[i] = v;
        }

        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        float maxy= center.y + (parentPanel.GetViewSize().y * 0.5f) + offsetSize;
        float miny = center.y - (parentPanel.GetViewSize().y * 0.5f) - offsetSize;
        float maxx = center.x + (parentPanel.GetViewSize().x * 0.5f) + offsetSize;
        float minx = center.x - (parentPanel.GetViewSize().x * 0.5f) - offsetSize;
        return new Vector4(minx, maxx, miny, maxy);
    }
	private void updateItemActive(int index)
	{
		if(parentPanel==null)
		{
			return;
		}
		if(parentScrollView==null)
		{
			parentScrollView=parentPanel.GetComponent<UIScrollView>();
		}
		
		// Only the scroll axis is tested: vertical compares y with z to w, horizontal compares x
		// with x to y, and other movement types leave the item as it is. Visible items join
		// showingList and may lower m_showStartIndex.
		if(parentScrollView.movement==UIScrollView.Movement.Vertical)
		{

			if(m_vec4PanelShowSize.w<m_lstItems[index].transform.localPosition.y||m_vec4PanelShowSize.z>m_lstItems[index].transform.localPosition.y)
			{
				m_lstItems[index].SetActive(false);	
			}
			else
			{
				showingList.Add(m_lstItems[index]);
				m_lstItems[index].SetActive(true);
				if(m_showStartIndex>index)
				{
					m_showStartIndex=index;
				}
			}
		}
		else if(parentScrollView.movement==UIScrollView.Movement.Horizontal)
		{
			if(m_vec4PanelShowSize.y<m_lstItems[index].transform.localPosition.x||m_vec4PanelShowSize.x>m_lstItems[index].transform.localPosition.x)
			{
				m_lstItems[index].SetActive(false);	
			}
			else
			{
				m_lstItems[index].SetActive(true);
				showingList.Add(m_lstItems[index]);
				if(m_showStartIndex>index)
				{
					m_showStartIndex=index;
				}
			}
		}
	}

	public void showCountSizeList()
	{
		if(m_lstItems!=null&&m_lstItems.Count>0.0f)
		{
			if(parentPanel==null)
			{
				return;
			}
			if(parentScrollView==null)
			{
				parentScrollView=parentPanel.GetComponent<UIScrollView>();
			}
			// Hides whatever the last scan showed, then shows the first onePage + 1 items and
			// hides the rest; e.g. 40 items and onePage 28 leave 29 active. showingList stays
			// empty and the window is reset to 0 to onePage for updateShowList.
			if(showingList!=null)
			{
	            for (int i = 0; i < showingList.Count; ++i)
	            {
	                showingList[i].SetActive(false);
	            }
	        }
	        showingList.Clear();
			int showSize=Mathf.Min(m_lstItems.Count,onePage+1); 
	        for (int i = 0; i < showSize; ++i)
	        {
	            m_lstItems[i].SetActive(true);
	        }
	        for(int i=showSize;i < m_lstItems.Count;++i)
	        {
	            m_lstItems[i].SetActive(false);
	        }
	        m_showStartIndex = 0;
			m_showEndIndex =onePage;
			
		}
	}

	public void updateShowList()
	{
		if(parentPanel==null)
		{
			return;
		}
		if(parentScrollView==null)
		{
			parentScrollView=parentPanel.GetComponent<UIScrollView>();
		}
		// Scans three lines beyond the last visible window on each side, but at least up to
		// onePage; e.g. start 10, end 38 and lineCount 5 give 0 to 53, clamped to the item count.
		// Items outside the scan keep their current state.
		int startIndex=Mathf.Max(m_showStartIndex-3*m_nLineCount,0);
		int endIndex=Mathf.Max(m_showEndIndex+3*m_nLineCount,onePage);
		endIndex=Mathf.Min(m_lstItems.Count,endIndex);
		if(startIndex>=endIndex)
		{
			startIndex=0;
		}
		showingList.Clear();
		m_vec4PanelShowSize=getPanelShowSize();
		// Reset to the sentinel so the scan records the first visible index. If nothing is visible
		// both ends stay 10000, and on the next call the start passes the clamped end and falls
		// back to 0.
		m_showStartIndex=10000;
		for(int i=startIndex;i<endIndex;++i)
		{
            updateItemActive(i);
        }
		m_showEndIndex = m_showStartIndex + showingList.Count;
    }
	#endregion


}
