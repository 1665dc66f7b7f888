/*
 * The base for a shop slot that shows a mannequin rendered into a RawImage. Initialize runs from
 * both Start and OnEnable: it creates a mannequin through Mannequin.CreateMannequin when none is
 * assigned, shows its texture, and raises InitializeEvent with whether a mannequin exists.
 * OnEnable then puts the mannequin's animators on unscaled time and applies the configured bool or
 * trigger.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

public class ShopItem : MonoBehaviour
{
    public RawImage skinImage;
    public new Camera camera;
    public Transform mannequinTarget;
    public bool freezeMannequin;
    public System.Action<bool> InitializeEvent;

    public bool setAnimationBool;
    public string animationBoolToSet;
    public bool setAnimationTrigger;
    public string animationTriggerToSet;

    [System.NonSerialized]
    protected bool initialized;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public Mannequin mannequin;

    public virtual void Initialize ()
    {
        if (!initialized)
        {
            // The flag is set only in play mode, so calls made in the editor repeat the setup each
            // time.
            if (Application.isPlaying)
            {
                initialized = true;
            }
            if (mannequin == null)
            {
                Mannequin.CreateMannequin(this);
            }
            if (mannequin != null)
            {
                skinImage.texture = mannequin.texture;
            }
            if (InitializeEvent != null)
            {
                InitializeEvent(mannequin != null);
            }
        }
    }

    public void CheckMannequins()
    {
        // A mannequin is created only when the field is empty and none exists under this object.
        // AgesShop calls this before the item initializes.
        var fromChildrens = GetComponentsInChildren<Mannequin>(true);
        if(mannequin == null && fromChildrens.Length == 0)
        {
            Mannequin.CreateMannequin(this);
        }
    }
	
	public void Start ()
    {
        Initialize();
    }

    void OnEnable()
    {
        Initialize();
        SetAnimatorParameters();
    }

    public void SetAnimatorParameters()
    {
        if (mannequin != null && mannequin.animators != null)
        {
            mannequin.animators.ForEach((Animator animator) =>
            {
                // Unscaled time keeps the previews animating while Time.timeScale is 0.
                animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            });

            // The bool is set to true, and the trigger fired, every time the item is enabled.
            if (setAnimationBool)
            {
                foreach (var iter in mannequin.animators)
                {
                    iter.SetBool(animationBoolToSet, true);
                }
            }
            if (setAnimationTrigger)
            {
                foreach (var iter in mannequin.animators)
                {
                    iter.SetTrigger(animationTriggerToSet);
                }
            }
        }
    }
}
