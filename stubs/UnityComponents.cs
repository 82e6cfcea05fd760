// Stand-in for UnityEngine (Unity's engine): camera, renderers, animator, audio (silent) and PlayerPrefs (a JSON file), run headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// The aspect is fixed here, and so is the 1136×640 screen in WorldToScreenPoint; Unity
		/// takes both from the actual screen or render target.
		/// </summary>
		public float orthographicSize = 5, aspect = 1136 / 640f;
		public bool orthographic = true;
		public static Camera main => Frames.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is object && c.enabled);
		/// <summary>
		/// Both conversions always use orthographic maths and ignore the camera's rotation here;
		/// Unity uses a perspective projection when orthographic is false.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			float h = 2 * orthographicSize;
			return new Vector3(c.x + (p.x - 0.5f) * h * aspect, c.y + (p.y - 0.5f) * h, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			float h = 2 * orthographicSize;
			return new Vector3(((p.x - c.x) / (h * aspect) + 0.5f) * 1136, ((p.y - c.y) / h + 0.5f) * 640, p.z - c.z);
		}
	}

	public class Sprite : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Vector2 size = Vector2.one;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	// Rules: "when bool X becomes V, after T scaled seconds send message M to the object".
	public class RuntimeAnimatorController : Object
	{
		internal List<(string b, bool v, float d, string m)> rules = new List<(string, bool, float, string)>();
		public void AddRule(string boolName, bool value, float delay, string message) => rules.Add((boolName, value, delay, message));
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
		// A change cancels the messages still pending for that bool (the animation was left).
		public void SetBool(string name, bool value)
		{
			if (GetBool(name) == value)
				return;
			bools[name] = value;
			Frames.Cancel(this, name);
			foreach (var r in runtimeAnimatorController?.rules ?? new List<(string, bool, float, string)>())
				if (r.b == name && r.v == value)
					Frames.After(r.d, this, name, () => SendMessage(r.m));
		}
	}

	public class AudioClip : Object
	{
		public float length { get; }
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	// Plays nothing (no sound device); isPlaying lasts the clip's length unless it loops.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public float pitch = 1;
		bool on;
		double at;
		public bool isPlaying => on && clip is object && (loop || Time.u - at < clip.length / Math.Max(Math.Abs(pitch), 0.01f));
		public void Play()
		{
			on = true;
			at = Time.u;
		}
		public void Stop() => on = false;
		/// <summary>
		/// Does nothing here, whereas Unity plays the clip once alongside whatever the source is
		/// playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}

	// Kept in a JSON file at path (env GAME_PREFS, else prefs.json); every change is written at once.
	public static class PlayerPrefs
	{
		internal class Data
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static string p = Environment.GetEnvironmentVariable("GAME_PREFS") is string e && e != "" ? e : "prefs.json", at;
		static Data d;
		/// <summary>
		/// Not in Unity: a new path makes the next read load that file again.
		/// </summary>
		public static string path { get => p; set { p = value; at = null; } }
		static Data D
		{
			get
			{
				if (at != p)
				{
					at = p;
					d = File.Exists(p) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(p)) : new Data();
				}
				return d;
			}
		}
		public static bool HasKey(string key) => D.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => D.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out var v) ? v : defaultValue;
		static void Del(string key)
		{
			D.ints.Remove(key);
			d.floats.Remove(key);
			d.strings.Remove(key);
		}
		public static void SetInt(string key, int value) { Del(key); d.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Del(key); d.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Del(key); d.strings[key] = value; Save(); }
		public static void Save()
		{
			var f = Path.GetFullPath(p);
			Directory.CreateDirectory(Path.GetDirectoryName(f));
			File.WriteAllText(f, JsonSerializer.Serialize(D));
		}
	}
}
