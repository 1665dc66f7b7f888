/// <summary>
/// Called every frame by the TimeManager while registered through EnableUpdates.
/// </summary>
public interface IUpdatable
{
	void OnUpdate();
}
