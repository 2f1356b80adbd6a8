// Stand-in for the Unity engine's runtime: the loaded scene, the frame loop, coroutines, scene
// loading, assets, time and saved prefs. Engine and the members marked stand-in are not Unity's:
// the host uses them to do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal class Routine { internal MonoBehaviour owner; internal IEnumerator body; internal float resume; }

		/// <summary>The loaded scene's objects, children included, in the order they were made.</summary>
		public static readonly List<GameObject> objects = new List<GameObject>();
		/// <summary>The scenes in build order: a name and what builds it.</summary>
		public static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static bool open, building;

		internal static IEnumerable<Component> Components() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components);

		/// <summary>Calls a script's method by name, private ones too; false when it has none.</summary>
		internal static bool Call(MonoBehaviour script, string method, object value = null)
		{
			MethodInfo info = script.GetType().GetMethod(method, Any);
			if (info == null)
				return false;
			try { info.Invoke(script, info.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static void Wake(MonoBehaviour script)
		{
			if (!script.awoken)
			{
				script.awoken = true;
				Call(script, "Awake");
			}
			if (script.isActiveAndEnabled)
				Call(script, "OnEnable");
		}

		internal static void Toggle(GameObject g, bool on)
		{
			foreach (MonoBehaviour script in g.components.OfType<MonoBehaviour>().ToArray())
				if (on)
					Wake(script);
				else if (script.awoken)
				{
					routines.RemoveAll(r => r.owner == script);
					if (script.enabled)
						Call(script, "OnDisable");
				}
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Toggle(child.gameObject, on);
		}

		internal static void Destroy(GameObject g)
		{
			if (g.activeInHierarchy)
				Toggle(g, false);
			g.transform.parent?.children.Remove(g.transform);
			Forget(g);
		}

		static void Forget(GameObject g)
		{
			objects.Remove(g);
			g.destroyed = true;
			foreach (Component component in g.components)
				component.destroyed = true;
			foreach (Transform child in g.transform.children)
				Forget(child.gameObject);
		}

		/// <summary>Destroys the loaded scene, so its scripts get OnDisable.</summary>
		public static void Unload()
		{
			foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToArray())
				Destroy(root);
			routines.Clear();
		}

		internal static void Load(int index)
		{
			Unload();
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index].name;
			open = building = true;
			scenes[index].build();
			building = false;
			foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToArray())
				if (root.activeInHierarchy)
					Toggle(root, true);
		}

		/// <summary>Copies a GameObject with its children and components; references into the copied
		/// hierarchy point at the copy's own parts.</summary>
		internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(original, map);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var pair in map)
				if (pair.Key is Component component && !(component is Transform))
					for (Type type = component.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
						foreach (FieldInfo field in type.GetFields(Any | BindingFlags.DeclaredOnly))
						{
							object value = field.GetValue(component);
							field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object own) ? own : value);
						}
			if (copy.activeInHierarchy)
				Toggle(copy, true);
			return copy;
		}

		static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			foreach (Component component in original.components.Skip(1))
			{
				var own = (Component)Activator.CreateInstance(component.GetType());
				own.gameObject = copy;
				copy.components.Add(own);
				map[component] = own;
			}
			foreach (Transform child in original.transform.children)
				Clone(child.gameObject, map).transform.Attach(copy.transform);
			return copy;
		}

		/// <summary>One frame of 1/50 s: Starts, Updates, rigidbodies moved, coroutines resumed.</summary>
		public static void Frame()
		{
			// Each frame lasts a fixed 0.02 s times timeScale, where Unity's deltaTime follows the
			// real frame time.
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			MonoBehaviour[] scripts = Components().OfType<MonoBehaviour>().ToArray();
			foreach (MonoBehaviour script in scripts)
				if (!script.started && script.isActiveAndEnabled)
				{
					script.started = true;
					Call(script, "Start");
				}
			foreach (MonoBehaviour script in scripts)
				if (script.started && script.isActiveAndEnabled)
					Call(script, "Update");
			// Bodies only move by their velocity, with no gravity, drag or collisions, and no
			// collision or trigger messages are sent, unlike Unity's physics.
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				body.transform.position += body.velocity * Time.deltaTime;
			foreach (Routine routine in routines.ToArray())
				if (Time.time >= routine.resume && routines.Contains(routine))
					Step(routine);
		}

		internal static void Step(Routine routine)
		{
			routines.Remove(routine);
			try
			{
				if (!routine.body.MoveNext())
					return;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return;
			}
			routine.resume = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
			routines.Add(routine);
		}
	}

	public static class Application
	{
		public static int targetFrameRate, loadedLevel = -1;
		public static string loadedLevelName;
		public static event Action quitting;

		/// <summary>
		/// Only raises quitting and the process keeps running, where Unity's player would close.
		/// </summary>
		public static void Quit() => quitting?.Invoke();
		/// <summary>
		/// Replaces the scene at once, inside the calling script, where Unity finishes the load on
		/// a later frame.
		/// </summary>
		public static void LoadLevel(int index) => Engine.Load(index);
		public static void LoadLevel(string name)
		{
			int index = Engine.scenes.FindIndex(s => s.name == name);
			if (index < 0)
				Debug.LogError("Scene '" + name + "' can't be loaded: it is not in the build settings.");
			else
				Engine.Load(index);
		}
	}

	public static class Time
	{
		/// <summary>
		/// The host writes these fields; in Unity they are read-only.
		/// </summary>
		public static float time, deltaTime, timeScale = 1;
	}

	public static class Resources
	{
		/// <summary>Stand-in: the assets the host registered, by path.</summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		/// <summary>Stand-in: keeps the prefs in this file from now on, starting from what it holds.</summary>
		public static void KeepIn(string path)
		{
			file = path;
			if (File.Exists(path))
				foreach (string[] line in File.ReadAllLines(path).Select(l => l.Split('\t')))
					values[line[0]] = line[1] == "i" ? int.Parse(line[2]) : line[2];
		}

		public static bool HasKey(string key) => values.ContainsKey(key);
		public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static void DeleteAll()
		{
			values.Clear();
			Save();
		}

		static void Set(string key, object value)
		{
			values[key] = value;
			// Every change rewrites the whole file at once, where Unity keeps prefs in memory
			// until PlayerPrefs.Save or quit.
			Save();
		}

		static void Save()
		{
			if (file != null)
				File.WriteAllLines(file, values.Select(p => p.Key + (p.Value is int ? "\ti\t" : "\ts\t") + p.Value));
		}
	}
}
