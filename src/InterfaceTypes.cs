/// <summary>
/// Interface layouts; Any is not a layout of its own and stands for Classic.
/// </summary>
public enum InterfaceTypes
{
	Any,
	Classic,
	Alternative
}
