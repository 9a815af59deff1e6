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
		internal bool m_done;
		internal int m_doneFrame = int.MaxValue;
		public bool isDone { get { return m_done || Time.frameCount >= m_doneFrame; } }
		public float progress { get { return isDone ? 1 : 0; } }
		public int priority { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;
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
					PlayerLoop.invoke(this, "Awake", null, false);
					if (!m_gameObject.activeInHierarchy) return;
				}
				if (enabled) PlayerLoop.invoke(this, "OnEnable", null, false);
			}
			else
			{
				if (enabled) PlayerLoop.invoke(this, "OnDisable", null, false);
				StopAllCoroutines();
			}
		}
		internal override void enabledChanged(bool value) { PlayerLoop.invoke(this, value ? "OnEnable" : "OnDisable", null, false); }
		internal override void destroyMessage()
		{
			if (m_awoken) PlayerLoop.invoke(this, "OnDestroy", null, false);
			StopAllCoroutines();
			CancelInvoke();
			PlayerLoop.s_behaviours.Remove(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { m_owner = this, m_routine = routine };
			c.m_stack.Push(routine);
			if (c.advance()) PlayerLoop.s_coroutines.Add(c);
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var e = (IEnumerator)PlayerLoop.call(this, methodName, value);
			var c = new Coroutine { m_owner = this, m_routine = e, m_method = methodName };
			c.m_stack.Push(e);
			if (c.advance()) PlayerLoop.s_coroutines.Add(c);
			return c;
		}
		public void StopCoroutine(string methodName) { stop(c => c.m_method == methodName); }
		public void StopCoroutine(IEnumerator routine) { stop(c => c.m_routine == routine); }
		public void StopCoroutine(Coroutine routine) { stop(c => c == routine); }
		public void StopAllCoroutines() { stop(c => true); }
		void stop(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in PlayerLoop.s_coroutines)
				if (c.m_owner == (object)this && match(c)) c.m_done = true;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.s_invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke() { PlayerLoop.s_invokes.RemoveAll(i => i.owner == (object)this); }
		public void CancelInvoke(string methodName) { PlayerLoop.s_invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }

	}
}
