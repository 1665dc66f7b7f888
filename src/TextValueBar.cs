/*
 * Shows a text and a bar whose width eases toward targetValue times the bar's initial width. Set
 * updates the target and the text. With popIconOnValueUpdate, each text change restarts a pop that
 * scales the icon to 1.25 times and eases it back. The coroutines run on UIController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextValueBar : MonoBehaviour {

	public Text valueText;
	public Image bar;
	public Image icon;

	[SerializeField]
	private bool popIconOnValueUpdate;
	
	float initialIconSize;
	float initialBarSize;
	float targetValue;
	Coroutine popIconCoroutine;
	Coroutine lerpFillAmountCoroutine;

	void Awake () {
		if(valueText == null){
			valueText = GetComponentInChildren<Text>();
		}

		if(icon != null){
			// The x scale is used as the icon's uniform size.
			initialIconSize = icon.rectTransform.localScale.x;
		}

		if(bar != null)
			initialBarSize = bar.rectTransform.sizeDelta.x;
	}

	public void Set(string text, float value){
		targetValue = value;
		SetText(text);
	}

	public void SetText(string text){
		valueText.text = text;
		if(icon != null && popIconOnValueUpdate){
			// Stops the previous pop so the two do not fight over the scale.
			if(popIconCoroutine != null){
				UIController.Instance.StopCoroutine(popIconCoroutine);
			}
			if(gameObject.activeInHierarchy){
				popIconCoroutine = UIController.Instance.StartCoroutine(PopIconCoroutine());
			}
		}
		
	}

    private void OnEnable()
    {
        // Re-applies the current text and target, which replays the pop when enabled.
        Set(valueText.text,this.targetValue);
    }
    IEnumerator PopIconCoroutine(){
		
		float scale = 1.25f*initialIconSize;
		icon.rectTransform.localScale = Vector3.one * scale;
		while (scale>initialIconSize)
		{
			// Each frame closes a share of the remaining gap equal to 3 times deltaTime; the last
			// line snaps to the exact size.
			icon.rectTransform.localScale = Vector3.Lerp(icon.rectTransform.localScale,Vector3.one*initialIconSize, Time.deltaTime*3);
			scale = icon.rectTransform.localScale.x;
			yield return null;
		}
		icon.rectTransform.localScale = Vector3.one*initialIconSize;
	}

	void Update () {
		
		Vector2 size = bar.rectTransform.sizeDelta;
		// A targetValue of 0.5 with an initial width of 200 eases toward 100, using scaled time.
		size.x = Mathf.Lerp(size.x, (targetValue) * initialBarSize, Time.deltaTime*2);
		bar.rectTransform.sizeDelta = size;
	}
}
