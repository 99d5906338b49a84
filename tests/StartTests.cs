/*
 * Checks that a new session shows IntroMain, reaches MainMenu on its own and writes its save file.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartReachesMainMenuAndCreatesTheSave()
	{
		using (Session S = new Session())
		{
			S.Do("wait 1");
			Assert.Equal("IntroMain", Application.loadedLevelName);
			S.Do("wait 2.5");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(System.IO.File.Exists(S.PrefsPath));
		}
	}
}
