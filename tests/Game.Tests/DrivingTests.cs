/*
 * Plays the game end to end through its scenes: a fresh store, runs driven by simulated presses
 * and tilt, and the count screen that pays a finished run. Frames advance only through
 * Harness.Wait, PlayerLoop.Frame or RunUntil, and HUD values are read back as strings with
 * Harness.Text. CountScreen skips the driving by writing a finished run's encrypted values into
 * gSys.Cached and starting the count scene directly. Number turns displayed figures that use '.'
 * as a thousands separator into plain numbers.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DrivingTests
	{
		/// <summary>
		/// Looks the car up by its path under Player on every use, so it always reads the car of
		/// the scene that is current.
		/// </summary>
		static Transform Car { get { return GameObject.Find("Player/Car").transform; } }

		/// <summary>
		/// Every '.' is dropped before parsing, which suits figures shown with '.' between
		/// thousands: "2.345" gives 2345.
		/// </summary>
		static float Number(string name) { return float.Parse(Harness.Text(name).Replace(".", ""), System.Globalization.CultureInfo.InvariantCulture); }

		/// <summary>Runs frames until the scene is the given one; false after the time is up.</summary>
		static bool RunUntil(string scene, float seconds)
		{
			// Stops as soon as the scene matches and runs no frame at all if it already does; the
			// final check also gives true when the scene arrives on the last frame.
			for (float t = 0f; t < seconds && Harness.Scene != scene; t += PlayerLoop.FrameTime) PlayerLoop.Frame();
			return Harness.Scene == scene;
		}

		static void CountScreen(int points, int time, int distance, bool free)
		{
			// The count scene reads these values from the cache in encrypted form, so they are
			// stored through gEncrypt.EncryptINT and not as plain numbers.
			gSys.Cached.Points = gEncrypt.EncryptINT(points);
			gSys.Cached.Time = gEncrypt.EncryptINT(time);
			gSys.Cached.Distance = gEncrypt.EncryptINT(distance);
			gSys.Cached.EndlessFR = free;
			PlayerLoop.Start("Menu_Count_Endless");
			// The 8 s wait passes before the caller reads any of the count screen's figures.
			Harness.Wait(8f);
		}

		[Fact]
		public void EndlessRunWithThrottleHeldEndsOnEmptyFuelAndCountsThatRun()
		{
			Harness.FreshStore();
			gPlayer.setCarOwned(CarName.Civic86);
			gPlayer.SetCarSeat(CarName.Civic86);
			PlayerLoop.Start("Menu_Main");
			Harness.Wait(1f);
			Harness.Click("ButtonStart");
			Harness.Wait(1f);
			Harness.Click("ButtonEndless");
			Assert.True(RunUntil("CC_Endless", 10f));
			float start = Time.time, end = 0f;
			Harness.Wait(2f);
			Assert.Equal("80.0", Harness.Text("Fuel"));
			// Reaching the endless scene counts as one try for a fresh store.
			Assert.Equal(1, gPlayer.Statistics.TotalTries);

			Commands.Press("ButtonThrottle");
			Harness.Wait(20f);
			// the speed settles just above the car's limit of 120
			Assert.InRange(Number("Speed"), 120f, 130f);
			// A sideways tilt of 0.4 steers; the range 10 to 350 accepts a turn of more than 10
			// degrees either way from straight ahead.
			Input.acceleration = new Vector3(0.4f, 0f, 0f);
			Harness.Wait(3f);
			Assert.InRange(Car.eulerAngles.y, 10f, 350f);
			Input.acceleration = Vector3.zero;

			string points = null, km = null, fuel = null;
			// HUD values are sampled before each frame, so once the scene changes the variables
			// hold the last values shown in CC_Endless; the 1000 s cap keeps the loop from running
			// forever if the fuel never runs out.
			while (Harness.Scene == "CC_Endless" && Time.time - start < 1000f)
			{
				points = Harness.Text("Points");
				km = Harness.Text("Distance");
				fuel = Harness.Text("Fuel");
				end = Time.time;
				PlayerLoop.Frame();
			}
			Assert.Equal("0.0", fuel);
			Assert.True(RunUntil("Menu_Count_Endless", 10f));
			Assert.Equal(points, Harness.Text("digPoints"));
			// digDistance shows metres with '.' between thousands, so "2.345" becomes 2345 / 1000
			// = 2.345 km, compared with the HUD's km figure to two decimals.
			Assert.Equal(float.Parse(km, System.Globalization.CultureInfo.InvariantCulture), Number("digDistance") / 1000f, 2);
			// The counted time may be shorter than the measured span by up to 20 s, but never
			// longer.
			Assert.InRange(Number("digTime"), end - start - 20f, end - start);
		}

		[Fact]
		public void CountScreenPaysEarningsWithBonusesAndVideoOnMenu()
		{
			Harness.FreshStore();
			gPlayer.setCarOwned(CarName.Civic86);
			gSkillReg.SetSkillLevel(SkillNames.Bargainer, 5);
			// Worked through: 70 × 1.2 = 84, plus 160 and 320 makes 564, and 564 × 1.015 ≈ 572.
			CountScreen(1000, 100, 2000, false);
			// 70 for points plus 20% bargainer, 160 for time, 320 for distance, 1.5% owner's benefit for one car
			Assert.Equal("572", Harness.Text("digEarnings"));
			Assert.Equal(1000, gPlayer.Statistics.BestScore);
			Assert.Equal(2000, gPlayer.Statistics.BestDistance);
			// Worked through: 25% plus 1% for the one car owned is a factor of 1.26, and 572 ×
			// 1.26 ≈ 721, the amount the menu button pays and keeps as best earnings.
			Harness.Click("ButtonVAd");
			Harness.Wait(3f);
			// the video adds 25% plus 1% per car owned
			Assert.Equal("721", Harness.Text("digEarnings"));
			int credits = gPlayer.Current.Credits;
			Harness.Click("ButtonMenu");
			Assert.Equal(credits + 721, gPlayer.Current.Credits);
			Assert.Equal(721, gPlayer.Statistics.BestEarnings);
			Assert.True(RunUntil("Menu_Main", 10f));
		}

		[Fact]
		public void FreeRideCountPaysItsOwnRatesAndRetriesFreeRide()
		{
			Harness.FreshStore();
			// Worked through: 70 for 1000 points, 1.12 × 100 = 112 for time and 0.12 × 2000 = 240
			// for distance make 422.
			CountScreen(1000, 100, 2000, true);
			// free ride pays 1.12 per second and 0.12 per metre
			Assert.Equal("422", Harness.Text("digEarnings"));
			Assert.Equal(1000, gPlayer.Statistics.FrBestScore);
			Assert.Equal(0, gPlayer.Statistics.BestScore);
			// The credits are paid out when Retry is clicked, which then opens free ride again.
			Harness.Click("ButtonRetry");
			Assert.Equal(422, gPlayer.Current.Credits);
			Assert.Equal(422, gPlayer.Statistics.FrBestEarnings);
			Assert.True(RunUntil("CC_Endless_Free", 10f));
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		public void ThrottleStaysHeldWhileTheArrowsOrTheWheelSteer(int steering)
		{
			Harness.FreshStore();
			// The inline data picks steering mode 1 (arrow buttons) or 2 (on-screen wheel).
			gSys.Info.Steering = steering;
			PlayerLoop.Start("CC_Endless_Free");
			Harness.Wait(2f);
			Commands.Press("ButtonThrottle");
			Harness.Wait(5f);
			float speed = Number("Speed");
			if (steering == 1) Commands.Execute("press ArrowLeft");
			else
			{
				// a second finger grabs the wheel left of its centre and turns it clockwise
				Vector2 c = Object.FindObjectOfType<MobileCarController>().Wheel.texCenter;
				// Measured from the wheel centre, the finger moves from (-30, 30) at about 135
				// degrees to (10, 45) at about 77 and then (45, 10) at about 13, so the angle
				// falls, a clockwise turn with y pointing up.
				Commands.Execute(string.Format(CultureInfo.InvariantCulture, "press {0} {1}", c.x - 30f, c.y + 30f));
				Commands.Execute(string.Format(CultureInfo.InvariantCulture, "move {0} {1}", c.x + 10f, c.y + 45f));
				Commands.Execute(string.Format(CultureInfo.InvariantCulture, "move {0} {1}", c.x + 45f, c.y + 10f));
			}
			Harness.Wait(3f);
			// the throttle's finger still pushes the car on while the other steers it, left or right
			Assert.True(Number("Speed") > speed + 10f);
			// Arrows to the left must leave the yaw between 180 and 350, and the clockwise wheel
			// between 10 and 180.
			if (steering == 1) Assert.InRange(Car.eulerAngles.y, 180f, 350f);
			else Assert.InRange(Car.eulerAngles.y, 10f, 180f);
		}

		[Fact]
		public void HitThatEmptiesArmourEndsFreeRide()
		{
			Harness.StartAt("CC_Endless_Free");
			Harness.Wait(2f);
			Commands.Press("ButtonThrottle");
			string fuel = Harness.Text("Fuel");
			Harness.Wait(10f);
			// Ten seconds with the throttle held must not use fuel in free ride.
			Assert.Equal(fuel, Harness.Text("Fuel"));
			Assert.True(Number("Life") > 0f);

			// The collision is built by hand and sent with SendMessage, so the car's handler runs
			// without any physics contact; its one contact pairs the wall's box collider with the
			// car's.
			GameObject wall = new GameObject("wall", typeof(BoxCollider));
			Collision hit = new Collision {
				relativeVelocity = new Vector3(0f, 0f, -600f),
				contacts = new[] { new ContactPoint { point = Car.position, otherCollider = wall.GetComponent<BoxCollider>(), thisCollider = Car.GetComponentInChildren<BoxCollider>() } }
			};
			Car.gameObject.SendMessage("OnCollisionEnter", hit);
			Harness.Wait(0.2f);
			// A head-on relative speed of 600 is expected to cost 300 durability, shown as
			// floating text, and to empty the armour.
			Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "-300 Durability");
			Assert.Equal("0", Harness.Text("Life"));
			Assert.True(RunUntil("Menu_Count_Endless", 20f));
			// The count screen must know the run was free ride and show CaptionF in place of
			// Caption.
			Assert.True(gSys.Cached.EndlessFR);
			Assert.Null(GameObject.Find("Caption"));
			Assert.NotNull(GameObject.Find("CaptionF"));
		}
	}
}
