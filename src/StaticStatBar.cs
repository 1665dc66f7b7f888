/*
 * Shows a value as a bar whose width is a fraction of its original width, with an optional fader
 * that pulses while the fill is below a quarter. originSize is captured from the bar in Awake or
 * FillRaw when either of its dimensions is zero. The fader loop starts only if faderEnable is set
 * at Awake, and it stops once faderEnable turns false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StaticStatBar : MonoBehaviour {
    public Image bar;
    public Image fader;
    public Image icon;
    public Text timer;

    public float startTime;
    public float endTime;

    Coroutine faderCoroutine;
    public Vector2 originSize;
    public bool faderEnable;
    public bool disableParentObject = true;

    [Range(0, 1)] public float fillAmount = 1;

    Color colorWhite = Color.white;


    float faderTimer;

    YieldInstruction yi = new WaitForSeconds(0.1f);

    void Awake() {
        if (originSize.x == 0 || originSize.y == 0) {
            originSize = bar.rectTransform.sizeDelta;
        }

        if (timer != null) {
            startTime = Time.time;
        }

        if (fader != null && faderEnable) {
            StartCoroutine(UpdateFader());
        }
    }

    System.Collections.IEnumerator UpdateFader() {
        while (faderEnable) {
            yield return yi;
            if (fillAmount < 0.25f) {
                // Each 0.1 s tick adds its 0.1 s, so the pulse follows game time.
                faderTimer += 0.1f;
                if (faderTimer >= Mathf.PI) {
                    faderTimer -= Mathf.PI;
                }

                Color color = Color.white;
                // Alpha is sin/2 + 0.5 over the range 0 to PI: 0.5 at 0, 1.0 near PI/2, and back
                // toward 0.5 before the wrap.
                color.a = (Mathf.Sin(faderTimer) / 2) + 0.5f;
                fader.color = color;
            }
            else {
                fader.color = Color.white;
            }
        }
    }

    public void FillRaw(float fillValue) {
        if (originSize.x == 0 || originSize.y == 0) {
            originSize = bar.rectTransform.sizeDelta;
        }

        Vector2 value = bar.rectTransform.sizeDelta;
        // E.g. an original width of 200 and fillValue 0.3 give a width of 60; the height is left
        // as it is.
        value.x = fillValue * originSize.x;
        bar.rectTransform.sizeDelta = value;
        fillAmount = fillValue;
    }
}
