/*
 * On fresh save files, tapping Play after the home screen loads InGame at level one and shows the
 * rotate hint.
 */
using UnityEngine;
using Xunit;

public class HomeMenuTests : GameTest
{
	[Fact]
	public void FirstPlayOpensLevelOneWithTheRotateHint()
	{
		Wait(4);
		Tap("Home_Play");
		Wait(2);
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal(1, SaveVar.Instance.currentLevel);
		Assert.True(Find("TutoRotate").activeSelf);
	}
}
