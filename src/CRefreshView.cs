/*
 * Sends refresh data to the components CBaseRefresh registers under an event name, and removes
 * those registrations by event or component. addUpdateInfo keeps a separate table holding the
 * latest value per event and property.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CRefreshView : CBaseRefresh
{
	public Dictionary<string, Dictionary<string, object>> dicUpdateInfo = new Dictionary<string, Dictionary<string, object>>();//外部跟新几次  现在没什么用处

	public void addUpdateInfo (string strEvent, string strPro, object data)
	{
		lock(dicUpdateInfo)
		{
			// A later call with the same event and property overwrites the stored value.
			Dictionary <string, object> dicTmpUpdate = null;
			if (dicUpdateInfo.ContainsKey (strEvent) == true) {
				dicTmpUpdate = dicUpdateInfo [strEvent];
				if (dicTmpUpdate.ContainsKey (strPro) == true) {
					dicTmpUpdate [strPro] = data;
				} else {
					dicTmpUpdate.Add (strPro, data);		//k-v
				}
			} else {
				dicTmpUpdate = new Dictionary<string, object> ();
				dicTmpUpdate.Add (strPro, data);
				dicUpdateInfo.Add (strEvent, dicTmpUpdate);
			}

		}
	}

	public void removeEvent( string strUpdateEvent,Component comTarget)
	{
		List<Component> comList = null;
		// m_dicUpdate comes from CBaseRefresh; a missing event or component is logged as an error
		// instead of throwing, though the log line reads comTarget's name.
		if (m_dicUpdate.ContainsKey (strUpdateEvent) == true)
		{
			comList = m_dicUpdate[strUpdateEvent];
			if(comList.Contains(comTarget) == true)
			{
				comList.Remove(comTarget);
				return;
			}
		}
		DebugConsole.Log( "没有找到存在此事件的组件   事件Event:" +strUpdateEvent+ "    Component:" + comTarget.name, (int)LogLevel.LOG_LEVEL_ERROR);
	}

	public void removeEventList( string strUpdateEvent)
	{
		
		if (m_dicUpdate.ContainsKey (strUpdateEvent) == true)
		{
			m_dicUpdate.Remove(strUpdateEvent);
			return;
		}
		DebugConsole.Log( "没有找到存在此事件的列表   事件Event:" +strUpdateEvent, (int)LogLevel.LOG_LEVEL_ERROR);
	}

	#region update
	public void refresh( string strUpdateEvent,object[] arrData)
	{
		// initEvent is called before the lookup on every refresh; an unknown event returns with
		// nothing done.
		initEvent();
		List<Component> comList = getComponentList(strUpdateEvent);
		if(comList == null)
		{
			return;
		}
		int nCount = comList.Count;
		int nIndex = 0;
		Component comTmp = null;
		for(nIndex = 0; nIndex < nCount; ++nIndex)
		{
			comTmp = comList[nIndex];
			if(comTmp != null)
			{
				refreshOneComponent(comTmp,arrData);
			}
		}
    }

	#endregion

	private void refreshOneComponent(Component comTarget,object[] arrData)
	{
		if(comTarget == null)
		{
			return;
		}
		string sType = comTarget.GetType().Name;

		// IRefresh components get the whole array; others go to SetUIInfo with their type name,
		// arrData[0] as the property name and arrData[1] as the value, the two payload entries the
		// grids' refreshView pass on.
		if(comTarget is IRefresh)
		{
			((IRefresh)comTarget).refreshView(arrData);
			return;
		}

        SetUIInfo.setValue(comTarget, sType, Convert.ToString(arrData[0]), arrData[1]);
	}
}
