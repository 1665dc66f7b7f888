// Stand-in for UnityEngine.MonoBehaviour (engine): the base of scripts; coroutines, Invoke and print. Lifecycle messages are sent by Engine.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var routine = Engine.CallForCoroutine(this, methodName, value);
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, co => co == routine);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, co => co.m_Routine == routine);
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, co => co.m_MethodName == methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, co => true);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Engine.CancelInvokes(this, null);
		public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
		public bool IsInvoking() => Engine.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
	}
}
