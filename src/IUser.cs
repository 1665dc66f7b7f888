using System;

/// <summary>
/// A player of the room, local or simulated: has a profile and answers boss raid requests.
/// </summary>
public interface IUser
{
	UserInfo GetUserInfo();
	void SetUserInfo(UserInfo userInfo);
	void RequestRaid(IUser requester);
	void AddReplyRaidRequestCallback(Action<IUser, bool> raidRequestReplyAction);
}
