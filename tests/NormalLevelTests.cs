/*
 * Plays level 3 of normal mode with prefTuto set to all 'F' and level 2 recorded as won, then
 * checks the end screen and the stats saved for levels 3 and 4.
 */
using UnityEngine;
using Xunit;

public class NormalLevelTests : GameTest
{
	[Fact]
	public void JoiningValveAndOutletSavesTheResultAndOpensTheNextLevel()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		SaveVar.Instance.prefLevelsStats[2] = "FTFFF";
		OpenLevel("GameMode_Normal", 3);
		Assert.Equal("InGame", Application.loadedLevelName);
		SolveLevel();
		Wait(10);
		Assert.True(Find("GoodJob").activeInHierarchy);
		Assert.Equal("Good job!", Text("EndMessage"));
		string result = SaveVar.Instance.prefLevelsStats[3];
		Assert.Equal('F', result[0]);
		Assert.Contains('T', result.Substring(1));
		Assert.Equal('F', SaveVar.Instance.prefLevelsStats[4][0]);
	}
}
