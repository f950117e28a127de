using System.Collections.Generic;
using System.Text;
using AndroidPlugin;
using Xunit;

// CloudManager's merge of the cloud progress with the local one, and the plugin handler's answer to a conflict.
// The cloud string: 240 level entries of 5 letters (normal 1..100, hard 101..200, the additional normal chapter
// 2101..2120, the additional hard chapter 4201..4220), then "|" and the arcade high score.
public class CloudRulesTests : GameTest
{
	public CloudRulesTests()
	{
		// The waits of the first launch make Plugin calls, so they are cleared and each test sees
		// only the calls it causes.
		Wait(1); // first launch: signed in, the empty cloud slot loaded and filled with the local progress
		Plugin.calls.Clear();
	}

	/// <summary>
	/// Maps a position in the cloud string to its prefLevelsStats key: 1..200 stay as they are, 201
	/// gives 2101 and 220 gives 2120, 221 gives 4201 and 240 gives 4220.
	/// </summary>
	static int KeyOf(int position)
	{
		return position <= 200 ? position : position <= 220 ? position + 1900 : position + 3980;
	}

	// The local progress with some entries replaced, as another device would have saved it.
	static string Cloud(int highScore, Dictionary<int, string> levels)
	{
		// Positions not listed copy the local entry, so only the listed ones differ from the local
		// progress.
		StringBuilder sb = new StringBuilder();
		for (int p = 1; p <= 240; p++)
			sb.Append(levels.ContainsKey(p) ? levels[p] : SaveVar.Instance.prefLevelsStats[KeyOf(p)]);
		return sb + "|" + highScore;
	}

	/// <summary>
	/// A save of the merged progress back to cloud slot 0.
	/// </summary>
	static bool SavedBack() { return Plugin.calls.Exists(c => c.StartsWith("AppState.updateImmediate 0 ")); }

	[Theory]
	[InlineData("TFFFF", "FFFFF", "FFFFF", false)] // unlocked in the cloud only
	[InlineData("FFFFF", "TFFFF", "FFFFF", true)]  // unlocked here only: the cloud learns it
	[InlineData("TFFFF", "TFFFF", "TFFFF", false)]
	[InlineData("FTFFF", "FFFTF", "FTFTF", true)]  // won flags OR'ed
	[InlineData("FFFFF", "FFTFF", "FFTFF", false)]
	[InlineData("FFFTT", "FFFFF", "FFFTT", true)]
	public void ALevelKeepsWhatEitherSideReached(string local, string cloud, string merged, bool savedBack)
	{
		SaveVar.Instance.prefLevelsStats[12] = local;
		string data = Cloud(SaveVar.Instance.prefHighScore.val, new Dictionary<int, string> { { 12, cloud } });
		Plugin.calls.Clear();
		CloudManager.Instance.dataReceived(data);
		Assert.Equal(merged, SaveVar.Instance.prefLevelsStats[12]);
		Assert.Equal(savedBack, SavedBack());
		if (savedBack)
			Assert.Equal(merged, Encoding.UTF8.GetString(PlayGamesAccount.Load().state(0)).Substring(11 * 5, 5));
	}

	[Theory]
	[InlineData(100, 500, 500, false)]
	[InlineData(500, 100, 500, true)]
	[InlineData(300, 300, 300, false)]
	public void TheHighScoreIsTheBestOfBothAndGoesToTheBoard(int local, int cloud, int merged, bool savedBack)
	{
		SaveVar.Instance.prefHighScore.val = local;
		CloudManager.Instance.dataReceived(Cloud(cloud, new Dictionary<int, string>()));
		Assert.Equal(merged, SaveVar.Instance.prefHighScore.val);
		Assert.Contains("Leaderboards.submitScore com.renrivan.game.Plumber2.Leaderboard " + merged, Plugin.calls);
		Assert.Equal(savedBack, SavedBack());
	}

	[Theory]
	[InlineData(1, 1)]
	[InlineData(100, 100)]
	[InlineData(101, 101)]
	[InlineData(200, 200)]
	[InlineData(201, 2101)]
	[InlineData(220, 2120)]
	[InlineData(221, 4201)]
	[InlineData(240, 4220)]
	public void EachCloudEntryIsItsLevelBothWays(int position, int key)
	{
		SaveVar.Instance.prefLevelsStats[key] = "FTFFF";
		string data = Cloud(0, new Dictionary<int, string> { { position, "FFFTF" } });
		CloudManager.Instance.dataReceived(data);
		Assert.Equal("FTFTF", SaveVar.Instance.prefLevelsStats[key]);
		Assert.Equal("FTFTF", Encoding.UTF8.GetString(PlayGamesAccount.Load().state(0)).Substring((position - 1) * 5, 5));
	}

	[Theory]
	[InlineData(true, 1, 0, "FTTT")]
	[InlineData(true, 2, 0, "TFTT")]
	[InlineData(true, 101, 0, "TTFT")]
	[InlineData(true, 0, 800, "TTTF")]
	[InlineData(true, 3, 0, "TTTT")]
	[InlineData(false, 1, 800, "TTTT")]
	public void TheTutorialsTheCloudShowsPlayedAreSkippedOnFirstLaunch(bool firstLaunch, int wonPosition, int highScore, string tuto)
	{
		// A win at position 1, 2 or 101, or a high score above 0, each turn their own tutorial
		// letter to F. On a later launch the letters stay as they were.
		SaveVar.Instance.prefFirstLaunch.val = firstLaunch;
		Dictionary<int, string> levels = new Dictionary<int, string>();
		if (wonPosition > 0)
			levels[wonPosition] = "FTFFF";
		CloudManager.Instance.dataReceived(Cloud(highScore, levels));
		Assert.Equal(tuto, SaveVar.Instance.prefTuto.val);
	}

	[Fact]
	public void AConflictIsResolvedWithTheLocalData()
	{
		byte[] local = Encoding.UTF8.GetBytes("local progress");
		// The answer is always the local bytes, whatever the server sent.
		Plugin.handler.GameServices_onStateConflict(0, "v7", local, Encoding.UTF8.GetBytes("server"));
		Assert.Contains("AppState.resolve 0 v7 " + local.Length, Plugin.calls);
		Assert.Equal(local, PlayGamesAccount.Load().state(0));
	}
}
