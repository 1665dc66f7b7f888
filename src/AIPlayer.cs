/*
 * Runs an AI-controlled animal that also acts as an IUser. On Start it creates a RemotePlayer map
 * mark when the legend supports one, caches path finding, raises the static spawn event and
 * applies the user's selected customization. A raid request is answered after a random delay by
 * the registered reply callback. On acceptance, every move ability gets a random start delay.
 */
using System.Collections;
using UnityEngine;

public class AIPlayer : Animal, IUser
{
	public static System.Action<AIPlayer> AISpawnedAction;

	public System.Action<int> LevelChanged;
	public UserInfo userInfo;
	private PathFindAbility pathFindAbility;

	private System.Action<IUser, bool> raidRequestReplyCallback;
	[SerializeField]
	private float acceptRaidRequestPossibility = 0.7f;
	private bool active = true;

	public System.Action<bool> ActiveStateChanged;
	public bool Active
	{
		get { return active; }
		set
		{ 
			// Setting the same value again raises no event.
			if(active != value)
			{
				active = value;
				ActiveStateChanged?.Invoke(active);
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		
		if (mapMark == null && MapLegendController.Instance != null && MapLegendController.Instance.HasType(LegendPointType.RemotePlayer))
		{
			mapMark = MapLegendController.Instance.CreateMapMark(LegendPointType.RemotePlayer, transform);
			mapMarkTransform = mapMark.transform;
		}

		pathFindAbility = GetAbility<PathFindAbility>();

		AISpawnedAction?.Invoke(this);

		// userInfo must be assigned before Start runs, because selectedCustomize is read here.
		this.GetAbility<CustomizeMaterialAbility>().SetCustom(userInfo.selectedCustomize.Value);
	}

	UserInfo IUser.GetUserInfo()
	{
		return this.userInfo;
	}

	void IUser.SetUserInfo(UserInfo userInfo)
	{
		this.userInfo = userInfo;
	}

	void IUser.RequestRaid(IUser requester)
	{
		// Each call starts its own coroutine, so two requests get two separate replies.
		StartCoroutine(RequestReplyCoroutine());
	}

	void IUser.AddReplyRaidRequestCallback(System.Action<IUser, bool> raidRequestReplyAction)
	{
		// Removed first so a raid that asks again is not answered twice.
		raidRequestReplyCallback -= raidRequestReplyAction;
		raidRequestReplyCallback += raidRequestReplyAction;
	}

	private IEnumerator RequestReplyCoroutine()
	{
		// The wait is drawn anew for each request, anywhere from 1 to 12 seconds.
		yield return new WaitForSeconds(Random.Range(1f, 12f));
		// If no callback is registered when the wait ends, the request gets no answer.
		if (raidRequestReplyCallback != null)
		{
			// With the default 0.7, any Random.value below 0.7 accepts, so about seven replies in
			// ten accept.
			var acceptRequest = Random.value < acceptRaidRequestPossibility;
			Debug.Log(this.userInfo.name + (!acceptRequest ? " declined request" : " accepted request"));
			raidRequestReplyCallback.Invoke(this, acceptRequest);
			if (acceptRequest)
			{
				var moveAbilities = GetAbilities<BaseMoveAbility>();
				foreach (var moveAbility in moveAbilities)
				{
					moveAbility.delay = Random.Range(0f, 3f);
				}
			}
		}
	}
}
