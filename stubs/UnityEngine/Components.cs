// Engine stand-in: audio, animation, rendering, effects and plain physics. They hold their values and
// keep time where the scripts wait on them (a playing clip, a running animation); nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	#region assets
	public class Texture : Object { public int width { get; set; } = 32; public int height { get; set; } = 32; }
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Apply does nothing in this stub, while in Unity it uploads the texture's pixel changes
		/// to the GPU.
		/// </summary>
		public void Apply() { }
	}
	public class Cubemap : Texture { }
	/// <summary>
	/// Find always returns a new shader with the given name in this stub, while Unity returns null
	/// when no shader of that name exists.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { }
		public Material(Material source) { if (source != null) { name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; } }
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		T get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T t ? t : fallback; }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return get(name, Color.white); }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return get(name + "_Offset", Vector2.zero); }
	}

	public class Mesh : Object
	{
		public Vector2[] uv { get; set; } = new Vector2[0];
	}

	public class AudioClip : Object
	{
		internal float[] data;
		public float length { get; set; }
		/// <summary>Sample data, as a clip from art would carry it; a blank clip has none.</summary>
		public bool SetData(float[] samples, int offsetSamples)
		{
			if (data == null || data.Length < offsetSamples + samples.Length) Array.Resize(ref data, offsetSamples + samples.Length);
			Array.Copy(samples, 0, data, offsetSamples, samples.Length);
			return true;
		}
		public int samples { get { return Mathf.RoundToInt(length * frequency); } }
		public int frequency { get; set; } = 44100;
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	#endregion

	#region rendering
	public class Renderer : Component
	{
		bool enabledValue = true;
		Material[] mats;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }
		public Material[] sharedMaterials { get { return mats ?? (mats = new[] { new Material { name = name } }); } set { mats = value; } }
		/// <summary>
		/// The material getter returns the shared material itself in this stub. In Unity, the first
		/// read makes a copy for this renderer alone, so a change through it here also reaches
		/// every renderer that shares the material.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); }

	public class Camera : Behaviour
	{
		/// <summary>
		/// In this stub the getter returns the first enabled camera on an active object. In Unity,
		/// current is the camera that is rendering right now and is null outside render callbacks.
		/// </summary>
		public static Camera current { get { return PlayerLoop.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Color backgroundColor { get; set; }
		public float depth { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Light : Behaviour { public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1f; public float range { get; set; } = 10f; }

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}

	public class LightmapData { public Texture2D lightmapColor { get; set; } public Texture2D lightmapDir { get; set; } public Texture2D shadowMask { get; set; } }
	public static class LightmapSettings { public static LightmapData[] lightmaps { get; set; } = new LightmapData[0]; }

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying { get { return playing; } }
		public bool loop { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public int maxParticles { get; set; } = 1000;
		public void Play() { playing = true; }
		public void Play(bool withChildren) { Play(); }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { Stop(); }
		public void Pause() { playing = false; }
	}
	#endregion

	#region audio
	public class AudioSource : Behaviour
	{
		float startedAt = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		/// <summary>
		/// The setter ignores its value in this stub, so the play position cannot be moved, while
		/// Unity seeks the clip to the given time.
		/// </summary>
		public float time { get { return isPlaying ? Time.unscaledTime - startedAt : 0f; } set { } }
		/// <summary>Playing until the clip's length has passed (a looping clip plays on).</summary>
		public bool isPlaying { get { return startedAt >= 0f && (loop || (clip != null && Time.unscaledTime - startedAt < clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)))); } }
		public void Play() { startedAt = Time.unscaledTime; }
		public void Play(ulong delay) { Play(); }
		/// <summary>
		/// Both PlayOneShot overloads do nothing in this stub, so isPlaying and GetOutputData never
		/// see the clip. Unity plays it over the current sound.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { startedAt = -1f; }
		/// <summary>
		/// Pause forgets the play position in this stub, just as Stop does. Unity keeps the
		/// position so that playback can resume from it.
		/// </summary>
		public void Pause() { startedAt = -1f; }
		/// <summary>The last samples played: the clip's data up to the play position, times the volume.</summary>
		public void GetOutputData(float[] samples, int channel)
		{
			Array.Clear(samples, 0, samples.Length);
			if (!isPlaying || clip == null || clip.data == null || clip.data.Length == 0 || mute) return;
			int pos = (int)(time * clip.frequency);
			for (int i = 0; i < samples.Length; i++)
			{
				int at = pos - samples.Length + i;
				if (loop) at = ((at % clip.data.Length) + clip.data.Length) % clip.data.Length;
				if (at >= 0 && at < clip.data.Length) samples[i] = clip.data[at] * volume * AudioListener.volume;
			}
		}
		/// <summary>
		/// The spectrum always comes back as zeros in this stub, while Unity fills it with a
		/// transform of the playing sound.
		/// </summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
		internal void AutoPlay() { if (playOnAwake && clip != null) Play(); }
	}
	/// <summary>
	/// The rate is fixed at 44100 in this stub, while Unity reports the output device's rate.
	/// </summary>
	public static class AudioSettings { public static int outputSampleRate { get { return 44100; } } }
	public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
	public class AudioReverbFilter : Behaviour
	{
		public float room { get; set; }
		public float roomHF { get; set; }
		public float decayTime { get; set; } = 1f;
		public float decayHFRatio { get; set; } = 0.5f;
		public float reflectionsLevel { get; set; }
		public float reverbLevel { get; set; }
		public float reverbDelay { get; set; }
		public float diffusion { get; set; } = 100f;
		public float density { get; set; } = 100f;
	}
	#endregion

	#region animation
	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
	}

	/// <summary>Clips by name; Play runs a clip for its length. An unknown name gives a blank state, as for missing art.</summary>
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;
		float lastTime;
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		/// <summary>Clip lengths by name, as the data sets them.</summary>
		public Dictionary<string, float> clips { get; set; } = new Dictionary<string, float>();

		public AnimationState this[string name] { get { return state(name); } }
		AnimationState state(string name)
		{
			AnimationState s;
			if (!states.TryGetValue(name ?? string.Empty, out s))
			{
				float len;
				AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name, length = clips.TryGetValue(name ?? string.Empty, out len) ? len : 0f };
				states[name ?? string.Empty] = s = new AnimationState { clip = c, name = name, wrapMode = c.wrapMode };
			}
			return s;
		}
		public bool isPlaying { get { advance(); return playing != null; } }
		public bool IsPlaying(string name) { advance(); return playing != null && playing.name == name; }
		public bool Play() { return clip != null ? Play(clip.name) : false; }
		/// <summary>
		/// Play returns true even for a name that has no clip; the indexer likewise makes a blank
		/// state for an unknown name. Unity's Play returns false for such a name, and Unity's
		/// indexer returns null.
		/// </summary>
		public bool Play(string animation) { advance(); playing = state(animation); playing.time = playing.speed < 0f ? playing.length : 0f; playing.enabled = true; lastTime = Time.time; return true; }
		public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
		public void Stop(string name) { if (playing != null && playing.name == name) Stop(); }
		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { clip = clip, name = newName, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default }; }
		void advance()
		{
			if (playing == null) return;
			float now = Time.time;
			playing.time += (now - lastTime) * playing.speed;
			lastTime = now;
			bool loops = playing.wrapMode == WrapMode.Loop || playing.wrapMode == WrapMode.PingPong || playing.wrapMode == WrapMode.ClampForever;
			if (!loops && (playing.time >= playing.length || playing.time < 0f)) { playing.enabled = false; playing = null; }
		}
		void Update() { advance(); }
	}
	#endregion

	#region physics
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public Vector3 centerOfMass { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Velocity changes at once in this stub, with Force and Acceleration scaled by one fixed
		/// step, while Unity applies forces at the next physics step. AddForceAtPosition below
		/// ignores its position and so adds no torque, unlike Unity.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime : mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : mode == ForceMode.Impulse ? force / mass : force; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
	}

	public class Collider : Component
	{
		bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}
	public class BoxCollider : Collider { public Vector3 center { get; set; } public Vector3 size { get; set; } = Vector3.one; }
	public class SphereCollider : Collider { public Vector3 center { get; set; } public float radius { get; set; } = 0.5f; }

	public struct WheelHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float force { get; set; }
		public float forwardSlip { get; set; }
		public float sidewaysSlip { get; set; }
	}
	public class WheelCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public Vector3 center { get; set; }
		public float mass { get; set; } = 20f;
		public float steerAngle { get; set; }
		public float rpm { get; set; }
		/// <summary>
		/// The wheel counts as grounded at all times in this stub, and GetGroundHit always reports
		/// a hit below the wheel. In Unity, both depend on real contact with the ground.
		/// </summary>
		public bool isGrounded { get { return true; } }
		public bool GetGroundHit(out WheelHit hit) { hit = new WheelHit { point = transform.position - transform.up * radius, normal = Vector3.up }; return true; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}
	public class Collision
	{
		public Vector3 relativeVelocity { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		Vector3 dir;
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
	}
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	/// <summary>Plain physics: no ray hits anything.</summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}
	#endregion
}
