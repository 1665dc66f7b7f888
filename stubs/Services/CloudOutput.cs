// Stand-in for CloudOutput (the maker's remote-config SDK): there is no cloud data, so sheets read as null and nothing is written.
using UnityEngine;

public static class CloudOutput
{
	// null: no sheet; callers keep their inspector values.
	public static T[] ReadSheet<T>(string sheetId, string sheetName)
	{
		return null;
	}

	public static void WriteAllToFile()
	{
		Debug.Log("CloudOutput: no cloud data to write");
	}
}
