/*
 * Each message is a clone of the template text. It stays for its lifetime, fades out, and is then
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleChatPanel : MonoBehaviour {

	public Text templateText;
	public RectTransform textContainer;
	
	public void AddMessage(string message, float lifetTime = 3f){
		// The coroutine runs on UIController.Instance, so it is owned by that object and not by
		// this panel.
		UIController.Instance.StartCoroutine(ShowMessageCoroutine(message, lifetTime));
	}

	IEnumerator ShowMessageCoroutine(string message, float lifetTime)
	{
		var text = Instantiate(templateText, textContainer);
		text.gameObject.SetActive(true);
		text.text = message;
		yield return new WaitForSeconds(lifetTime);
		Color c = text.color;

		// t starts at 1 and loses deltaTime each frame, so the fade lasts about one second
		// whatever the lifetime.
		float t = 1;
		while (t>=0)
		{
			t -= Time.deltaTime;
			c.a = t;
			text.color = c;
			yield return null;
		}
		c.a = 0;
		text.color = c;
		Destroy(text.gameObject);
	}
}
