// Stand-in for the Unity engine's MonoBehaviour: Invoke by name and coroutines, run by the host loop (plain, members src calls only).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	#region MonoBehaviour
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_Live;

		#region Invoke
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
		#endregion

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Engine.CallForEnumerator(this, methodName);
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
		#endregion

	}
	#endregion

	#region Yield instructions
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;
		internal float m_ResumeTime;
		internal int m_ResumeFrame;
		internal bool m_Done;
	}
	#endregion
}
