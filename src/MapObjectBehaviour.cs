namespace Service
{
	/// <summary>
	/// How a map mark follows its animal while the map is open.
	/// </summary>
	public enum MapObjectBehaviour
	{
		None,
		OnlyMove,
		OnlyRotate,
		MoveAndRotate
	}
}
