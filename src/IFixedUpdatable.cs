/// <summary>
/// Called every physics step by the TimeManager while registered through EnableFixedUpdates.
/// </summary>
public interface IFixedUpdatable
{
	void OnFixedUpdate();
}
