/*
 * Checks the mission browser against the store: how daily slots are generated and kept, what a row
 * shows, what its dialog offers and what Play hands to the loader. Prepare builds a store with one
 * owned, seated car and 50 credits. When a mission index is given, it also fills every slot with
 * that mission and stamps the store, so the browser keeps those slots instead of generating its
 * own. Open starts the browser scene and waits for it; TapRow and Texts then act on the visible
 * rows and read them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MissionBrowserTests
	{
		/// <summary>A store with the first car owned and seated; when given, every slot holds that mission for today.</summary>
		static void Prepare(int mission = -1, CarCategory cat = CarCategory.Common, CarName bonus = CarName.Civic86, int rarity = 0)
		{
			Harness.FreshStore();
			gPlayer.setCarOwned(CarName.Civic86);
			gPlayer.SetCarSeat(CarName.Civic86);
			gPlayer.MoneyAdd(50);
			// With no mission given, the slots are left untouched, so the browser generates them
			// itself on open.
			if (mission < 0) return;
			for (int i = 0; i < gMissionReg.TotalMissionCount; i++) gMissionReg.SaveMissionAtSlot(i, mission, cat, bonus, rarity);
			// The stamp is written only after every slot is filled.
			gMissionReg.SetGenerateStamp();
		}

		static void Open()
		{
			PlayerLoop.Start("Menu_Missions");
			Harness.Wait(0.5f);
		}

		/// <summary>Taps the visible row (0 is the top one) and waits for the dialog to open.</summary>
		static void TapRow(int row)
		{
			// Rows sit 162 px apart, starting at 486 for the top one, so row 0 is tapped at y 486
			// and row 1 at 324.
			Commands.Execute("tap 640 " + (486 - 162 * row));
			Harness.Wait(1.5f);
		}

		/// <summary>The texts of every active GUIText so named, top row first.</summary>
		static string[] Texts(string name)
		{
			// Sorting by falling world y puts the top row first, whatever order AllObjects
			// returns.
			return PlayerLoop.AllObjects().Where(g => g.name == name && g.activeInHierarchy && g.GetComponent<GUIText>() != null)
				.OrderByDescending(g => g.transform.position.y).Select(g => g.GetComponent<GUIText>().text).ToArray();
		}

		[Fact]
		public void FirstVisitStoresTheDaysMissionsAndASecondVisitShowsThem()
		{
			Prepare();
			Open();
			int count = gMissionReg.TotalMissionCount;
			Assert.False(gMissionReg.ShouldReGenerate());
			// A key at index count − 1 and none at index count means exactly TotalMissionCount
			// slots were written.
			Assert.True(PlayerPrefs.HasKey("RAM_DAC_" + (count - 1)));
			Assert.False(PlayerPrefs.HasKey("RAM_DAC_" + count));
			// the first four come from missions the owned category can play
			for (int i = 0; i < 4; i++) Assert.Equal(CarCategory.Common, gMissionReg.ReadSlotCategory(i));
			string[] cars = Texts("BonusCar"), rewards = Texts("Reward");
			Assert.Equal(count, cars.Length);

			// After slot 1 is marked done and the browser reopens, it must show the same rows in
			// the same order minus index 1, plus a FieldDone marker.
			gMissionReg.SaveMissionAtSlotAsDone(1, true);
			Open();
			Assert.Equal(cars.Where((c, i) => i != 1), Texts("BonusCar"));
			Assert.Equal(rewards.Where((c, i) => i != 1), Texts("Reward"));
			Assert.NotNull(Commands.FindButton("FieldDone"));
		}

		[Fact]
		public void RowShowsTheMissionAndPlayPassesItsRewardsToTheLoader()
		{
			// pizza mission 8: main 1500, optional 750 + 750; rare; skill level 2 at 4.5 % a level
			Prepare(8, CarCategory.Common, CarName.Civic86, 1);
			gSkillReg.SetSkillLevel(SkillNames.mPizza, 2);
			Open();
			// Two skill levels at 4.5 % each give the +9% note beside the reward.
			Assert.Equal("2250(+9%)", Harness.Text("Reward"));
			Assert.Equal("1500", Harness.Text("BonusReward"));
			Assert.Equal("Kiwi '86", Harness.Text("BonusCar"));
			Assert.Contains("pizza", Harness.Text("Description"));
			Assert.NotNull(Commands.FindButton("IconPizza"));
			Assert.Null(Commands.FindButton("IconTaxi"));
			Assert.NotNull(Commands.FindButton("FieldCommon"));
			Assert.Null(Commands.FindButton("FieldSport"));
			Assert.NotNull(Commands.FindButton("RarTag"));
			Assert.Null(Commands.FindButton("EpicTag"));

			TapRow(1);
			Assert.Equal("Do you want to start the mission?", Harness.Text("Caption"));
			Assert.Equal("KIWI '86", Harness.Text("hintCaption"));
			Assert.NotNull(Commands.FindButton("HintCar"));
			Assert.Null(Commands.FindButton("Garage"));
			Harness.Click("Play");
			Harness.Wait(0.2f);
			Assert.Equal("Loader", Harness.Scene);
			// Play passes the slot and the rewards through gSys.Cached. The optional rewards
			// always fill five places, with unused places set to zero.
			Assert.Equal(1, gSys.Cached.Slot);
			Assert.Equal(2250, gSys.Cached.MainReward);
			Assert.Equal(new[] { 750, 750, 0, 0, 0 }, gSys.Cached.OptionalRewards);
			Assert.Equal(CarName.Civic86, gSys.Cached.BonusCarsName);
			Assert.Equal(SkillNames.mPizza, gSys.Cached.RelatedSkill);
			Assert.Equal("CC_W02_pizza_01", gSys.LoadInfo.Scene);
			Assert.Equal("cc02_pizza_001", gSys.LoadInfo.MissionName);
		}

		[Fact]
		public void RowOfAnotherCategoryOffersOnlyTheGarage()
		{
			// chauffeur mission 16 is for the luxury class; the seat is a common car
			Prepare(16, CarCategory.Luxury, CarName.C300);
			Open();
			TapRow(0);
			Assert.Equal("You can not start this mission.", Harness.Text("Caption"));
			Assert.Equal("LUXURY", Harness.Text("hintCaption"));
			Assert.NotNull(Commands.FindButton("HintCategory"));
			Assert.Null(Commands.FindButton("Play"));
			Harness.Click("Cancel");
			Harness.Wait(0.5f);
			// After Cancel, no Garage button is left on screen.
			Assert.Null(Commands.FindButton("Garage"));
			// a tap does not scroll the list: the top row is still in its place
			Assert.Equal(406f, PlayerLoop.AllObjects().Where(g => g.name == "FieldLuxury").Max(g => g.GetComponent<GUITexture>().GetScreenRect().y), 0.01f);

			// A second tap opens the dialog again, and Garage leads to the loader with the garage
			// as its target.
			TapRow(0);
			Harness.Click("Garage");
			Harness.Wait(0.2f);
			Assert.Equal("Loader", Harness.Scene);
			Assert.Equal("Menu_Garage", gSys.LoadInfo.Scene);
		}

		[Fact]
		public void EscapeWaitsForTheDialogAndBackLeavesToTheMainMenu()
		{
			Prepare(8);
			Open();
			TapRow(0);
			// Escape while the dialog is open must leave the scene unchanged. Only after Cancel
			// does Back go through the loader, which reaches the main menu within 5 s.
			Commands.Execute("key Escape");
			Assert.Equal("Menu_Missions", Harness.Scene);
			Harness.Click("Cancel");
			Harness.Wait(0.5f);
			Harness.Click("ButtonBack");
			Harness.Wait(0.2f);
			Assert.Equal("Loader", Harness.Scene);
			Harness.Wait(5f);
			Assert.Equal("Menu_Main", Harness.Scene);
		}

		[Fact]
		public void UnreadableSlotAmongTheFirstFourIsRebuilt()
		{
			Prepare();
			Open();
			// Overwriting slot 2 with an unreadable value makes the next open rebuild it. The test
			// checks the row count, the slot's common category and that the 50 credits are
			// unchanged.
			PlayerPrefs.SetString("RAM_DAC_2", "broken");
			Open();
			Assert.Equal(gMissionReg.TotalMissionCount, Texts("BonusCar").Length);
			Assert.Equal(CarCategory.Common, gMissionReg.ReadSlotCategory(2));
			Assert.Equal("50", Harness.Text("MoneyField"));
		}
	}
}
