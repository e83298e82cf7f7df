// Stand-in for Unity's audio, physics, saved settings and editor attributes: AudioSource (prints what it
// plays, in place of a speaker), AudioClip, Collider (a sphere of radius), Collision, PlayerPrefs (kept in
// the file PlayerPrefs.txt in the working folder), SerializeField and ContextMenu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public void Play()
		{
			Console.WriteLine("sound: " + gameObject.name + " plays " + clip.name);
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public float radius = 1f;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 impulse;

		public Collision(GameObject gameObject, Vector3 impulse)
		{
			this.gameObject = gameObject;
			this.impulse = impulse;
		}
	}

	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1])) : new Dictionary<string, int>();
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void Save()
		{
			File.WriteAllLines(file, Values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute
	{
		public string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}
}
