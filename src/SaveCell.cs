/// <summary>
/// The game-wide record SaveManager writes to data.json (SaveData) and overwrites in place from
/// it (LoadData). Everything else is saved per object or in PlayerPrefs, so it holds no fields
/// yet; fields added here are saved and loaded with it.
/// </summary>
[System.Serializable]
public class SaveCell
{
}
