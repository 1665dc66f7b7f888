// Stand-in for BootLoader (the maker's boot SDK): there is nothing to boot, so it is loaded from the start.
public class BootLoader
{
	public static readonly BootLoader Instance = new BootLoader();

	public bool IsLoaded = true;
}
