/*
 * Routes grid refresh data to one entry of a serialized list of CRefreshView items, chosen by
 * 1-based position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CRefreshGrid : MonoBehaviour,IRefresh,IUpdateControl
{
	[SerializeField]
	private List<CRefreshView> m_lstObject=new List<CRefreshView>();
	[SerializeField]
	private string m_strRefreshEvent = string.Empty;
	[HideInInspector]
	[SerializeField]
	protected string m_className = string.Empty;

	public void refreshView( object[] arrData)
	{
		// Same four-entry form as CMonGrid.refreshView: event, 1-based position, then two values
		// passed on. Position 1 selects the first list entry, and out-of-range positions are
		// logged and dropped.
		if(arrData.Length != 4)
		{
			return;
		}
		string sUpdateEvent = System.Convert.ToString(arrData[0]);
		int nPos = System.Convert.ToInt32(arrData[1]);
		object[] arrRefreshData = new object[2];
		arrRefreshData[0] = arrData[2];
		arrRefreshData[1] = arrData[3];

		if(nPos <= 0 || m_lstObject.Count < nPos)
		{
			DebugConsole.Log("格子位置不正确pos：" + nPos, (int)LogLevel.LOG_LEVEL_ERROR);
			return;
		}

		CRefreshView _refreshView=m_lstObject[nPos-1];
		if(_refreshView!=null)
		{
			_refreshView.refresh(sUpdateEvent,arrRefreshData);
		}
	}
	public string refreshEvent
	{
		get{ return m_strRefreshEvent;}
		set{m_strRefreshEvent = value;}
	}
	public string className
	{
		get{ return m_className;}
		set{m_className = value;}
	}
}
