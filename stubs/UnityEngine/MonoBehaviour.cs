// Stand-in for the Unity engine's MonoBehaviour and coroutines (no engine here): messages called by name, run by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		internal int m_doneFrame = int.MaxValue;
		public bool isDone { get { return Time.frameCount >= m_doneFrame; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal object m_wait;
		internal int m_resumeFrame;
		internal float m_resumeTime;
		internal bool m_done;

		/// <summary>Runs the routine until its next yield; false once it has ended.</summary>
		internal bool advance()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); m_done = true; break; }
				if (!moved)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) m_done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
				m_wait = y;
				m_resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds) m_resumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
				return true;
			}
			return false;
		}
		internal bool ready(bool endOfFrame)
		{
			if (m_wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (m_wait is WaitForSeconds) return Time.time >= m_resumeTime;
			if (m_wait is WWW) return ((WWW)m_wait).isDone;
			if (m_wait is AsyncOperation) return ((AsyncOperation)m_wait).isDone;
			if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
			return Time.frameCount >= m_resumeFrame;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		internal override void resetClone() { m_awoken = m_started = false; }
		internal override void activeChanged(bool active)
		{
			if (active)
			{
				if (!m_awoken)
				{
					m_awoken = true;
					PlayerLoop.s_behaviours.Add(this);
					PlayerLoop.invoke(this, "Awake");
					if (!m_gameObject.activeInHierarchy) return;
				}
				if (enabled) PlayerLoop.invoke(this, "OnEnable");
			}
			else
			{
				if (enabled) PlayerLoop.invoke(this, "OnDisable");
				StopAllCoroutines();
			}
		}
		internal override void enabledChanged(bool value) { PlayerLoop.invoke(this, value ? "OnEnable" : "OnDisable"); }
		internal override void destroyMessage()
		{
			if (m_awoken) PlayerLoop.invoke(this, "OnDestroy");
			StopAllCoroutines();
			PlayerLoop.s_behaviours.Remove(this);
		}

		/// <summary>
		/// This stub does not check whether the object is active. Unity logs an error and starts
		/// nothing on an inactive GameObject, while this runs the routine to its first yield.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { m_owner = this };
			c.m_stack.Push(routine);
			if (c.advance()) PlayerLoop.s_coroutines.Add(c);
			return c;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.s_coroutines)
				if (c.m_owner == (object)this) c.m_done = true;
		}
	}
}
