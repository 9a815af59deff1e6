/*
 * Adds serialized refresh event, item type and class name strings, with accessors, to
 * CBaseRefresh.
 */
using UnityEngine;

public class CRefreshItem : CBaseRefresh,IUpdateControl
{
	#region 属性
	//刷新
	[SerializeField]
	protected string m_strRefreshEvent=string.Empty;

	[SerializeField]
	protected string m_strItemType=string.Empty;

	//IRefreshInfo 中的类名
	[SerializeField]
	[HideInInspector]
	protected string m_className=string.Empty;

	#endregion

	#region 属性控制
	public string refreshEvent
	{
		get{ return m_strRefreshEvent;}
		set{m_strRefreshEvent = value;}
	}

	public string itemType {
		get { return m_strItemType;}
		set { m_strItemType = value;}
	}

	public string className
	{
		get{ return m_className;}
		set{m_className = value;}
	}

	#endregion
}
