namespace _Project.Code.Gameplay
{
	/// <summary>
	/// A tactic that asks the path finder for a target and can tell whether that target is within
	/// its reach.
	/// </summary>
	public interface IPathfindTargetRequester
	{
		bool CheckTarget();
	}
}
