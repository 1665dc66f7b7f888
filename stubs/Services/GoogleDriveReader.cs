// Stand-in for GameCore.GoogleDriveReader (the maker's cloud-sheet SDK): there is no cloud data, so a sheet reads as null.
namespace GameCore
{
	public static class GoogleDriveReader
	{
		public static T[] ReadSheet<T>(string sheetId, string sheetName)
		{
			return null;
		}
	}
}
