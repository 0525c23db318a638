/*
 * Drives the skills shop scene: the prices and levels in each row, the purchase and
 * not-enough-credits dialogs, rows that open nothing, and the PR agent's effect on daily missions.
 * StartWithCredits gives a fresh store the stated credits and opens the scene. Shown reads one
 * named child text of a row, found by the row's object name.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SkillTests
	{
		/// <summary>The text shown in one part of a skill's row.</summary>
		static string Shown(string field, string part)
		{
			// Row object names are used as they stand, including their number prefix.
			return GameObject.Find(field).transform.Find(part).GetComponent<GUIText>().text;
		}

		static void StartWithCredits(int credits)
		{
			Harness.FreshStore();
			gPlayer.MoneyAdd(credits);
			PlayerLoop.Start("Menu_Skills");
			Harness.Wait(1f);
		}

		[Fact]
		public void BuyingALevelTakesCreditsAndRaisesTheLevel()
		{
			StartWithCredits(10000);
			// At level 0 the price is 4750, shown with a dot as the thousands separator.
			Assert.Equal("4.750 Credits", Shown("3_Reinforced Chassie", "PriceText"));

			// cancelling changes nothing
			Harness.Click("3_Reinforced Chassie");
			Harness.Wait(1f);
			Assert.Equal("'Reinforced Chassie'", Harness.Text("ProductName"));
			Assert.Equal("Price: 4.750 Credits", Harness.Text("Price"));
			Harness.Click("ButtonClose");
			Harness.Wait(0.5f);
			// Closing the dialog must leave both the credits and the skill level untouched.
			Assert.Equal(10000, gPlayer.Current.Credits);
			Assert.Equal(0, gSkillReg.GetSkillLevel(SkillNames.ReinforcedChassie));

			Harness.Click("3_Reinforced Chassie");
			Harness.Wait(1f);
			Harness.Click("ButtonConfirm");
			Harness.Wait(1.5f);
			// 10000 − 4750 leaves 5250. The row then shows level 1, 10 % and the next price, which
			// is also 5250.
			Assert.Equal(5250, gPlayer.Current.Credits);
			Assert.Equal(1, gSkillReg.GetSkillLevel(SkillNames.ReinforcedChassie));
			Assert.Equal("5.250", Harness.Text("MoneyField"));
			Assert.Equal("LEVEL 1/10", Shown("3_Reinforced Chassie", "LevelText"));
			Assert.Equal("10%", Shown("3_Reinforced Chassie", "ValueText"));
			Assert.Equal("5.250 Credits", Shown("3_Reinforced Chassie", "PriceText"));
			Assert.Null(GameObject.Find("Credits_Purchase(Clone)"));
		}

		[Fact]
		public void TooFewCreditsShowsTheMissingAmountAndChangesNothing()
		{
			StartWithCredits(50);
			Harness.Click("3_Reinforced Chassie");
			Harness.Wait(1f);
			Assert.Equal("NOT ENOUGH CREDITS", Harness.Text("Caption"));
			// 4750 − 50 leaves 4700 missing.
			Assert.Equal("Missing: 4.700 Credits", Harness.Text("Price"));
			Harness.Click("ButtonClose");
			Harness.Wait(0.5f);
			Assert.Null(GameObject.Find("Credits_PurchaseInvalid(Clone)"));
			Assert.Equal(50, gPlayer.Current.Credits);
			Assert.Equal(0, gSkillReg.GetSkillLevel(SkillNames.ReinforcedChassie));
		}

		[Fact]
		public void PassiveAndFullSkillsShowTheirLevelAndOpenNothing()
		{
			Harness.FreshStore();
			gPlayer.setCarOwned(CarName.Civic86);
			gPlayer.setCarOwned(CarName.GMK2);
			gPlayer.setCarOwned(CarName.Crown);
			gSkillReg.SetSkillLevel(SkillNames.ReinforcedChassie, 10);
			gPlayer.MoneyAdd(1000000);
			PlayerLoop.Start("Menu_Skills");
			Harness.Wait(1f);
			// Owning three cars is expected to give level 3 of 100 and 4.5 %, with no level
			// bought.
			Assert.Equal("LEVEL 3/100", Shown("1_Owner's Benefit", "LevelText"));
			Assert.Equal("4.5%", Shown("1_Owner's Benefit", "ValueText"));
			// Level 10 shows as the maximum. Clicking this row or the passive row must open no
			// purchase dialog, even with a million credits.
			Assert.Equal("MAXIMUM REACHED", Shown("3_Reinforced Chassie", "PriceText"));
			Harness.Click("1_Owner's Benefit");
			Harness.Click("3_Reinforced Chassie");
			Harness.Wait(1f);
			Assert.Null(GameObject.Find("Credits_Purchase(Clone)"));
		}

		[Fact]
		public void PrAgentLevelRaisesDailyMissionsAndEscapeReturns()
		{
			StartWithCredits(20000);
			// At level 0 there are 6 daily missions, and each PR agent level adds one: 7 after
			// this purchase, and 8 at level 2 in SaveDataTests.
			Assert.Equal(6, gMissionReg.TotalMissionCount);

			// drag the list up until the PR agent's row is on screen
			Input.PointerDown(new Vector2(640f, 100f));
			// Twenty moves of 15 px drag the pointer 300 px upward, enough to bring row 8 into
			// view between world y 0.1 and 0.9.
			for (int i = 1; i <= 20; i++) { Input.PointerMove(new Vector2(640f, 100f + 15f * i)); PlayerLoop.Frame(); }
			Input.PointerUp();
			Harness.Wait(1f);
			float y = GameObject.Find("8_PR-Agent").transform.position.y;
			Assert.InRange(y, 0.1f, 0.9f);

			Harness.Click("8_PR-Agent");
			Harness.Wait(1f);
			Harness.Click("ButtonConfirm");
			Harness.Wait(0.5f);
			Assert.Equal(7, gMissionReg.TotalMissionCount);
			Assert.Equal("1", Shown("8_PR-Agent", "ValueText"));
			// Escape must leave the shop for the main menu within 4 s.
			Commands.Execute("key Escape");
			Harness.Wait(4f);
			Assert.Equal("Menu_Main", Harness.Scene);
		}
	}
}
