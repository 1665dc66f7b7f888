/*
 * In multiplayer, for animals that implement IUser, spawns a nickname canvas as a child showing
 * the username and level. It refreshes the text whenever the level changes and turns the canvas to
 * match the camera's facing on each update. Otherwise it deactivates itself and returns before
 * base.AbilityStart runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[Prefix("Отображение никнейма")]
[RequiredAbility(typeof(Health))]
[TargetRefresh(refreshType = RefreshMask.Update)]
public class ShowNickNameAbility : PassiveAbility {
	private IUser user;
	private Canvas canvas;
	private Text nickText;
	public override void AbilityStart () {
		if (!GameManager.Instance.IsMultiplayer) {
			AddDeactivator(this);
			return;
		}
		user = animal as IUser;
		if (user == null) {
			AddDeactivator(this);
			return;
		}
		canvas = Instantiate(GamePrefabs.Prefabs.canvasNickname, transform.position, transform.rotation, transform);
		canvas.worldCamera = Camera.main;
		nickText = canvas.transform.GetComponentInChildren<Text>();
		var info = user.GetUserInfo();
		// AddTo(this) ties the subscription to this component's lifetime. Only level changes
		// refresh the text, username changes do not.
		info.level.Subscribe(OnUserInfoChanged).AddTo(this);
		SetText();
		base.AbilityStart();
	}

	private void SetText() {
		var info = user.GetUserInfo();
		// The level is shown plus one, e.g. level 0 shows "name (1)".
		nickText.text = info.username.Value + " (" + (info.level.Value + 1) + ")";
	}

	private void OnUserInfoChanged(int level) {
		SetText();
	}

	public override void Act () {
		canvas.transform.LookAt(transform.position + canvas.worldCamera.transform.rotation * Vector3.forward, canvas.worldCamera.transform.rotation * Vector3.up);
	}
}
