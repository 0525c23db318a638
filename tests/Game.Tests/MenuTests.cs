/*
 * Drives the main menu, settings, credits, statistics and mode dialog through the harness, then
 * checks the scene reached, the stored settings and the texts shown. Each test starts from a known
 * store or scene and acts by clicks, pointer moves or commands. It then moves time on with
 * Harness.Wait or single frames before asserting, because the menus answer only on later frames.
 * The helpers are shared: Rows reads the statistics list, Output captures console text, and Tap
 * adds the extra frame a dialog's answer needs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		/// <summary>Every statistics row as "CAPTION: value", top to bottom.</summary>
		static string[] Rows()
		{
			// Keeps only objects that carry a StatisticField and are active in the hierarchy, so
			// hidden rows drop out and the count matches what is on screen. The order is whatever
			// order AllObjects returns.
			return PlayerLoop.AllObjects().Select(g => g.GetComponent<StatisticField>()).Where(f => f != null && f.gameObject.activeInHierarchy).Select(f => f.Caption.text + ": " + f.Value.text).ToArray();
		}

		/// <summary>What the game prints while the action runs.</summary>
		static string Output(Action action)
		{
			TextWriter old = Console.Out;
			StringWriter w = new StringWriter();
			Console.SetOut(w);
			// The old writer is put back in finally, so an action that throws still leaves
			// Console.Out as it was for later tests. The captured text is read only after that.
			try { action(); } finally { Console.SetOut(old); }
			return w.ToString();
		}

		/// <summary>A click and a frame more, for the menu to read a dialog's answer.</summary>
		static void Tap(string name)
		{
			Harness.Click(name);
			PlayerLoop.Frame();
		}

		[Fact]
		public void SettingsAreStoredAndMenuMusicMutesAndPlays()
		{
			// A fresh store and a Loader start aimed at the main menu make the first menu load run
			// as it does at launch. On a fresh store the menu music is expected to start muted.
			Harness.FreshStore();
			gSys.LoadInfo.Scene = "Menu_Main";
			gSys.LoadInfo.Picture = 0;
			PlayerLoop.Start("Loader");
			Harness.Wait(4f);
			Assert.Equal("Menu_Main", Harness.Scene);
			AudioSource music = UnityEngine.Object.FindObjectOfType<MenuAudioControl>().GetComponent<AudioSource>();
			Assert.True(music.mute);

			Harness.Click("ButtonSettings");
			Harness.Wait(1f);
			// Tapping MenuMusicOff is expected to turn menu music on and unmute the source, and
			// MenuMusicOn to turn it off and mute it again.
			Tap("MenuMusicOff");
			Assert.True(gSys.Info.MenuMusic);
			Assert.False(music.mute);
			Tap("MenuMusicOn");
			Assert.False(gSys.Info.MenuMusic);
			Assert.True(music.mute);
			Tap("GameMusicOff");
			Tap("QualityHighOff");
			// the quality switches are a pair: tapping the one that is on leaves it on
			Tap("QualityHigh");
			Tap("SteerWheelOff");
			Assert.True(gSys.Info.GameMusic);
			Assert.True(gSys.Info.Quality);
			// After SteerWheelOff, Steering is expected to read 2.
			Assert.Equal(2, gSys.Info.Steering);

			// closing after a change goes through the loader, which applies the quality level
			Harness.Click("ButtonClose");
			// 0.2 s is enough to reach the loader but not to leave it, so quality level 1 is
			// checked while the loader is still running. Four more seconds bring the menu back.
			Harness.Wait(0.2f);
			Assert.Equal("Loader", Harness.Scene);
			Assert.Equal(1, QualitySettings.GetQualityLevel());
			Harness.Wait(4f);
			Assert.Equal("Menu_Main", Harness.Scene);
		}

		[Fact]
		public void CreditsShowBalanceAndBackReturnsToMainMenu()
		{
			Harness.StartAt("Menu_Main");
			// 12500 credits are expected to show as "12.500", with a dot between the thousands.
			gPlayer.MoneyAdd(12500);
			Harness.Click("ButtonAbout");
			Harness.Wait(4f);
			Assert.Equal("Menu_Credits", Harness.Scene);
			// The extra 1.5 s lets the credits scene fill its fields after the load.
			Harness.Wait(1.5f);
			Assert.Equal("12.500", Harness.Text("MoneyField"));
			Assert.StartsWith("SEAT: ", Harness.Text("SeatingField"));
			Harness.Click("ButtonBack");
			Harness.Wait(4f);
			Assert.Equal("Menu_Main", Harness.Scene);
		}

		[Fact]
		public void StatisticsShowStoredValuesAndScrollWithinRange()
		{
			Harness.FreshStore();
			// These values are set before the scene starts, so the list reads them when it builds.
			// 3725 s is 3600 + 120 + 5, shown as "1h 2m 5s"; 1234567 shows as "1.234.567".
			gPlayer.Statistics.BestScore = 4321;
			gPlayer.Statistics.BestTime = 3725;
			gPlayer.Statistics.FrBestDistance = 850;
			gPlayer.Statistics.TotalTries = 12;
			gPlayer.Statistics.TotalScore = 1234567;
			gPlayer.Statistics.TotalMissionEarnings = 25000;
			PlayerLoop.Start("Menu_Statistics");
			Harness.Wait(0.5f);
			string[] rows = Rows();
			// There are 15 rows in all, and the checked indices fix where each caption sits in the
			// list.
			Assert.Equal(15, rows.Length);
			Assert.Equal("BEST SCORE: 4321", rows[0]);
			Assert.Equal("LONGEST RUN: 1h 2m 5s", rows[1]);
			Assert.Equal("LONGEST DISTANCE: 850m", rows[6]);
			Assert.Equal("ENDLESS MODE PLAYED: 12x", rows[10]);
			Assert.Equal("TOTAL SCORE: 1.234.567", rows[12]);
			Assert.Equal("EARNINGS (MISSIONS): 25.000 Credits", rows[14]);

			// dragging up far moves the list until its last row is in view, and no further
			Input.PointerDown(new Vector2(640f, 100f));
			// Sixty moves of 20 px drag the pointer from y 100 to 1300, far more than the list
			// needs. This tests the clamp: the field_empty clone must settle at world y 0.1, to
			// three places.
			for (int i = 1; i <= 60; i++) { Input.PointerMove(new Vector2(640f, 100f + 20f * i)); PlayerLoop.Frame(); }
			Input.PointerUp();
			Harness.Wait(1f);
			Transform last = GameObject.Find("field_empty(Clone)").transform;
			Assert.Equal(0.1f, last.position.y, 3);
			Assert.Equal("Menu_Statistics", Harness.Scene);
		}

		/// <summary>
		/// Runs once per button and checks both the loader's target scene and the caption shown
		/// while loading.
		/// </summary>
		[Theory]
		[InlineData("ButtonEndless", "CC_Endless", "CENTRAL CITY - ENDLESS")]
		[InlineData("ButtonMissions", "Menu_Missions", "MISSION BROWSER")]
		[InlineData("ButtonFreeRide", "CC_Endless_Free", "CENTRAL CITY - FREE RIDE")]
		public void ModeDialogChoiceAsksLoaderForItsScene(string button, string scene, string caption)
		{
			Harness.StartAt("Menu_Main");
			Harness.Click("ButtonStart");
			Harness.Wait(1f);
			// The dialog is expected to show the earnings tip before any mode is chosen.
			Assert.StartsWith("ADVANCED MODE EARNINGS +", Harness.Text("TipEarningsText"));
			Harness.Click(button);
			Harness.Wait(0.2f);
			Assert.Equal("Loader", Harness.Scene);
			Assert.Equal(scene, gSys.LoadInfo.Scene);
			Assert.Equal(caption, Harness.Text("LevelNameField"));
		}

		[Fact]
		public void ModeDialogClosesAndMenuTakesClicksAgain()
		{
			Harness.StartAt("Menu_Main");
			// a long press is no click
			Commands.Press("ButtonStart");
			Harness.Wait(1f);
			Commands.Execute("release");
			Harness.Wait(0.2f);
			Assert.Null(GameObject.Find("ModeDialog(Clone)"));
			Harness.Click("ButtonStart");
			Harness.Wait(1f);
			Harness.Click("ButtonClose");
			Harness.Wait(0.2f);
			Assert.Null(GameObject.Find("ModeDialog(Clone)"));
			// Reaching the loader within 0.1 s shows that the menu buttons take clicks again once
			// the dialog is gone.
			Harness.Click("ButtonStatistics");
			Harness.Wait(0.1f);
			Assert.Equal("Loader", Harness.Scene);
		}

		[Fact]
		public void MoreGamesOpensBackLinkAndEscapeQuits()
		{
			Harness.StartAt("Menu_Main");
			// BackLink is set only around the click and is reset right after it, before any assert
			// can fail.
			gSys.Info.BackLink = 2;
			string printed = Output(() => Harness.Click("ButtonMoreGames"));
			gSys.Info.BackLink = 0;
			Assert.Contains("slideme.org", printed);
			Commands.Execute("key Escape");
			// Escape on the main menu is expected to raise PlayerLoop.QuitRequested.
			Assert.True(PlayerLoop.QuitRequested);
		}
	}
}
