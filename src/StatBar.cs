/*
 * A bar that eases its shown fill toward fillAmount each frame. Filled images get it as
 * fillAmount; other images get it as a width scaled from originSize. Below 25% an optional fader
 * pulses. FillRaw sets the value at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatBar : MonoBehaviour {

	public Image bar;
	public Image fader;
	public Image icon;
    public Text timer;
    public float startTime;
    public float endTime; 

    public bool disableParentObject = true;
	
	[Range(0,1)]
	public float fillAmount = 1;
	private float lerpingFillAmount = 1;

	Coroutine faderCoroutine;

	public Vector2 originSize;

	float faderTimer;

	void Awake () {
		lerpingFillAmount = fillAmount;

		// Falls back to the bar's current size when either dimension is zero.
		if(originSize.x == 0 || originSize.y == 0){
			originSize = bar.rectTransform.sizeDelta;
		}

        if(timer != null)
            this.startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {

		// Unscaled time keeps the bar moving while timeScale is 0.
		lerpingFillAmount = Mathf.Lerp(lerpingFillAmount, fillAmount, Time.unscaledDeltaTime * 8);

        switch(bar.type){
			case Image.Type.Filled:
                bar.fillAmount = lerpingFillAmount;
                break;
			default:
                Vector2 size = bar.rectTransform.sizeDelta;
                size.x = lerpingFillAmount * originSize.x;
                bar.rectTransform.sizeDelta = size;
                break;
        }
        
		if(fader != null)
			UpdateFader();

	}

	void UpdateFader(){
		if(fillAmount < 0.25f){
			faderTimer += Time.unscaledDeltaTime;
			// The timer wraps at π, so the sine stays between 0 and 1 and alpha goes 0.5 to 1 and
			// back. At π/2 seconds, for example, alpha is 1.
			if (faderTimer >= Mathf.PI)
			{
				faderTimer -= Mathf.PI;
			}
			Color c = Color.white;
			c.a = Mathf.Sin(faderTimer)/2+0.5f;
			fader.color = c;
		}else{
			fader.color = Color.white;
		}
	}

    /// <summary>
    /// Sets both values so Update has nothing to ease. It always writes the width, even for Filled
    /// images.
    /// </summary>
    public void FillRaw(float fillValue) {
        if(originSize.x == 0 || originSize.y == 0){
			originSize = bar.rectTransform.sizeDelta;
		}

        Vector2 size = bar.rectTransform.sizeDelta;
        size.x = fillValue * originSize.x;
        bar.rectTransform.sizeDelta = size;
        lerpingFillAmount = fillValue;
        fillAmount = fillValue;
    }
}
