// Stand-in for UnityEngine.MonoBehaviour (engine): the base of scripts; coroutines and print. Lifecycle messages are sent by Engine.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, co => co == routine);
	}
}
