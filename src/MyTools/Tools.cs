/*
 * Sends a named message with one argument to each active root GameObject and all its descendants,
 * with no receiver required.
 */
using UnityEngine;

namespace MyTools
{
	public class Tools
	{
		public static void BroadcastAll (string fun, object msg)
		{
			GameObject[] gos = (GameObject[]) GameObject.FindObjectsOfType (typeof(GameObject));
			foreach (GameObject go in gos) {
				if (go && go.transform.parent == null) {
					go.gameObject.BroadcastMessage (fun, msg, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
