/*
 * Exercises HUD, effect, lighting, debug and sample components by building GameObjects in code
 * inside a scene that Harness.StartAt opens fresh for each test. Time moves only through
 * Harness.Wait or single PlayerLoop.Frame calls, so every field a component needs is set before
 * the first wait and every assertion reads state after one. Several tests share global state
 * (gSys.Info.Quality, GUI.Drawn, Console.Out, the mission registry), so each one sets what it
 * reads right before it reads it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>HUD lines, effects and the debug tools, on objects built in code or in the Debug scene.</summary>
	public class ComponentTests
	{
		/// <summary>
		/// Passes the component types to the GameObject constructor, so those components exist from
		/// the start and tests can read them with GetComponent without adding them.
		/// </summary>
		static GameObject make(string name, params System.Type[] types) { return new GameObject(name, types); }

		[Fact]
		public void LineInfoShowsTextFillsBarSwitchesAndGlows()
		{
			Harness.StartAt("Debug");
			GameObject bar = make("bar", typeof(GUITexture)), alt = make("alt", typeof(GUITexture)), glow = make("glow", typeof(GUITexture));
			GameObject line = make("line", typeof(GUITexture));
			line.GetComponent<GUITexture>().texture = new Texture2D(200, 40);
			UiLineInfo info = line.AddComponent<UiLineInfo>();
			info.BarEffect = bar.AddComponent<UiTextureBuilder>();
			info.AlternativeGraphic = alt.AddComponent<UiTextureBuilder>();
			info.GlowEffect = glow.AddComponent<UiTextureBuilder>();
			info.GlowAnimPositive = new AnimationClip { name = "up", length = 0.5f };
			info.GlowAnimNegative = new AnimationClip { name = "down", length = 0.5f };
			info.GlowAnimLoop = new AnimationClip { name = "loop", length = 1f };
			// The short wait lets the new components run their first frames with the fields set
			// above before any method is called on them.
			Harness.Wait(0.1f);

			info.setText("120 km/h");
			Assert.Equal("120 km/h", line.GetComponentInChildren<GUIText>().text);
			Assert.Equal(TextAnchor.MiddleRight, line.GetComponentInChildren<GUIText>().anchor);
			// The expected inset is the 200 by 40 texture set above, shifted down by half its
			// height: y = -40 / 2 = -20.
			Assert.Equal(new Rect(0f, -20f, 200f, 40f), line.GetComponent<GUITexture>().pixelInset);
			info.setBarPercentage(0.5f, 0.1f);
			// Half of the 200 pixel line width gives 100.
			Assert.Equal(100f, bar.GetComponent<GUITexture>().pixelInset.width);
			// With the percentage 0.05 under the second argument 0.1, the bar shrinks to zero
			// width and the alternative graphic replaces the line's own texture.
			info.setBarPercentage(0.05f, 0.1f);
			Assert.Equal(0f, bar.GetComponent<GUITexture>().pixelInset.width);
			Assert.True(alt.GetComponent<GUITexture>().enabled);
			Assert.False(line.GetComponent<GUITexture>().enabled);
			info.switchGraphic(true);
			Assert.False(alt.GetComponent<GUITexture>().enabled);
			info.glowOncePositive();
			Assert.True(glow.GetComponent<Animation>().IsPlaying("up"));
			// Waiting 0.6 s outlasts the 0.5 s "up" clip, so nothing plays afterwards.
			Harness.Wait(0.6f);
			Assert.False(glow.GetComponent<Animation>().isPlaying);

			// a glow given only some of its clips plays the ones it has
			foreach (var (shot, loop) in new[] { (true, true), (false, true), (true, false) })
			{
				// Each pass builds fresh objects, so results from one clip combination cannot
				// carry over to the next; the names repeat, but nothing here looks them up by
				// name.
				GameObject partGlow = make("partGlow", typeof(GUITexture)), part = make("part", typeof(GUITexture));
				part.GetComponent<GUITexture>().texture = new Texture2D(200, 40);
				UiLineInfo partInfo = part.AddComponent<UiLineInfo>();
				partInfo.GlowEffect = partGlow.AddComponent<UiTextureBuilder>();
				// The clip objects are reused from the first glow, so the clip names "up" and
				// "loop" checked below are the same ones.
				partInfo.GlowAnimPositive = shot ? info.GlowAnimPositive : null;
				partInfo.GlowAnimLoop = loop ? info.GlowAnimLoop : null;
				Harness.Wait(0.1f);
				partInfo.glowOncePositive();
				Assert.Equal(shot, partGlow.GetComponent<Animation>().IsPlaying("up"));
				partInfo.glowLoop();
				Assert.Equal(loop, partGlow.GetComponent<Animation>().IsPlaying("loop"));
			}
		}

		[Fact]
		public void EffectsFollowTimeAndSound()
		{
			Harness.StartAt("Debug");
			AnimateUvOffset uv = make("uv").AddComponent<AnimateUvOffset>();
			uv.Speed = 2f;
			GameObject speaker = make("speaker", typeof(AudioSource));
			AudioClip clip = new AudioClip { length = 10f };
			// 441000 samples over a 10 s clip is 44100 samples per second; every sample is 0.4, so
			// the root mean square is sqrt(0.4²) = 0.4, which is the value checked below.
			clip.SetData(Enumerable.Repeat(0.4f, 441000).ToArray(), 0);
			speaker.GetComponent<AudioSource>().clip = clip;
			speaker.GetComponent<AudioSource>().Play();
			speaker.AddComponent<GetAudioData>();
			GlowPointAnimator glow = make("glow", typeof(MeshRenderer)).AddComponent<GlowPointAnimator>();
			glow.UsingScaleVariance = true;
			Harness.Wait(0.2f);

			// Only this value is read here; the later check expects a smaller offset even though
			// time only moves forward, so the offset has to come back down after growing.
			float offset = uv.GetComponent<Renderer>().material.mainTextureOffset.x;
			Assert.InRange(offset, 0.2f, 0.5f);
			Assert.Equal(0.4f, gShort.RMS, 3);
			Assert.Equal(1.2f, glow.transform.localScale.x, 3);
			Harness.Wait(0.4f);
			Assert.True(uv.GetComponent<Renderer>().material.mainTextureOffset.x < offset);
		}

		[Fact]
		public void LightValuesAreApplied()
		{
			Harness.StartAt("Debug");
			GameObject cam = make("cam", typeof(Camera));
			// With the 180 degree yaw set next, the camera's forward becomes (0, 0, -1): it stands
			// 10 units from the glows at the origin and faces opposite to their default forward
			// (0, 0, 1).
			cam.transform.position = new Vector3(0, 0, -10);
			cam.transform.eulerAngles = new Vector3(0, 180, 0);
			GameObject lit = make("lit");
			LegacyLightmapElement element = lit.AddComponent<LegacyLightmapElement>();
			element.Index = 3;
			element.Tiling = new Vector2(0.5f, 0.25f);
			wsSceneGlow near = make("near", typeof(MeshRenderer)).AddComponent<wsSceneGlow>();
			near.color = new Color(1f, 0.5f, 0f, 1f);
			near.DisableType = wsSceneGlow.DisableTypeCollection.Instant;
			// The tint checked below is this glow's colour (1, 0.5, 0) scaled by 0.5 in red, green
			// and blue, giving (0.5, 0.25, 0), with alpha expected at 0.
			near.Intensity.initial = 0.5f;
			wsSceneGlow far = make("far", typeof(MeshRenderer)).AddComponent<wsSceneGlow>();
			far.DisableType = wsSceneGlow.DisableTypeCollection.Instant;
			// A range of 5 is shorter than the camera's distance of 10, so this glow must end up
			// hidden.
			far.visibilityRange = 5f;
			// out of range, a fading glow fades out; a car glow seen head-on lights up
			wsSceneGlow fading = make("fading", typeof(MeshRenderer)).AddComponent<wsSceneGlow>();
			fading.DisableType = wsSceneGlow.DisableTypeCollection.Fade;
			fading.Intensity.changeType = wsSceneGlow.IntensityParam.Type.Fade;
			// At this fade speed the glow is expected to finish fading out within the 0.3 s wait.
			fading.Intensity.changeSpeed = 30f;
			fading.visibilityRange = 5f;
			wsCarGlow headlight = make("headlight", typeof(MeshRenderer)).AddComponent<wsCarGlow>();
			headlight.AutoDisabling.DisableType = wsCarGlow.AutoDisablingParam.Type.Instant;
			Harness.Wait(0.3f);

			// make added no MeshRenderer to lit, so the renderer read here is there because of the
			// element.
			Assert.Equal(3, lit.GetComponent<MeshRenderer>().lightmapIndex);
			// Tiling goes into the first two parts of the scale-offset vector; the offset parts
			// stay at zero.
			Assert.Equal(new Vector4(0.5f, 0.25f, 0f, 0f), lit.GetComponent<MeshRenderer>().lightmapScaleOffset);
			// The element is expected to have removed itself once it has written its values.
			Assert.Null(lit.GetComponent<LegacyLightmapElement>());
			Assert.Equal(new Color(0.5f, 0.25f, 0f, 0f), near.GetComponent<Renderer>().material.GetColor("_TintColor"));
			Assert.True(near.GetComponent<Renderer>().enabled);
			Assert.False(far.GetComponent<Renderer>().enabled);
			Assert.False(fading.GetComponent<Renderer>().enabled);
			Assert.True(headlight.GetComponent<Renderer>().enabled);
		}

		[Fact]
		public void SkidTurnsAndEmitsWhileFastAndQualityRemoves()
		{
			Harness.StartAt("Debug");
			TempSkidControl skid = make("skid").AddComponent<TempSkidControl>();
			// The test supplies the particle system itself and assigns it to mySys before any
			// frame runs.
			skid.mySys = skid.gameObject.AddComponent<ParticleSystem>();
			Harness.Wait(0.1f);
			// Holding the up arrow must both start emission and turn the object away from the
			// identity rotation; the Space key then stops emission.
			Commands.Execute("key UpArrow");
			Assert.True(skid.mySys.enableEmission);
			Assert.NotEqual(Quaternion.identity, skid.transform.rotation);
			Commands.Execute("key Space");
			Assert.False(skid.mySys.enableEmission);

			// low is added while Quality is false and high after it becomes true; both see true
			// once frames run, so the test relies on the flag being read when RemoveOnQuality is
			// added.
			gSys.Info.Quality = false;
			GameObject low = make("low");
			low.AddComponent<RemoveOnQuality>();
			gSys.Info.Quality = true;
			GameObject high = make("high");
			high.AddComponent<RemoveOnQuality>();
			Harness.Wait(0.1f);
			// A destroyed object converts to false, so this shows low was removed and high kept.
			Assert.False(low);
			Assert.True(high);
		}

		[Fact]
		public void PerformanceCheckRecordsUpToTopSpeed()
		{
			Harness.StartAt("Debug");
			// The Rigidbody read next is not added by the test, so it comes with the check
			// component.
			LegacyPerformanceCheck check = make("car").AddComponent<LegacyPerformanceCheck>();
			check.MaxKmh = 100f;
			Rigidbody rb = check.GetComponent<Rigidbody>();
			// Speed rises by 0.5 m/s per frame up to 30 m/s at i = 60, that is 108 km/h, so MaxKmh
			// 100 is crossed before the loop ends (at about 27.8 m/s, i = 56).
			for (int i = 1; i <= 60; i++) { rb.velocity = new Vector3(0, 0, i * 0.5f); PlayerLoop.Frame(); }
			Assert.True(check.PerformanceCurve.length >= 3);
			Assert.True(check.PerformanceCurve.keys.Last().value > 60f);
		}

		[Fact]
		public void PathMarkersAreDroppedAndRemovedWithTheirOwner()
		{
			Harness.StartAt("Debug");
			RecordPath path = make("runner").AddComponent<RecordPath>();
			Harness.Wait(0.5f);
			// The marker holder is found by a name built from the recording object's name; 0.5 s
			// of recording is expected to leave 4 to 6 markers under it.
			GameObject holder = GameObject.Find("_pathTrace_runner");
			Assert.InRange(holder.transform.childCount, 4, 6);
			Object.Destroy(path.gameObject);
			Harness.Wait(0.1f);
			// Destroying the runner must take its marker holder with it.
			Assert.False(holder);
		}

		[Fact]
		public void DebugToolsShowFrameRatePrintStatsAndStartMissions()
		{
			Harness.StartAt("Debug");
			Harness.Wait(1.1f);
			Assert.Contains(GUI.Drawn, d => d.StartsWith("label \"30 fps\""));

			// Console output is captured in a StringWriter to read the printed statistics; the
			// finally block puts the original writer back even if the tap throws, so later tests
			// do not write into this one.
			StringWriter output = new StringWriter();
			TextWriter console = System.Console.Out;
			System.Console.SetOut(output);
			// The x position is counted from the right edge of the screen, so the tap hits the
			// same button at any screen width.
			try { Commands.Execute("tap " + (Screen.width - 65) + " 210"); }
			finally { System.Console.SetOut(console); }
			Assert.Contains("TotalTimeDriven: 5", output.ToString());

			// the 24th mission's button: column 3, row 0
			Commands.Execute("tap 486 " + (Screen.height - 96));
			// Index 23 is the 24th mission counted from zero; the tap must store it in slot 0,
			// point the load info at its scene and cache its related skill, and the next frames
			// then switch to the Loader scene.
			Assert.Equal(23, gMissionReg.ReadSlotIndex(0));
			Assert.Equal(gMissionReg.Missions[23].InternalSceneName, gSys.LoadInfo.Scene);
			Assert.Equal(SkillNames.mHeavy, gSys.Cached.RelatedSkill);
			Harness.Wait(0.1f);
			Assert.Equal("Loader", Harness.Scene);
		}

		[Fact]
		public void InterstitialSampleShowsItsAdAndWaitsOutTheDelay()
		{
			Harness.StartAt("Debug_Interstitial");
			Harness.Wait(0.5f);
			Assert.Contains(GUI.Drawn, d => d.StartsWith("label \"Interstitial ready to show (non-personalized).\""));
			// After the ad is shown, the button counts down the delay before the next one, while
			// IsReady stays true and the scene does not change.
			Commands.Execute("tap 125 " + (Screen.height - 270));
			Assert.Contains(GUI.Drawn, d => d.StartsWith("button \"Not ready (59sec)\""));
			Assert.True(InterstitialManager.IsReady);
			Harness.Wait(0.1f);
			Assert.Equal("Debug_Interstitial", Harness.Scene);
		}

		[Fact]
		public void RunInfoShowsTheRunsTime()
		{
			Harness.StartAt("CC_Endless");
			new GameObject("info").AddComponent<AdvInfo>();
			Harness.Wait(6f);
			// The pattern accepts both '.' and ',' as the decimal mark, so the assertion holds
			// under any current culture.
			Assert.Matches(@"^(0[.,]9|1[.,]0)sec <CC_Endless>$", Harness.Text("debugText"));
		}
	}
}
