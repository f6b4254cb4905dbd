/// <summary>
/// Lazily created single instance that builds matches; each CreateMatch call replaces activeMatch.
/// </summary>
public class FakeMultiMatchManager
{
	private static FakeMultiMatchManager instance;

	public static FakeMultiMatchManager Instance => instance ?? (instance = new FakeMultiMatchManager());

	public FakeMultiMatch activeMatch { get; private set; }
	
	private FakeMultiMatchManager() { }

	public FakeMultiMatch CreateMatch(FakeMultiMatch.Player localPlayer, int players)
	{
		return activeMatch = new FakeMultiMatch(localPlayer, players);
	}
}
