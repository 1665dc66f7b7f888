/// <summary>
/// Names used as event keys, kept in one place so the code raising an event and the code listening
/// for it agree on the string.
/// </summary>
public class GameEventNames
{
	public static string NO_MONEY = "no_money";

	public static string CLOUD_LOAD_START = "cloud_load_start";

    public static string CLOUD_LOADED = "cloud_loaded";

    public static string BUY = "buy";

	public static string UPDATE_GUI = "update_gui";

	public static string REWARD_SHOWN = "reward_shown";

	public static string REWARD_CANCELED = "reward_canceled";
}
