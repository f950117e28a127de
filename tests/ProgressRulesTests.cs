using Xunit;

// The level rules: how big and how scrambled a level is (SaveVar), and which levels the level
// menu opens (Button_LevelChoice).
public class ProgressRulesTests : GameTest
{
	// Width from the chapter shown (4 + chapter / 4), height from the level within the width's range.
	[Theory]
	[InlineData(1, 1, 4, 5)]
	[InlineData(2, 21, 4, 6)]
	[InlineData(3, 41, 4, 7)]
	[InlineData(3, 60, 4, 7)]
	[InlineData(4, 61, 5, 5)]
	[InlineData(5, 81, 5, 6)]
	[InlineData(6, 101, 5, 7)]
	public void PipeCountsGrowWithChapterAndLevel(int chapter, int level, int x, int y)
	{
		// Width takes the chapter and height the level. Chapter 4 gives 4 + 4 / 4 = 5 columns,
		// while chapter 3 still gives 4.
		SaveVar save = SaveVar.Instance;
		save.Change_XPipes(chapter);
		save.Change_YPipes(level);
		Assert.Equal(x, save.xPipes);
		Assert.Equal(y, save.yPipes);
	}

	[Theory]
	[InlineData(1, 10)]
	[InlineData(2, 10)]
	[InlineData(3, 20)]
	[InlineData(5, 20)]
	[InlineData(6, 30)]
	[InlineData(10, 30)]
	[InlineData(11, 40)]
	[InlineData(19, 40)]
	[InlineData(20, 50)]
	[InlineData(60, 60)]
	[InlineData(120, 70)]
	[InlineData(199, 90)]
	[InlineData(200, 100)]
	public void RotationsGrowWithTheLevel(int level, int rotations)
	{
		// Rotations rise in steps of ten: levels 3..5 give 20, levels 11..19 give 40, and level
		// 200 reaches 100.
		SaveVar.Instance.Change_NumberRotate(level);
		Assert.Equal(rotations, SaveVar.Instance.numberPipeRotate);
	}

	// Deviations by chapter of 20 levels, never more than the rows allow (yPipes - 1).
	[Theory]
	[InlineData(1, 10, 1)]
	[InlineData(20, 10, 2)]
	[InlineData(60, 10, 3)]
	[InlineData(80, 10, 4)]
	[InlineData(100, 10, 3)]
	[InlineData(180, 10, 6)]
	[InlineData(200, 10, 7)]
	[InlineData(200, 5, 4)]
	public void DeviationsGrowWithTheLevelUpToTheRows(int level, int rows, int deviations)
	{
		// Rows are set first because the cap reads yPipes. Level 200 gives 7 with 10 rows but 4
		// with 5.
		SaveVar.Instance.yPipes = rows;
		SaveVar.Instance.ChangeDeviations(level);
		Assert.Equal(deviations, SaveVar.Instance.deviations);
	}

	// The level after a won one opens when its chapter is shown; after a lost one it stays locked. Saved index
	// per mode: Normal 1..100 then 2101.., Time attack 101..200 then 4201...
	[Theory]
	[InlineData("GameMode_Normal", 1, 5, "Level-06", 6)]
	[InlineData("GameMode_Normal", 2, 20, "Level-21", 21)]
	[InlineData("GameMode_Normal", 6, 100, "Level-101", 2101)]
	[InlineData("GameMode_HardMode", 1, 105, "Level-06", 106)]
	[InlineData("GameMode_HardMode", 6, 200, "Level-101", 4201)]
	public void TheLevelAfterAWonOneOpens(string mode, int chapter, int won, string button, int opened)
	{
		// Both last-chapter values are set so either mode opens on this chapter. HardMode saves
		// 100 higher, so winning 105 opens Level-06 at index 106.
		SaveVar.Instance.prefLevelsStats[won] = "FFTFF";
		SaveVar.Instance.prefLastChapterN.val = chapter;
		SaveVar.Instance.prefLastChapterH.val = chapter;
		OpenLevelSelect(mode);
		Button_LevelChoice next = Find(button).GetComponent<Button_LevelChoice>();
		Assert.Equal(opened, next.level);
		Assert.False(next.isLocked);
		// Opening the menu writes the unlock into the saved first character.
		Assert.Equal('F', SaveVar.Instance.prefLevelsStats[opened][0]);
		Assert.False(Find(button).transform.Find("Lock").gameObject.activeSelf);
	}

	[Fact]
	public void TheLevelAfterAnUnwonOneStaysLocked()
	{
		SaveVar.Instance.prefLevelsStats[5] = "FFFFF";
		OpenLevelSelect("GameMode_Normal");
		Assert.True(Find("Level-06").GetComponent<Button_LevelChoice>().isLocked);
		// The locked state is written back too, as "TFFFF".
		Assert.Equal("TFFFF", SaveVar.Instance.prefLevelsStats[6]);
	}
}
