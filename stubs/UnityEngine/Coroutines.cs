// Stand-in for Unity's coroutine types (the Unity engine is not available here): Coroutine, YieldInstruction,
// WaitForSeconds and WaitForEndOfFrame, stepped by the frame loop in EngineHost.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Something a coroutine can wait on until it no longer keeps it waiting (WWW does this).</summary>
	internal interface IYieldWait
	{
		bool keepWaiting { get; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_Name;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		float m_WaitUntil;
		internal bool m_Done;
		internal int m_LastFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			m_Owner = owner;
			m_Name = name ?? NameOf(routine);
			m_Stack.Push(routine);
		}

		static string NameOf(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			int a = n.IndexOf('<'), b = n.IndexOf('>');
			return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		/// <summary>True when whatever the coroutine last yielded no longer holds it.</summary>
		internal bool Ready(bool endOfFrame)
		{
			if (m_Done) return false;
			if (m_Wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (m_Wait is WaitForSeconds) return Time.time >= m_WaitUntil;
			if (m_Wait is Coroutine c) return c.m_Done;
			if (m_Wait is IYieldWait w) return !w.keepWaiting;
			return true;
		}

		/// <summary>Runs the coroutine to its next yield.</summary>
		internal void Step()
		{
			m_LastFrame = Time.frameCount;
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Stop(); return; }
					m_Wait = null;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is Coroutine)) { m_Stack.Push(nested); continue; }
				m_Wait = y;
				if (y is WaitForSeconds ws) m_WaitUntil = Time.time + ws.m_Seconds;
				if (y is Coroutine inner && inner.m_Done) continue;
				return;
			}
		}
	}
}
