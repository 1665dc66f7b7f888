// Stand-in for GameLogic.GoogleSheetsDownloader (the maker's cloud-sheet SDK): there is no cloud data, so a sheet reads as null.
namespace GameLogic
{
	public static class GoogleSheetsDownloader
	{
		public static T[] ReadSheet<T>(string sheetId, string sheetName)
		{
			return null;
		}
	}
}
