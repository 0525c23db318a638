/*
 * Plays the endless and free-ride scenes through the harness to check pausing, leaving a run,
 * camera views, blinkers, music and the speed level. Most tests begin with StartRun, which loads a
 * scene and waits until its controls respond. They then press buttons, send keys, taps or tilt
 * commands, and move time on frame by frame. PauseMission turns the endless scene into a mission
 * run: it writes slot 2, points gSys.Cached at that slot and switches GamePlayHandler's GameType
 * before Escape, so the mission pause menu opens. RunUntil and the frame loops step
 * PlayerLoop.Frame by PlayerLoop.FrameTime, so a condition can be watched over a span of game
 * time.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RunTests
	{
		/// <summary>
		/// Looked up again on each use, so it follows a reloaded scene.
		/// </summary>
		static Transform Car { get { return GameObject.Find("Player/Car").transform; } }

		static CameraController.ViewModes View { get { return Object.FindObjectOfType<CameraController>().ViewMode; } }

		/// <summary>Runs frames until the scene is the given one; false after the time is up.</summary>
		static bool RunUntil(string scene, float seconds)
		{
			// The scene is checked before the first frame, so if it is already current the method
			// returns true at once. Otherwise frames run until the scene matches or the summed
			// frame time reaches the limit.
			for (float t = 0f; t < seconds && Harness.Scene != scene; t += PlayerLoop.FrameTime) PlayerLoop.Frame();
			return Harness.Scene == scene;
		}

		/// <summary>A free-ride run under way, its controls faded in.</summary>
		static void StartRun(string scene = "CC_Endless")
		{
			Harness.StartAt(scene);
			Harness.Wait(1.5f);
		}

		/// <summary>Taps the centre of a rect given in GUI pixels (top-left origin).</summary>
		static void TapGui(Rect r)
		{
			// GUI rects count y from the top while taps count from the bottom, so y is flipped: on
			// a 720 px high screen, a centre at 100 is tapped at 620. Invariant culture keeps a
			// decimal point in the command text.
			Commands.Execute(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", r.center.x, Screen.height - r.center.y));
		}

		/// <summary>Turns the running endless scene into a mission run on slot 2 and opens its pause menu.</summary>
		static void PauseMission()
		{
			StartRun();
			// The slot must hold a mission before the pause menu can quit or restart it.
			gMissionReg.SaveMissionAtSlot(2, 5, CarCategory.Common, CarName.Civic86, 0);
			gSys.Cached.Slot = 2;
			Object.FindObjectOfType<GamePlayHandler>().GameType = GamePlayHandler.GameTypes.Mission;
			Commands.Execute("key Escape");
			Harness.Wait(1.5f);
			Assert.NotNull(GameObject.Find("PauseMission(Clone)"));
		}

		[Fact]
		public void PauseStopsTheRunsTimeAndResumeLetsItRunOn()
		{
			StartRun();
			Commands.Press("ButtonThrottle");
			Harness.Wait(3f);
			Commands.Execute("release");
			Commands.Execute("key Escape");
			Harness.Wait(1.5f);
			// With a time scale of 0, neither the car's position nor the distance text may change
			// during the following 3 s wait.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(0f, AudioListener.volume);
			Vector3 at = Car.position;
			string km = Harness.Text("Distance");
			Harness.Wait(3f);
			Assert.Equal(at, Car.position);
			Assert.Equal(km, Harness.Text("Distance"));

			// Resuming must set the time scale and listener volume back to 1. The car, throttled
			// before the pause, must roll on to between 1 and 100 units from where it stopped.
			Harness.Click("ButtonResume");
			Harness.Wait(1.5f);
			Assert.Null(GameObject.Find("PauseEndless(Clone)"));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(1f, AudioListener.volume);
			// the car rolls on from where it stopped
			Assert.InRange(Vector3.Distance(at, Car.position), 1f, 100f);
		}

		[Fact]
		public void ExitFromTheEndlessPauseMenuCountsTheRunSoFar()
		{
			StartRun();
			Commands.Press("ButtonThrottle");
			Harness.Wait(10f);
			Commands.Execute("release");
			Commands.Execute("key Escape");
			Harness.Wait(1.5f);
			string points = Harness.Text("Points");
			// Ten seconds of throttle must have scored points, and the endless pause menu has no
			// restart button.
			Assert.NotEqual("0", points);
			Assert.Null(Commands.FindButton("ButtonRestart"));
			Harness.Click("ButtonExit");
			Assert.True(RunUntil("Menu_Count_Endless", 10f));
			Harness.Wait(0.1f);
			// The points seen in the pause menu must match the points counted on the result scene.
			Assert.Equal(points, Harness.Text("digPoints"));
		}

		[Fact]
		public void QuittingAMissionFromItsPauseMenuMarksItsSlotFailed()
		{
			PauseMission();
			Harness.Click("ButtonExit");
			Harness.Wait(0.2f);
			Assert.Equal("Do you want to quit the mission?", Harness.Text("Caption"));
			// stay closes the dialog and keeps the mission
			Harness.Click("Cancel");
			Harness.Wait(0.2f);
			Assert.Null(GameObject.Find("MissionQuitDialog(Clone)"));
			// State 0 means not done; Cancel in the quit dialog keeps the mission in that state.
			Assert.Equal(0, gMissionReg.ReadSlotDoneState(2));

			Harness.Click("ButtonExit");
			Harness.Wait(0.2f);
			Harness.Click("Quit");
			Harness.Wait(0.1f);
			// Quitting writes 1, the same value that SaveMissionAtSlotAsDone(slot, false) gives in
			// SaveDataTests. The time scale is back at 1 once the main menu is reached.
			Assert.Equal(1, gMissionReg.ReadSlotDoneState(2));
			Assert.True(RunUntil("Menu_Main", 10f));
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void RestartFromTheMissionPauseMenuReloadsTheRunThroughTheLoader()
		{
			PauseMission();
			Harness.Click("ButtonRestart");
			// The loader must appear within one second, and the run scene must follow within ten.
			Assert.True(RunUntil("Loader", 1f));
			Assert.True(RunUntil("CC_Endless", 10f));
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void CameraButtonCyclesTheViewsReversingLooksBackAndAWreckHoldsAStaticView()
		{
			StartRun();
			// The camera button cycles Far, Near, Wide and back to Far.
			Assert.Equal(CameraController.ViewModes.Far, View);
			Harness.Click("ButtonCam");
			Assert.Equal(CameraController.ViewModes.Near, View);
			Harness.Click("ButtonCam");
			Assert.Equal(CameraController.ViewModes.Wide, View);
			Harness.Click("ButtonCam");
			Assert.Equal(CameraController.ViewModes.Far, View);

			Commands.Press("ButtonReverse");
			Harness.Wait(1f);
			// Holding reverse switches to the Reverse view, and driving forward for 3 s brings
			// back Far.
			Assert.Equal(CameraController.ViewModes.Reverse, View);
			Commands.Execute("release");
			Commands.Press("ButtonThrottle");
			Harness.Wait(3f);
			Assert.Equal(CameraController.ViewModes.Far, View);

			// a timed static shot gives the view back when it ends, and its drift ends with it
			CameraController cam = Object.FindObjectOfType<CameraController>();
			// Sets up a 1 s static shot from a point above and beside the car. After 0.5 s it must
			// be active; after 4 s in total the view must be Far again, with the field of view
			// back at 35.
			cam.switchToStatic(Car.position + new Vector3(2f, 6f, 2f), Vector3.zero, true, 1f);
			Harness.Wait(0.5f);
			Assert.Equal(CameraController.ViewModes.Static, View);
			Harness.Wait(3.5f);
			Assert.Equal(CameraController.ViewModes.Far, View);
			Assert.Equal(35f, cam.GetComponent<Camera>().fieldOfView, 1);

			// Damage of 1000 must leave the view in Static.
			Car.GetComponent<CarBehavior>().incomingDamage = 1000;
			Harness.Wait(0.5f);
			Assert.Equal(CameraController.ViewModes.Static, View);
		}

		[Fact]
		public void TappingTheLeftBlinkerBlinksUntilSteeringBack()
		{
			StartRun();
			Tachometer tacho = Object.FindObjectOfType<Tachometer>();
			GameObject lamp = GameObject.Find("Player/Car/BlinkerLeft");
			TapGui(tacho.leftRect);
			bool seen = false;
			for (float t = 0f; t < 1f; t += PlayerLoop.FrameTime)
			{
				PlayerLoop.Frame();
				// The lamp blinks, so a single frame might catch it off. The |= records whether
				// the indicator and the lamp were both on in any frame of that second.
				seen |= tacho.BlinkLeft.enabled && lamp.GetComponent<Renderer>().enabled;
			}
			Assert.True(seen);
			Assert.False(tacho.BlinkRight.enabled);

			// Tilting left for a second and then back to level is expected to cancel the blinker.
			// In every frame of the following second, both the indicator and the lamp must be off.
			Commands.Execute("tilt -0.6");
			Harness.Wait(1f);
			Commands.Execute("tilt 0");
			Harness.Wait(1f);
			for (float t = 0f; t < 1f; t += PlayerLoop.FrameTime)
			{
				PlayerLoop.Frame();
				Assert.False(tacho.BlinkLeft.enabled || lamp.GetComponent<Renderer>().enabled);
			}
		}

		[Fact]
		public void MusicMixesPlayOnlyWhenGameMusicIsOn()
		{
			// Runs with game music off and then on, each time on a fresh store with a 55 s wait.
			// The mix must play with some volume only in the second run, which is the one left
			// loaded for the dip check below.
			for (int on = 0; on < 2; on++)
			{
				Harness.FreshStore();
				gSys.Info.GameMusic = on == 1;
				PlayerLoop.Start("CC_Endless_Free");
				Harness.Wait(55f);
				AudioSource mix = Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.name == "city_mix(Clone)");
				Assert.Equal(on == 1, mix != null && mix.isPlaying && mix.volume > 0f);
			}
			// a dip takes the playing mix down to 0.4 of its volume, and it comes back up from there
			AudioSource playing = Object.FindObjectsOfType<AudioSource>().First(a => a.name == "city_mix(Clone)");
			float full = playing.volume, lowest = full;
			// After dampVolumeNow(0.1f), the lowest volume over 2 s must be 39 to 45 % of full,
			// and by the end of those 2 s the volume must be back at full.
			Object.FindObjectOfType<GameMusicControl>().dampVolumeNow(0.1f);
			for (float t = 0f; t < 2f; t += PlayerLoop.FrameTime)
			{
				PlayerLoop.Frame();
				lowest = Mathf.Min(lowest, playing.volume);
			}
			Assert.InRange(lowest / full, 0.39f, 0.45f);
			Assert.Equal(full, playing.volume, 3);
		}

		[Fact]
		public void SpeedLevelFallsBackToLevelZeroWithItsShareOfTheFirstLevelShown()
		{
			StartRun();
			Commands.Press("ButtonThrottle");
			Harness.Wait(6f);
			Assert.NotEqual("Lv. 0", Harness.Text("LevelSpeed"));
			// coasting loses points until the first level is left
			Commands.Execute("release");
			// Polls every frame for up to 60 s until the label reads "Lv. 0".
			for (float t = 0f; t < 60f && Harness.Text("LevelSpeed") != "Lv. 0"; t += PlayerLoop.FrameTime) PlayerLoop.Frame();
			Assert.Equal("Lv. 0", Harness.Text("LevelSpeed"));
			// level 0 runs from nothing to 250 points, so under 125 the bar still shows their share
			Harness.Wait(10f);
			Pointometer meter = Object.FindObjectOfType<Pointometer>();
			// The bar width divided by the base width must lie between 0.1 and 0.5; the upper
			// bound is 125 of 250 points, which is 0.5.
			Assert.InRange(meter.BarSpeed.pixelInset.width / meter.PointBase.pixelInset.width, 0.1f, 0.5f);
		}
	}
}
