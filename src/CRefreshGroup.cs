/*
 * Holds a serialized list of CRefreshItem entries together with refresh event and class name
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;


public class CRefreshGroup : MonoBehaviour,IUpdateControl
{
	[SerializeField]
	private List<CRefreshItem> m_lstItem=new List<CRefreshItem>();
	[SerializeField]
	private string m_strRefreshEvent=string.Empty;

	[SerializeField]
	[HideInInspector]
	protected string m_className = string.Empty;

	public string refreshEvent
	{
		get{ return m_strRefreshEvent;}
		set{m_strRefreshEvent = value;}
	}

	public CRefreshItem getItemByIndex(int index)
	{
		// 0-based, unlike the grids' 1-based positions; out-of-range indexes give null.
		if(m_lstItem.Count > index && index >= 0)
		{
			return m_lstItem[index];
		}
		return null;
	}
	//IRefreshInfo 中的类名
	public string className
	{
		get{return m_className;}
		set{m_className = value;}
	}
}
