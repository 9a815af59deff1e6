/*
 * Indexes components by the name of their refresh event, so callers can fetch every component
 * under a name or only the first. Components in the serialized m_lstHasEvent that implement
 * IUpdateControl are registered lazily on the first lookup. The list is then set to null, so later
 * lookups skip that step. addEvent can also register components directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBaseRefresh : MonoBehaviour {

    /// <summary>
    /// Event name to components; each list holds a component at most once.
    /// </summary>
    protected Dictionary<string, List<Component>> m_dicUpdate = new Dictionary<string, List<Component>>();

    [SerializeField]
    protected List<Component> m_lstHasEvent = new List<Component>();

    public List<Component> lstHasEvent
    {
        get { return m_lstHasEvent; }
        set { m_lstHasEvent = value; }
    }

    protected void initEvent()
    {
        if (m_lstHasEvent == null)
        {
            return;
        }

        int nLength = m_lstHasEvent.Count;
        for (int i = 0; i < nLength; i++)
        {
            if (m_lstHasEvent[i] is IUpdateControl)
            {
                addEvent((m_lstHasEvent[i] as IUpdateControl).refreshEvent, m_lstHasEvent[i]);
            }
        }

        // Nulling the list makes initEvent a one-time step; after clear, the new empty list is
        // scanned once and nulled again.
        m_lstHasEvent = null;
    }

    public void addEvent(string strUpdateEvent, Component comTarget)
    {
        List<Component> lstEvent = null;
        if (m_dicUpdate.ContainsKey(strUpdateEvent))
        {
            lstEvent = m_dicUpdate[strUpdateEvent];
            // A duplicate registration under the same name is ignored, but one component may
            // appear under several names.
            if (!lstEvent.Contains(comTarget))
            {
                lstEvent.Add(comTarget);
            }
        }
        else
        {
            lstEvent = new List<Component>();
            m_dicUpdate.Add(strUpdateEvent, lstEvent);
            lstEvent.Add(comTarget);
        }
    }

    public List<Component> getComponentList(string strUpdateEvent)
    {
        initEvent();

        if (m_dicUpdate.ContainsKey(strUpdateEvent))
        {
            return m_dicUpdate[strUpdateEvent];
        }
        // Callers get null, not an empty list, for an unknown name.
        return null;
    }

    public Component getComponent(string strUpdateEvent)
    {
        initEvent();

        if (m_dicUpdate.ContainsKey(strUpdateEvent) && m_dicUpdate[strUpdateEvent].Count > 0)
        {
            return m_dicUpdate[strUpdateEvent][0];
        }
        return null;
    }

    public void clear()
    {
        // Drops every registration, including those added through addEvent.
        m_dicUpdate = new Dictionary<string, List<Component>>();
        m_lstHasEvent = new List<Component>();
    }

}
