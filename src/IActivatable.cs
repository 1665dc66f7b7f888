/// <summary>
/// Something switched on while it is current and off after, like a mission task.
/// </summary>
public interface IActivatable
{
	void Activate();
	void Deactivate();
}
