using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The city around a run: road tiles, traffic, parked cars, police and traffic lights. Tiles,
	/// waypoints and cars are level content, so each test builds the few it needs in code and joins
	/// them as a level does: a Supervisor with the run's handler and the world controllers, the
	/// start spot, the camera, the tachometer and the player's car.
	/// </summary>
	public class WorldTests
	{
		/// <summary>The player's car: the game's car without its own driving (the endless run's part); the test sets its place and speed.</summary>
		class TestCar : CarBehavior { void Awake() { } void Start() { } void Update() { } }

		static GamePlayHandler gp;
		static CarBehavior car;
		/// <summary>Prefabs are kept under an inactive holder, so that they run nothing until copied.</summary>
		static Transform library;

		static GameObject make(string name, Transform parent, float x = 0, float z = 0, float yaw = 0, params System.Type[] types)
		{
			GameObject go = new GameObject(name, types);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, 0, z);
			go.transform.localEulerAngles = new Vector3(0, yaw, 0);
			return go;
		}

		static Renderer lamp(string name, Transform parent) { return make(name, parent, 0, 0, 0, typeof(MeshRenderer)).GetComponent<Renderer>(); }

		/// <summary>A fresh start on an empty world with an empty prefab holder.</summary>
		static void empty()
		{
			Harness.StartAt("Debug");
			foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) Object.DestroyImmediate(root);
			library = new GameObject("library").transform;
			library.gameObject.SetActive(false);
		}

		/// <summary>A level of the given type with these tile sources, woken at once as a loaded scene is.</summary>
		static void level(GamePlayHandler.GameTypes type, params GameObject[] tiles)
		{
			GameObject level = new GameObject("level");
			level.SetActive(false);
			GameObject supervisor = make("Supervisor", level.transform);
			gp = supervisor.AddComponent<GamePlayHandler>();
			gp.GameType = type;
			gp.LoadOverride = "none";   // no car prefab: the player's car is built below
			WorldTileManager wtm = supervisor.AddComponent<WorldTileManager>();
			wtm.AsStatic = type == GamePlayHandler.GameTypes.Mission;
			wtm.ThemeName = "City";
			wtm.emptyLm = new Texture2D(1, 1) { name = "empty" };
			wtm.LightMapSlot = new[] { new WorldTileManager.LightSlotProps { Filename = "lm0" }, new WorldTileManager.LightSlotProps { Filename = "lm1" } };
			wtm.TileSources = tiles;
			supervisor.AddComponent<WorldTrafficControl>();
			supervisor.AddComponent<WorldParkControl>();
			supervisor.AddComponent<WorldPoliceControl>();
			make("_startPos", level.transform);
			make("cam", level.transform, 0, 0, 0, typeof(Camera), typeof(AudioReverbFilter));
			Object.Instantiate(Resources.Load<Tachometer>("HUD/Tachometer")).transform.parent = level.transform;   // a dashboard of blanks
			GameObject player = make("Player", level.transform);
			player.tag = "Player";
			car = make("Car", player.transform).AddComponent<TestCar>();
			car.FuelPool = 60;
			level.SetActive(true);
		}

		static void drive(float z, float kmh) { car.transform.position = new Vector3(0, 0, z); car.kmh = kmh; }

		/// <summary>A straight road tile 100 long along z, its own neighbour both ways, lit from lightmap slot 1, with a spawn point per lane at its centre.</summary>
		static TileProperties roadTile(string name, bool cars)
		{
			GameObject tile = make(name, library);
			TileProperties tp = tile.AddComponent<TileProperties>();
			tp.IsVertical = true;
			tp.LaneCount = 2;
			tp.canSpawnCars = cars;
			tp.LightMapIndices = new[] { 1 };
			make("center", tile.transform, 0, 50);
			tp.SpawnPointNode = make("spawns", tile.transform);
			make("spawnNorth", tp.SpawnPointNode.transform, 2, 50);
			make("spawnSouth", tp.SpawnPointNode.transform, -2, 50, 180);
			tp.WaypointNode = make("waypoints", tile.transform);
			tp.Neighbor.Front.Origine = make("front", tile.transform, 0, 100).transform;
			tp.Neighbor.Rear.Origine = make("rear", tile.transform, 0, -100).transform;
			tp.Neighbor.Front.Companions = new[] { new TileProperties.stringAndRange { PrefabName = name } };
			tp.Neighbor.Rear.Companions = new[] { new TileProperties.stringAndRange { PrefabName = name } };
			return tp;
		}

		static TileProperties[] tilesInPlay() { return Object.FindObjectsOfType<TileProperties>(); }

		/// <summary>An NPC car's body: engine, brake lights and blinkers.</summary>
		static GameObject npc(string name)
		{
			GameObject npc = make(name, library, 0, 0, 0, typeof(Rigidbody), typeof(NpcEngine));
			NpcFx fx = npc.AddComponent<NpcFx>();
			fx.BlinkerLeft = lamp("blinkerL", npc.transform);
			fx.BlinkerRight = lamp("blinkerR", npc.transform);
			fx.BrakeLights = lamp("brake", npc.transform);
			return npc;
		}

		[Fact]
		public void TileLoadsItsNeighboursNearAndRemovesItselfFar()
		{
			empty();
			TileProperties source = roadTile("Road", false);
			level(GamePlayHandler.GameTypes.Endless, source.gameObject);
			TileProperties first = Object.Instantiate(source);
			drive(50, 30);
			Harness.Wait(1f);

			Assert.Equal(new Vector3(0, 0, 100), first.Neighbor.Front.Loaded.transform.position);
			Assert.Equal(new Vector3(0, 0, -100), first.Neighbor.Rear.Loaded.transform.position);
			Assert.Same(first, first.Neighbor.Front.Loaded.Neighbor.Rear.Loaded);
			Assert.Equal(first.uniqueId, gp.tileId);
			Assert.Equal(2, gp.tileLanes);
			Assert.Equal("lm1", LightmapSettings.lightmaps[1].lightmapColor.name);

			drive(1000, 30);
			Harness.Wait(1.5f);
			Assert.Empty(tilesInPlay());
			Assert.Equal("empty", LightmapSettings.lightmaps[1].lightmapColor.name);
		}

		[Fact]
		public void MissionSpawnPointCreatesItsTileNearAndRemovesItFar()
		{
			empty();
			TileProperties source = roadTile("Road", false);
			level(GamePlayHandler.GameTypes.Mission, source.gameObject);
			TileSpawnPoint point = make("Road", null, 0, 200).AddComponent<TileSpawnPoint>();
			drive(-100, 30);
			Harness.Wait(0.2f);
			Assert.Null(point.Tile);

			drive(250, 30);
			Harness.Wait(0.2f);
			Assert.Equal(new Vector3(0, 0, 200), point.Tile.transform.position);
			Assert.Equal(point.Tile.uniqueId, gp.tileId);
			Assert.Single(tilesInPlay());

			drive(600, 30);
			Harness.Wait(0.2f);
			Assert.Empty(tilesInPlay());
		}

		[Fact]
		public void TrafficCarSpawnsForATileAndIsRemovedFarBehind()
		{
			empty();
			TileProperties source = roadTile("Road", true);
			GameObject sedan = npc("Sedan");
			foreach (string part in new[] { "navi", "waypoint", "rayFL", "rayFM", "rayFR", "rayCenter" }) make(part, sedan.transform);
			sedan.AddComponent<NpcDefault>();
			level(GamePlayHandler.GameTypes.EndlessFree, source.gameObject);
			WorldTrafficControl wtc = Object.FindObjectOfType<WorldTrafficControl>();
			wtc.availableCars = new[] { new WorldTrafficControl.CarParam { Name = "Sedan", Prefabs = new[] { sedan } } };
			Object.Instantiate(source);
			drive(35, 30);
			Harness.Wait(1.5f);

			// oncoming cars come 150..220 ahead, cars of the player's way 20..120 behind, lane by lane in turn
			NpcDefault[] cars = Object.FindObjectsOfType<NpcDefault>();
			Assert.Equal(cars.Count(c => c.name.StartsWith("Npc_")), wtc.activeNpcs);   // counted in at its start, where it takes its name
			Assert.Contains(cars, c => c.transform.position == new Vector3(-2, 0.5f, 250) && c.transform.eulerAngles.y == 180);
			Assert.Contains(cars, c => c.transform.position == new Vector3(2, 0.5f, -50) && c.transform.eulerAngles.y == 0);
			Assert.All(cars, c => Assert.Contains(c.transform.position.z, new[] { 250f, -50f }));

			drive(1000, 30);
			Harness.Wait(0.5f);
			Assert.Empty(Object.FindObjectsOfType<NpcDefault>());
			Assert.Equal(0, wtc.activeNpcs);
		}

		[Fact]
		public void ParkedCarIsPlacedAtItsSpotNearAndRemovedFar()
		{
			empty();
			GameObject parked = make("Parked", library);
			NpcParker parker = parked.AddComponent<NpcParker>();
			parker.WheelLeft = make("wheelL", parked.transform).transform;
			parker.WheelRight = make("wheelR", parked.transform).transform;
			level(GamePlayHandler.GameTypes.EndlessFree);
			WorldParkControl wpc = Object.FindObjectOfType<WorldParkControl>();
			wpc.availableCars = new[] { parked };
			Transform spot = make("spot", null, 6, 140, 90).transform;
			spot.gameObject.AddComponent<ForceParkingNpc>();
			drive(-100, 30);
			Harness.Wait(0.2f);
			Assert.Null(Object.FindObjectOfType<NpcParker>());

			drive(0, 30);
			Harness.Wait(0.2f);
			NpcParker car = Object.FindObjectOfType<NpcParker>();
			Assert.InRange(Vector3.Distance(car.transform.position, spot.position), 0f, 0.35f);
			Assert.InRange(Mathf.DeltaAngle(car.transform.eulerAngles.y, 90), -3f, 3f);
			Assert.Equal(1, wpc.Actives);

			drive(-30, 30);
			Harness.Wait(0.2f);
			Assert.Null(Object.FindObjectOfType<NpcParker>());
			Assert.Equal(0, wpc.Actives);
		}

		[Fact]
		public void SpeedingIsAViolationAndAPoliceCarNearPursues()
		{
			empty();
			GameObject police = npc("Police");
			NpcPoliceFx siren = police.AddComponent<NpcPoliceFx>();
			siren.SirenLeft = lamp("sirenL", police.transform).transform;
			siren.SirenRight = lamp("sirenR", police.transform).transform;
			siren.Control = police.AddComponent<Animation>();
			siren.Control.AddClip(new AnimationClip { name = "police_siren_slow", length = 1f, wrapMode = WrapMode.Loop }, "police_siren_slow");
			siren.AudioSlow = make("slow", police.transform, 0, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
			siren.AudioSlow.loop = true;
			siren.AudioFast = make("fast", police.transform, 0, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
			siren.AudioDisable = make("off", police.transform, 0, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
			NpcPolice cop = police.AddComponent<NpcPolice>();
			System.Func<string, Transform> at = n => make(n, police.transform).transform;
			cop.Navi.Point = at("look"); cop.Navi.rayPointF = at("rayF"); cop.Navi.rayPointFL = at("rayFL"); cop.Navi.rayPointFR = at("rayFR");
			cop.Navi.rayPointR = at("rayR"); cop.Navi.rayPointC = at("rayC"); cop.waypointCheck = at("waypointCheck");
			level(GamePlayHandler.GameTypes.EndlessFree);
			WorldPoliceControl control = Object.FindObjectOfType<WorldPoliceControl>();
			drive(50, 60);
			Harness.Wait(0.5f);
			Assert.False(control.Violation);

			drive(50, 61);
			Harness.Wait(0.1f);
			Assert.True(control.Violation);
			cop = Object.Instantiate(police, new Vector3(2, 0, 20), Quaternion.identity).GetComponent<NpcPolice>();
			Harness.Wait(0.1f);
			Assert.Equal(NpcPolice.TaskCollection.Pursue, cop.Task);
			Assert.Equal(1, control.Pursuer);
			Assert.True(cop.transform.Find("sirenL").GetComponent<Renderer>().enabled);
			Assert.True(cop.transform.Find("slow").GetComponent<AudioSource>().isPlaying);

			// ahead and facing the player, turned a little to its left, it heads for the player
			cop.transform.position = new Vector3(0, 0, 90);
			cop.transform.eulerAngles = new Vector3(0, 170, 0);
			Harness.Wait(0.1f);
			Assert.Equal(car.transform.position, cop.Navi.target);
			// behind and turned away to either side, it brakes for the turn
			NpcEngine engine = cop.GetComponent<NpcEngine>();
			engine.EngineStats.SpeedAngle = new AnimationCurve(new Keyframe(0, 30), new Keyframe(200, 30));
			foreach (float yaw in new[] { 90f, -90f })
			{
				cop.transform.position = new Vector3(0, 0, 10);
				cop.transform.eulerAngles = new Vector3(0, yaw, 0);
				cop.GetComponent<Rigidbody>().velocity = cop.transform.forward * 10f;
				Harness.Wait(0.1f);
				Assert.InRange(engine.Brake, 0.2f, 0.4f);
			}

			// the pursuer falls far behind and is gone; the violation clears within a second
			drive(1000, 30);
			Harness.Wait(0.1f);
			Assert.False(cop);
			Assert.Equal(0, control.Pursuer);
			Harness.Wait(1f);
			Assert.False(control.Violation);
		}

		static TrafficLight signal(string name)
		{
			GameObject head = make(name, null);
			make("trigger", head.transform, 0, 0, 0, typeof(BoxCollider)).tag = "Stopper";
			TrafficLight light = head.AddComponent<TrafficLight>();
			light.LightChipsRed = new[] { lamp("red", head.transform) };
			light.LightChipsYellow = new[] { lamp("yellow", head.transform) };
			light.LightChipsGreen = new[] { lamp("green", head.transform) };
			return light;
		}

		static string shows(TrafficLight light)
		{
			return (light.LightChipsRed[0].enabled ? "R" : "") + (light.LightChipsYellow[0].enabled ? "Y" : "") + (light.LightChipsGreen[0].enabled ? "G" : "")
				+ (light.stop ? " stop" : "") + " " + light.transform.Find("trigger").gameObject.layer;
		}

		[Fact]
		public void TrafficLightsCycleRedYellowGreenWayByWay()
		{
			empty();
			TrafficLight h = signal("h"), v = signal("v");
			TrafficLightControl crossing = new GameObject("crossing").AddComponent<TrafficLightControl>();
			crossing.hLight = new[] { h };
			crossing.vLight = new[] { v };
			Harness.Wait(0.1f);
			// one way turns red at once and its stopper is marked; the other blinks yellow, then turns green
			TrafficLight first = h.stop ? h : v, second = h.stop ? v : h;
			Assert.Equal("R stop 11", shows(first));
			Assert.DoesNotContain("stop", shows(second));
			Harness.Wait(5f);
			Assert.Equal("G 2", shows(second));
			Assert.Equal("R stop 11", shows(first));
			// after its green time it goes over yellow to red, and the first way over red-yellow to green
			Harness.Wait(16f);
			Assert.StartsWith("Y", shows(second));
			Harness.Wait(3f);
			Assert.Equal("R stop 11", shows(second));
			Assert.Equal("RY stop 11", shows(first));
			Harness.Wait(3f);
			Assert.Equal("G 2", shows(first));
			Assert.Equal("R stop 11", shows(second));
		}

		[Fact]
		public void LightShowsOnlyTheColourOfItsStateAfterItsYellowBlinkAndWhenOff()
		{
			empty();
			TrafficLight stop = signal("stop"), go = signal("go"), off = signal("off");
			// a light with two chips a colour that starts off has every chip dark
			off.State = TrafficLight.States.Off;
			off.LightChipsRed = new[] { off.LightChipsRed[0], lamp("red2", off.transform) };
			off.LightChipsYellow = new[] { off.LightChipsYellow[0], lamp("yellow2", off.transform) };
			off.LightChipsGreen = new[] { off.LightChipsGreen[0], lamp("green2", off.transform) };
			// both blink yellow and are in the dark half when they change
			Harness.Wait(0.1f);
			stop.State = TrafficLight.States.Stop;
			go.State = TrafficLight.States.Go;
			Harness.Wait(2f);
			Assert.Equal("R stop 11", shows(stop));
			Assert.Equal("G 2", shows(go));
			Assert.DoesNotContain(off.GetComponentsInChildren<Renderer>(), chip => chip.enabled);
		}

		[Fact]
		public void NpcBlinkerBlinksOnlyTheSideOfItsMode()
		{
			empty();
			NpcFx fx = Object.Instantiate(npc("Npc")).GetComponent<NpcFx>();
			fx.BlinkMode = NpcFx.BlinkModes.Left;
			Harness.Wait(1f);
			fx.BlinkMode = NpcFx.BlinkModes.Right;
			Harness.Wait(1f);
			bool left = false, right = false;
			for (float t = 0f; t < 2f; t += PlayerLoop.FrameTime)
			{
				PlayerLoop.Frame();
				left |= fx.BlinkerLeft.enabled;
				right |= fx.BlinkerRight.enabled;
			}
			Assert.False(left);
			Assert.True(right);
		}

		[Fact]
		public void NpcSoundAndWheelsFollowEngineAndWheelColliders()
		{
			empty();
			GameObject npc = make("npc", null, 0, 0, 0, typeof(Rigidbody), typeof(NpcEngine));
			NpcSound sound = npc.AddComponent<NpcSound>();
			foreach (NpcSound.NpcCarAudio a in new[] { sound.Engine, sound.Rolling, sound.Brake, sound.Horn, sound.Crash }) { a.source = npc.AddComponent<AudioSource>(); a.source.loop = true; }
			sound.EnginePitch = sound.RollingPitch = new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(60, 1.5f));
			NpcWheel wheel = make("wheelLF", npc.transform, -1, 1.5f, 0, typeof(WheelCollider)).AddComponent<NpcWheel>();
			wheel.Model = make("model", npc.transform).transform;
			WheelCollider collider = wheel.GetComponent<WheelCollider>();
			collider.steerAngle = 20;
			npc.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 60 / 3.6f);
			npc.GetComponent<NpcEngine>().Brake = 1;
			Harness.Wait(1.2f);

			// at 60 km/h the rolling sound is full, the engine at its floor, and a full brake squeals
			Assert.Equal(1f, sound.Rolling.source.volume, 3);
			Assert.Equal(0.3f, sound.Engine.source.volume, 3);
			Assert.Equal(1.5f, sound.Engine.source.pitch, 3);
			Assert.True(sound.Brake.source.isPlaying);
			Assert.Equal(1f, sound.Brake.source.volume, 3);
			// the wheel hangs half its suspension travel below the collider, turned by its steer angle and spun by its rpm
			Assert.Equal(new Vector3(-1, -0.15f, 1.5f), wheel.Model.position);
			Assert.Equal(20f, wheel.Model.eulerAngles.y, 3);
			collider.rpm = 150;
			Harness.Wait(PlayerLoop.FrameTime);
			Assert.Equal(30f, wheel.Model.eulerAngles.x, 3);
		}
	}
}
