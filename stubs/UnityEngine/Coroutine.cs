// Stands in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitUntil, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object m_Wait;
		int m_Frame;
		float m_ResumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal void Wait(object instruction)
		{
			m_Wait = instruction;
			m_Frame = EngineHost.frameCount;
			if (instruction is WaitForSeconds w)
			{
				m_ResumeAt = Time.time + w.m_Seconds;
			}
		}

		internal bool Ready()
		{
			if (m_Frame == EngineHost.frameCount)
			{
				return false;
			}
			switch (m_Wait)
			{
				case WaitForSeconds _:
					return Time.time >= m_ResumeAt;
				case Coroutine other:
					return other.done;
				case AsyncOperation load:
					return load.isDone;
				default:
					return true;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal readonly string sceneName;

		internal AsyncOperation(string sceneName)
		{
			this.sceneName = sceneName;
		}

		public bool allowSceneActivation { get; set; } = true;

		public bool isDone { get; internal set; }
	}
}
