using System.Globalization;
using UnityEngine;
using Xunit;

public class TutorialAndMiniGameTests
{
	static string Popup()
	{
		GameObject Label = GameObject.Find("TutorialPopup/Label");
		return Label && Label.activeInHierarchy ? Label.GetComponent<UILabel>().text : "";
	}

	static string Tap(GameObject Obj)
	{
		Vector3 Pos = Camera.main.WorldToScreenPoint(Obj.GetComponent<Collider>().bounds.center);
		return string.Format(CultureInfo.InvariantCulture, "tap {0:0},{1:0}", Pos.x, Pos.y);
	}

	static void ToLevel01(Session S)
	{
		S.ToMainMenu();
		S.Do("click ButtonPlay", "click SnowForest/Level01", "click TeleportButton", "wait 3");
	}

	[Fact]
	public void TutorialInFirstLevelAdvancesOnTapStrokeAndPickup()
	{
		using (Session S = new Session())
		{
			ToLevel01(S);
			Assert.True(GameObject.Find("ModalDialog") && Game.Instance.Paused);
			S.Do("click ConfirmButton", "wait 8");
			Assert.Equal("Tap to select the enemy", Popup());
			Assert.True(Game.Instance.Paused);
			EnemyAI First = null;
			foreach (EnemyAI Enemy in Object.FindObjectsOfType<EnemyAI>())
				if (!First || Enemy.transform.position.z < First.transform.position.z)
					First = Enemy;
			foreach (LootDatum Drop in First.GetComponent<LootTable>().Groups[0].Drops)
				Drop.DropPct = Drop.Prefab.name == "Mana" ? 1 : 0;

			S.Do(Tap(First.gameObject), "wait 1");
			Assert.StartsWith("Diagonally swipe", Popup());
			Assert.True(Game.Instance.CanCastSpells);
			for (int Idx = 0; Idx < 6 && First.Health > 0; Idx++)
				S.Do("stroke 300,300 400,300 500,300 600,300", "wait 1");
			Assert.True(First.Health <= 0);
			S.Do("wait 3");
			Assert.Equal("Tap the mana orb to add it to your reserve", Popup());
			Assert.True(Game.Instance.Paused);
			S.Do(Tap(Pickup.FindType("Mana").gameObject), "wait 1");
			Assert.Equal(1, Game.Instance.ManaPickups);
			Assert.False(Game.Instance.Paused);
			Assert.Equal("", Popup());
		}
	}

	[Fact]
	public void MiniGameLoadsFromLevelEndAndCaravanMovesAlongItsSpline()
	{
		using (Session S = new Session())
		{
			ToLevel01(S);
			S.Do("click CancelButton", "wait 5");
			for (int Idx = 0; Idx < 200 && !GameObject.Find("MiniGameButton"); Idx++)
			{
				EnemyAI Near = null;
				foreach (EnemyAI Enemy in Object.FindObjectsOfType<EnemyAI>())
					if (Enemy.Health > 0 && (!Near || Enemy.transform.position.z < Near.transform.position.z))
						Near = Enemy;
				if (Near)
					S.Do(Tap(Near.gameObject), "click ZombieCard/ButtonClose", "stroke 300,300 400,300 500,300 600,300");
				S.Do("wait 1");
			}
			S.Do("click MiniGameButton", "wait 3");
			Assert.Equal("MiniGame_Loader", Application.loadedLevelName);
			Assert.True(MiniGame.HasInstance && MiniGame.Instance.Caravan);
			Assert.Equal(1f, Time.timeScale);
			Vector3 From = MiniGame.Instance.Caravan.transform.position;
			S.Do("wait 2");
			Assert.NotEqual(From, MiniGame.Instance.Caravan.transform.position);
		}
	}
}
