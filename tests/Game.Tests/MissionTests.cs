using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Missions: the levels are not in this build, so each test builds its small level in code, the
	/// way a mission scene joins the Supervisor, the Mission object and the zones.
	/// </summary>
	public class MissionTests
	{
		static Transform Car { get { return GameObject.Find("Player/Car").transform; } }

		/// <summary>Every slot holds the pizza mission 8 (main 1500, optionals 750 + 750); the first car is owned and seated.</summary>
		static void Prepare()
		{
			Harness.FreshStore();
			gPlayer.setCarOwned(CarName.Civic86);
			gPlayer.SetCarSeat(CarName.Civic86);
			for (int i = 0; i < gMissionReg.TotalMissionCount; i++) gMissionReg.SaveMissionAtSlot(i, 8, CarCategory.Common, CarName.Civic86, 0);
			gMissionReg.SetGenerateStamp();
		}

		/// <summary>Plays the top row of the mission browser: its rewards are cached and the loader is asked for the level.</summary>
		static void Play()
		{
			PlayerLoop.Start("Menu_Missions");
			Harness.Wait(0.5f);
			Commands.Execute("tap 640 486");
			Harness.Wait(1.5f);
			Harness.Click("Play");
			Harness.Wait(0.2f);
		}

		/// <summary>A level object built asleep, set up, then woken as a scene load does.</summary>
		static GameObject Build(string name, System.Action<GameObject> set)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			set(go);
			go.SetActive(true);
			return go;
		}

		/// <summary>
		/// The level the browser asked for: the engine finds no such scene and leaves the world empty,
		/// and the test builds the frame every mission level has: start spot, camera, dashboard,
		/// music, sky and the Supervisor.
		/// </summary>
		static GamePlayHandler Level()
		{
			PlayerLoop.Start(gSys.LoadInfo.Scene);
			new GameObject("_startPos");
			Build("cam", g => { g.AddComponent<Camera>(); g.AddComponent<AudioReverbFilter>(); g.AddComponent<CameraController>(); });
			// dashboard and sky with blank art
			Object.Instantiate(Resources.Load<Tachometer>("Tachometer"));
			Object.Instantiate(Resources.Load<Environment>("Environment"));
			Build("GameMusicControl", g => g.AddComponent<GameMusicControl>());
			return Build("Supervisor", g => {
				GamePlayHandler gp = g.AddComponent<GamePlayHandler>();
				gp.GameType = GamePlayHandler.GameTypes.Mission;
				gp.Messages.Font = new Font();
				gp.Messages.AnimDamage = gp.Messages.AnimRegular = gp.Messages.AnimCritical = new AnimationClip { length = 1f };
			}).GetComponent<GamePlayHandler>();
		}

		/// <summary>A zone on the road ahead of the start (the car drives along +z).</summary>
		static PlayerTriggerCheck Zone(string name, float z, float depth)
		{
			PlayerTriggerCheck zone = new GameObject(name).AddComponent<PlayerTriggerCheck>();
			zone.transform.position = new Vector3(0f, 0f, z);
			zone.TriggerSize = new Vector2(8f, depth);
			return zone;
		}

		static Objective Goal(GameObject on, Objective.ObjectiveTypes type, params PlayerTriggerCheck[] zones)
		{
			Objective o = on.AddComponent<Objective>();
			o.Type = type;
			o.Zones = zones;
			return o;
		}

		static Optionals Option(GameObject on, Optionals.OptionalTypes type)
		{
			Optionals o = on.AddComponent<Optionals>();
			o.Type = type;
			return o;
		}

		/// <summary>The Mission object with its three panels; the caller adds objectives and optionals before it wakes.</summary>
		static MissionHandler Mission(System.Action<GameObject, MissionHandler.MissionData> build)
		{
			return Build("Mission", m => {
				MissionHandler mh = m.AddComponent<MissionHandler>();
				foreach (var p in new[] { new { f = mh.FieldObjective, n = "Objective", y = 0.95f }, new { f = mh.FieldCondition, n = "Condition", y = 0.8f }, new { f = mh.FieldOptional, n = "Optional", y = 0.75f } })
				{
					p.f.Mover = new GameObject(p.n).transform;
					p.f.Mover.parent = m.transform;
					p.f.Origine = new Vector2(0.03f, p.y);
				}
				mh.EmptyFieldSmall = Resources.Load<TaskDescriptionField>("UI/Mission/TaskFieldSmall");
				mh.EmptyFieldExt = Resources.Load<TaskDescriptionField>("UI/Mission/TaskFieldExt");
				build(m, mh.Mission);
			}).GetComponent<MissionHandler>();
		}

		/// <summary>The newest field of a panel ("Objective", "Condition"), or the optional field at that row.</summary>
		static TaskDescriptionField Field(string panel, int row = -1)
		{
			TaskDescriptionField[] all = GameObject.Find("Mission/" + panel).GetComponentsInChildren<TaskDescriptionField>();
			return row < 0 ? all.Last() : all[row];
		}

		static bool Shown(string name) { return GameObject.Find(name + "(Clone)") != null; }

		/// <summary>Runs frames until the scene is the given one; false after the time is up.</summary>
		static bool RunUntil(string scene, float seconds)
		{
			for (float t = 0f; t < seconds && Harness.Scene != scene; t += PlayerLoop.FrameTime) PlayerLoop.Frame();
			return Harness.Scene == scene;
		}

		/// <summary>Throttle for the given time, then the brake held.</summary>
		static void Drive(float seconds)
		{
			Commands.Press("ButtonThrottle");
			Harness.Wait(seconds);
			Commands.Execute("release");
			Commands.Press("ButtonBrake");
		}

		[Fact]
		public void ObjectivesRunInOrderAndTheParkingZoneIsDoneAfterItsTime()
		{
			Prepare();
			Play();
			GamePlayHandler gp = Level();
			PlayerTriggerCheck pickup = Zone("Pickup", 8f, 4f), drop = Zone("Drop", 30f, 20f);
			pickup.FinishHint = NaviPoint.Directions.TurnRight;
			NaviPoint turn = Build("Turn", g => g.AddComponent<NaviPoint>().TriggerSize = new Vector2(8f, 4f)).GetComponent<NaviPoint>();
			turn.transform.position = new Vector3(0f, 0f, 13f);
			turn.Direction = NaviPoint.Directions.TurnLeft;
			Mission((m, d) => {
				d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.CollectOnce, pickup), Goal(m, Objective.ObjectiveTypes.ParkingOnce, drop) };
				d.Objectives[0].DescriptionEN = "Pick up the pizza.";
				d.Objectives[1].DescriptionEN = "Deliver the pizza.";
			});
			Harness.Wait(1f);
			Assert.Equal("Pick up the pizza.", Field("Objective").Description.text);
			Assert.Equal("0/1", Field("Objective").Value.text);
			// each zone shows the mission's icon, its border and the parking block
			Assert.NotNull(pickup.transform.Find("icon_pizza(Clone)"));
			Assert.NotNull(drop.transform.Find("border_parking(Clone)"));
			Assert.NotNull(drop.transform.Find("BlockParking(Clone)"));
			Harness.Wait(0.6f);
			Assert.True(Shown("hint_straight"));

			Drive(2.5f);
			Assert.True(Shown("hint_left"));
			Assert.Null(pickup.transform.Find("icon_pizza(Clone)"));
			Harness.Wait(0.5f);
			Assert.True(Shown("hint_right"));
			Assert.Equal("Deliver the pizza.", Field("Objective").Description.text);
			Harness.Wait(2f);
			Assert.Equal(0f, gp.pKmh);
			Assert.StartsWith("Park for: ", Field("Objective").Value.text);
			Harness.Wait(2.5f);
			Assert.Equal("DONE", Field("Objective").Value.text);
			int distance = Mathf.FloorToInt(Car.position.z);
			Assert.True(RunUntil("Menu_Count_Missions", 10f));
			Assert.Equal(distance, gPlayer.Statistics.TotalDistanceDriven);
			Assert.InRange(gPlayer.Statistics.TotalTimeDriven, 1, 3);
		}

		[Fact]
		public void BrokenConditionShowsItsBarAndFailsTheMission()
		{
			Prepare();
			Play();
			GamePlayHandler gp = Level();
			Mission((m, d) => {
				d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.CollectOnce, Zone("Drop", 500f, 4f)) };
				d.Objectives[0].Condition = Objective.ConditionTypes.SlowerAs;
				d.Objectives[0].SlowerAsKmh = 30f;
				d.Optional = new[] { Option(m, Optionals.OptionalTypes.Timer) };
			});
			Harness.Wait(1.5f);
			Assert.Equal("Stay within the below\n speed limit.", Field("Condition").Description.text);
			Assert.Equal("Slower as: 30 kmh", Field("Condition").Value.text);
			Commands.Press("ButtonThrottle");
			Harness.Wait(4f);
			// above the limit for more than two seconds: the bar fills toward its warning colour
			Assert.False(gp.TryFailed);
			Assert.True(Field("Condition").Frame.color.a > 0.2f);
			Harness.Wait(3f);
			Assert.True(gp.TryFailed);
			Assert.Equal(Color.red, Field("Condition").Value.color);
			Assert.Equal(Color.red, Field("Optional", 0).Value.color);
			Harness.Wait(4f);
			Assert.True(gp.Paused);
			Assert.False(gp.TrySucceed);
			Assert.NotNull(GameObject.Find("Mission"));
		}

		[Fact]
		public void ChainTimerOfAPointsGoalGivesLaterLegsTheirZonesTime()
		{
			Prepare();
			Play();
			Level();
			PlayerTriggerCheck gate = Zone("Gate", 10f, 4f), far = Zone("Far", 500f, 4f);
			gate.TimeToPass = far.TimeToPass = 20f;
			Mission((m, d) => {
				d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.PointsDefault, gate, far) };
				d.Objectives[0].Condition = Objective.ConditionTypes.ChainTime;
				d.Objectives[0].ChainInitTime = 100f;
			});
			Harness.Wait(1.5f);
			Assert.InRange(float.Parse(Field("Condition").Value.text.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), 90f, 100f);
			Commands.Press("ButtonThrottle");
			Harness.Wait(3f);
			// past the first checkpoint the clock runs from the next zone's 20 s
			Assert.InRange(float.Parse(Field("Condition").Value.text.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), 10f, 20f);
		}

		[Fact]
		public void WreckedCarFailsTheParkingMission()
		{
			Prepare();
			Play();
			GamePlayHandler gp = Level();
			Mission((m, d) => d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.ParkingOnce, Zone("Drop", 60f, 10f)) });
			Harness.Wait(1.5f);
			Drive(2f);
			GameObject wall = new GameObject("wall", typeof(BoxCollider));
			Car.gameObject.SendMessage("OnCollisionEnter", new Collision {
				relativeVelocity = new Vector3(0f, 0f, -600f),
				contacts = new[] { new ContactPoint { point = Car.position, otherCollider = wall.GetComponent<BoxCollider>(), thisCollider = Car.GetComponentInChildren<BoxCollider>() } }
			});
			Harness.Wait(10f);
			Assert.False(gp.lifeOk);
			Assert.True(gp.Paused);
			Assert.False(gp.TrySucceed);
			Assert.Equal("0/1", Field("Objective").Value.text);
			Assert.True(gPlayer.Statistics.TotalDistanceDriven > 0);
			Assert.NotNull(GameObject.Find("Mission"));
		}

		[Fact]
		public void OptionalNotReachedIsShownFailedAndNotPaid()
		{
			Prepare();
			Play();
			GamePlayHandler gp = Level();
			Mission((m, d) => {
				d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.CollectOnce, Zone("Drop", 30f, 4f)) };
				d.Optional = new[] { Option(m, Optionals.OptionalTypes.SpeedLimit), Option(m, Optionals.OptionalTypes.ReachSpeedLimit) };
				d.Optional[1].SpeedLimit = 80f;
			});
			Harness.Wait(1.5f);
			Commands.Press("ButtonThrottle");
			Harness.Wait(1.5f);
			Assert.Equal("SPEED OK", Field("Optional", 0).Value.text);
			Assert.Equal("Reach and keep driving at \n80 kmh.", Field("Optional", 1).Description.text);
			Harness.Wait(2f);
			Assert.True(gp.TrySucceed);
			Harness.Wait(0.2f);
			Assert.Equal("SUCCESS", Field("Optional", 0).Value.text);
			Assert.Equal("FAILED", Field("Optional", 1).Value.text);
			Assert.True(RunUntil("Menu_Count_Missions", 10f));
			Assert.Equal("750", Harness.Text("digOptionals"));
		}

		[Fact]
		public void OptionalRowsStackBelowEachOtherByTheirHeights()
		{
			Prepare();
			Play();
			Level();
			Mission((m, d) => {
				d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.CollectOnce, Zone("Drop", 500f, 4f)) };
				d.Optional = new[] { Option(m, Optionals.OptionalTypes.SpeedLimit), Option(m, Optionals.OptionalTypes.ReachSpeedLimit), Option(m, Optionals.OptionalTypes.HighspeedOnce) };
			});
			Harness.Wait(3f);
			// a wide row is 0.135 high and a small one 0.12
			Assert.Equal(-0.03f, Field("Optional", 0).transform.localPosition.y, 3);
			Assert.Equal(-0.165f, Field("Optional", 1).transform.localPosition.y, 3);
			Assert.Equal(-0.285f, Field("Optional", 2).transform.localPosition.y, 3);
		}

		[Fact]
		public void PassingTheGateFastEnoughIsDoneAndTakesItsIcon()
		{
			Prepare();
			Play();
			Level();
			PlayerTriggerCheck gate = Zone("Gate", 40f, 4f);
			Mission((m, d) => {
				d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.Accelerate, gate) };
				d.Objectives[0].TargetSpeed = 0.2f;
			});
			Harness.Wait(1f);
			// this goal gives its gate the mission's icon and no border
			Assert.NotNull(gate.transform.Find("icon_pizza(Clone)"));
			Assert.DoesNotContain(gate.GetComponentsInChildren<Transform>(), child => child.name.StartsWith("border"));
			Commands.Press("ButtonThrottle");
			for (float t = 0f; t < 10f && Field("Objective").Value.text != "DONE"; t += PlayerLoop.FrameTime) PlayerLoop.Frame();
			Assert.Equal("DONE", Field("Objective").Value.text);
			Assert.Null(gate.transform.Find("icon_pizza(Clone)"));
		}

		[Fact]
		public void CountScreenPaysRewardOptionalsBonusCarAndSkillsAndMarksTheSlotDone()
		{
			Prepare();
			gSkillReg.SetSkillLevel(SkillNames.mPizza, 2);
			// as the browser and a won mission with the first optional done leave it; the seated car is the bonus car
			gSys.Cached.Slot = 2;
			gSys.Cached.MainReward = 1500;
			gSys.Cached.OptionalRewards = new[] { 750, 750, 0, 0, 0 };
			gSys.Cached.OptionalsDone = new[] { true, false, false, false, false };
			gSys.Cached.BonusCarsName = CarName.Civic86;
			gSys.Cached.RelatedSkill = SkillNames.mPizza;
			PlayerLoop.Start("Menu_Count_Missions");
			Harness.Wait(1f);
			Assert.Equal("750", Harness.Text("digOptionals"));
			Assert.Equal("3.000", Harness.Text("digCarBonus"));
			// 5250 at 1.5 % owner's benefit for one car and 2 x 4.5 % thermo bag
			Assert.Equal("551", Harness.Text("digSkills"));
			Harness.Wait(7f);
			Assert.Equal("5.801", Harness.Text("digEarnings"));
			Assert.Equal("5.801", Harness.Text("Value"));
			Assert.Equal(5801, gPlayer.Current.Credits);
			Assert.Equal(2, gMissionReg.ReadSlotDoneState(2));
			Assert.Equal(1, gSkillReg.GetPassiveSkillLevel(SkillNames.WorkBenefit));
			Assert.Equal(1, gPlayer.Statistics.TotalMissionsDone);
			Harness.Click("ButtonBrowser");
			Assert.True(RunUntil("Menu_Missions", 10f));
		}

		[Fact]
		public void MissionTreeRunsItsObjectivesInOrderAndWritesTheOptionalResults()
		{
			Prepare();
			Play();
			Level();
			Mission((m, d) => d.Objectives = new[] { Goal(m, Objective.ObjectiveTypes.ParkingOnce, Zone("Drop", 500f, 4f)) });
			MissionTree tree = null;
			Build("Tree", g => {
				tree = g.AddComponent<MissionTree>();
				tree.InitialHint = NaviPoint.Directions.TurnLeft;
				// the second zone holds the car from the start but counts only after the first
				tree.Objectives = new[] { Goal(g, Objective.ObjectiveTypes.CollectOnce, Zone("Gate", 15f, 4f)), Goal(g, Objective.ObjectiveTypes.CollectOnce, Zone("Road", 30f, 70f)) };
				tree.Optional = new[] { Option(g, Optionals.OptionalTypes.LifePerfect), Option(g, Optionals.OptionalTypes.HighspeedOnce) };
			});
			Harness.Wait(1.6f);
			Assert.True(Shown("hint_left"));
			Assert.False(tree.Objectives[1].isDone);
			Commands.Press("ButtonThrottle");
			Harness.Wait(3f);
			Assert.True(tree.Objectives[1].isDone);
			Assert.True(tree.hasFinished);
			Assert.Equal(new[] { true, false, false, false, false }, gSys.Cached.OptionalsDone);
		}
	}
}
