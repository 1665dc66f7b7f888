/// <summary>
/// Called every frame after Update by the TimeManager while registered.
/// </summary>
public interface ILateUpdatable
{
	void OnLateUpdate();
}
