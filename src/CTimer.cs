using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton of repeating timers ticked by CMainwork.Update. Each timer calls back every interval
/// seconds, count times (-1 without end), on unscaled time when ignoreTimeScale is set.
/// </summary>
public class CTimer
{
    class TimerNode
    {
        public float interval;
        public float elapsed;
        public EVENT_ELEMENT callback;
        public bool ignoreTimeScale;
        public int count;
    }

    private static CTimer g_instance;
    private Dictionary<int, TimerNode> m_dicTimer = new Dictionary<int, TimerNode>();
    private static int m_nextID = 1;

    public static CTimer getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CTimer();
        }
        return g_instance;
    }

    /// <summary>
    /// Returns the timer's id, never 0 and never reused, so callers can keep 0 for "no timer".
    /// </summary>
    public int addTimer(float seconds, EVENT_ELEMENT callback, bool ignoreTimeScale, int count)
    {
        TimerNode node = new TimerNode();
        node.interval = seconds;
        node.callback = callback;
        node.ignoreTimeScale = ignoreTimeScale;
        node.count = count;
        m_dicTimer.Add(m_nextID, node);
        return m_nextID++;
    }

    public void removeTimer(int id)
    {
        m_dicTimer.Remove(id);
    }

    /// <summary>
    /// Runs over a copy of the ids, so callbacks may add or remove timers; each timer fires at most
    /// once a frame.
    /// </summary>
    public void onUpdate()
    {
        foreach (int id in new List<int>(m_dicTimer.Keys))
        {
            TimerNode node;
            if (!m_dicTimer.TryGetValue(id, out node))
            {
                continue;
            }
            node.elapsed += node.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (node.elapsed < node.interval)
            {
                continue;
            }
            node.elapsed -= node.interval;
            if (node.count > 0 && --node.count == 0)
            {
                m_dicTimer.Remove(id);
            }
            node.callback(null);
        }
    }

    public void release()
    {
        m_dicTimer.Clear();
        g_instance = null;
    }
}
