/// <summary>
/// The game passes its data files (world info, localization) through GatherData on the way to and
/// from disk. No transformation is done here: GatherData hands its input back unchanged, so the
/// files this program writes read back as they are.
/// </summary>
public static class DataGatherer
{
	public static string GatherData(string data)
	{
		return data;
	}
}
