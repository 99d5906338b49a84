using UnityEngine;
using Xunit;

public class HudAndItemTests
{
	[Fact]
	public void RunningTeleportTappedAgainOpensItsDialogToStopResumeOrPayToSpeedUp()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 3);
			for (int Idx = 0; Idx < 60 && !Game.Instance.CanTeleport; Idx++)
			{
				S.KillNearest();
				S.Do("wait 1");
			}
			S.Do("click TeleportUI", "wait 1", "click TeleportUI", "wait 0.1");
			TeleportDialog Dlg = Object.FindObjectOfType<TeleportDialog>();
			Assert.True(Game.Instance.Paused);
			// Too few coins and no gems: the gem shop opens.
			GameSave.Instance.AddCoins(-GameSave.Instance.GetCoins());
			GameSave.Instance.AddGems(-GameSave.Instance.GetGems());
			S.Do("click TeleportDialog/ButtonBuy");
			Assert.True(Dlg.IAPPanel.activeSelf);
			Assert.Contains("not paid", S.Do("click IAPPanel/pileofgems/ButtonBuy"));
			Assert.Equal(0, GameSave.Instance.GetGems());

			S.Do("click IAPPanel/ButtonClose", "click TeleportDialog/ButtonClose");
			Assert.False(Game.Instance.Paused);
			S.Do("click TeleportUI", "click TeleportDialog/ButtonStop", "wait 12");
			Assert.False(Game.Instance.TeleportStarted);
			Assert.False(Game.Instance.GameOverUI.activeSelf);

			// Coins fall short, so they are all taken and one gem makes up the rest; the countdown then runs at twice the speed.
			GameSave.Instance.AddCoins(20 - GameSave.Instance.GetCoins());
			GameSave.Instance.AddGems(1 - GameSave.Instance.GetGems());
			S.Do("click TeleportUI", "click TeleportUI", "click TeleportDialog/ButtonBuy");
			Assert.Equal(0, GameSave.Instance.GetCoins());
			Assert.Equal(0, GameSave.Instance.GetGems());
			Assert.False(Dlg.gameObject.activeSelf);
			S.Do("wait 6");
			Assert.True(Game.Instance.GameOverUI.activeSelf);
		}
	}
}
