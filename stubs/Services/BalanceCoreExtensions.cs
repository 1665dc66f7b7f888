// Stand-in for BalanceCoreExtensions (the maker's balance-sheet SDK): there is no cloud data, so a sheet reads as null.
public static class BalanceCoreExtensions
{
	public static T[] ReadSheet<T>(string sheetId, string sheetName)
	{
		return null;
	}
}
