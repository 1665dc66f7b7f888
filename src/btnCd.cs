/*
 * Shows a cooldown on the parent Button: SetTimer sets an end time, and LateUpdate keeps the
 * button disabled until then while the Image fill drains toward zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class btnCd : MonoBehaviour {
	public float timer;
	public float duration;
	public float startTimer;
	public float CD_multiplier = 1;

	public int water,energy;

	Button button;

	void Start () {
		button = transform.parent.GetComponent<Button> ();
	}

	void LateUpdate () {
		if (timer>Time.time)
		{
			GetComponent<Image> ().enabled=true;
			button.interactable = false;
		}
		else{
			button.interactable = true;
		}
		GetComponent<Image> ().fillAmount = (timer - Time.time) / duration;
	}

	public void SetTimer (float xTime) {
		// Duration scales with CD_multiplier; for example, 2 seconds times 1.5 gives 3.
		duration = xTime * CD_multiplier;
		startTimer = Time.time;
		timer = Time.time + duration;
	}
}
