using System;
using UniRx;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The animal the local user controls: reads the on-screen joystick, holds the user's profile and
/// answers boss raid invitations through the interface.
/// </summary>
public class Player : Animal, IUser
{
	private static Player instance;
	public static Player Instance
	{
		get
		{
			if (instance == null)
			{
				// Lazy lookup, because other objects may ask during their own Awake.
				instance = FindObjectOfType<Player>();
			}
			return instance;
		}
	}

	// Axis the forward/backward buttons of AdditionalControls drive while flying or swimming.
	private const string forwardAxis = "Forward";

	/// <summary>
	/// x: turn (Horizontal), y: forward on the ground or up/down in the air and water (Vertical),
	/// z: forward in the air and water (the Forward buttons).
	/// </summary>
	public Vector3 Joystick
	{
		get
		{
			float forward = CrossPlatformInputManager.AxisExists(forwardAxis) ? CrossPlatformInputManager.GetAxis(forwardAxis) : 0;
			return new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"), forward);
		}
	}

	public Action<int> LevelChanged;
	public Action RaidRequested;

	private UserInfo userInfo;
	private IDisposable levelSubscription;
	private int level;
	private Action<IUser, bool> raidRequestReplyCallback;

	public int Level
	{
		get { return userInfo != null ? userInfo.level.Value : 0; }
	}

	protected override void Awake()
	{
		// Set before the abilities wake, since each of them checks whether its animal is the player.
		instance = this;
		base.Awake();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public UserInfo GetUserInfo()
	{
		return userInfo;
	}

	public void SetUserInfo(UserInfo userInfo)
	{
		if (levelSubscription != null)
		{
			levelSubscription.Dispose();
			levelSubscription = null;
		}

		this.userInfo = userInfo;
		if (userInfo != null)
		{
			level = userInfo.level.Value;
			// The subscription fires at once with the current level, which is not a change.
			levelSubscription = userInfo.level.Subscribe(OnLevelChanged).AddTo(this);
		}
	}

	private void OnLevelChanged(int newLevel)
	{
		if (newLevel != level)
		{
			level = newLevel;
			LevelChanged?.Invoke(newLevel);
		}
	}

	/// <summary>
	/// Shows the invitation; the answer comes back through ReplyRequest.
	/// </summary>
	public void RequestRaid(IUser requester)
	{
		RaidRequested?.Invoke();
	}

	public void AddReplyRaidRequestCallback(Action<IUser, bool> raidRequestReplyAction)
	{
		// Removed first so a raid that asks again is not answered twice.
		raidRequestReplyCallback -= raidRequestReplyAction;
		raidRequestReplyCallback += raidRequestReplyAction;
	}

	/// <summary>
	/// The user's answer to the pending invitation; it answers it once.
	/// </summary>
	public void ReplyRequest(bool reply)
	{
		var callback = raidRequestReplyCallback;
		raidRequestReplyCallback = null;
		callback?.Invoke(this, reply);
	}
}
