// Stand-in for BaseCloudData (the maker's cloud-sheet SDK): one named value row of a sheet.
using System;

[Serializable]
public class BaseCloudData
{
	public string name;
	public int value;
}
