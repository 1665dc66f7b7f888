/*
 * Holds the player's profile as reactive properties plus plain stat values and reports changes for
 * saving. SetNeedToSaveListener adds a callback and subscribes to each of the five reactive
 * properties, so any change invokes needToSaveAction with this object; the subscriptions live as
 * long as SaveManager. In play mode OnEnable puts OnChanged on the same delegate, so Changed fires
 * with every such notification.
 */
using UnityEngine;

using UniRx;
using System;

public class UserInfo : ScriptableObject, ISavable{

    public StringReactiveProperty username = new StringReactiveProperty();
    public IntReactiveProperty level = new IntReactiveProperty();
    public IntReactiveProperty xp = new IntReactiveProperty();
    public IntReactiveProperty selectedCustomize = new IntReactiveProperty();
    public Vector3ReactiveProperty lastPosition = new Vector3ReactiveProperty();
    public float health = -1;
    public float endurance = -1;
    public float satiety = -1;
    public float sleepinness = -1;

    System.Action<UnityEngine.Object> needToSaveAction;

    public System.Action<UserInfo> Changed;

    void OnEnable() 
    {
        if(Application.isPlaying)
        needToSaveAction += OnChanged;
    }

    void OnChanged(UnityEngine.Object obj)
    {
        if (Changed != null)
            Changed(this);
    }

    public void SetNeedToSaveListener(Action<UnityEngine.Object> callback)
    {
        needToSaveAction += callback;
        // A UniRx reactive property sends its current value to each new subscriber, so registering
        // calls needToSaveAction once per property straight away.
        username.AsObservable().Subscribe( _ => {
            if(needToSaveAction != null) needToSaveAction(this);
        }).AddTo(Singleton<SaveManager>.Instance);
        level.AsObservable().Subscribe( _ => {
            if(needToSaveAction != null) needToSaveAction(this);
        }).AddTo(Singleton<SaveManager>.Instance);
        xp.AsObservable().Subscribe( _ => {
            if(needToSaveAction != null) needToSaveAction(this);
        }).AddTo(Singleton<SaveManager>.Instance);
        selectedCustomize.AsObservable().Subscribe( _ => {
            if(needToSaveAction != null) needToSaveAction(this);
        }).AddTo(Singleton<SaveManager>.Instance);
        lastPosition.AsObservable().Subscribe(_ => {
            if(needToSaveAction != null) needToSaveAction(this);
        }).AddTo(Singleton<SaveManager>.Instance);
    }
}
