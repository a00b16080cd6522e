// Plain stand-in for UnityEngine.Resources. Prefabs are engine assets, not files: the host or a test
// registers, per path, the code that builds what the prefab holds, and Load returns what it builds.
// A path nobody registered gives a blank placeholder (missing art and sound are blank placeholders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
		// As Unity: loading the same path again gives the same asset.
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// `build` makes the prefab's root GameObject (or a component on it) with its children and fields
		// wired. Load runs it once; Object.Instantiate of the loaded prefab runs it again for each copy.
		// Registering a path again replaces the prefab.
		public static void Register(string path, Func<Object> build)
		{
			if (build == null)
			{
				throw new ArgumentNullException("build");
			}
			builders[path] = build;
			List<string> stale = new List<string>();
			foreach (string key in loaded.Keys)
			{
				if (key == path || key.StartsWith(path + "|", StringComparison.Ordinal))
				{
					stale.Add(key);
				}
			}
			foreach (string key in stale)
			{
				loaded.Remove(key);
			}
		}

		// A registered prefab loads as its root GameObject, as Unity's untyped Load does. An unregistered
		// path gives a blank AudioClip when it lies under the "Audio" folder (the scripts cast those
		// loads to AudioClip), else an empty GameObject.
		public static Object Load(string path)
		{
			Func<Object> build;
			if (builders.TryGetValue(path, out build))
			{
				return Cached(path, () => BuildAsset(build));
			}
			if (path.StartsWith("Audio/", StringComparison.OrdinalIgnoreCase))
			{
				return Cached(path + "|" + typeof(AudioClip).FullName, () => Placeholder(typeof(AudioClip), path));
			}
			return Cached(path + "|" + typeof(GameObject).FullName, () => Placeholder(typeof(GameObject), path));
		}

		// A component type gives that component of the prefab's root. An unregistered path gives a blank
		// placeholder of the asked type, never null.
		public static T Load<T>(string path) where T : Object
		{
			if (builders.ContainsKey(path))
			{
				Object asset = Load(path);
				if (asset is T)
				{
					return (T)asset;
				}
				GameObject go = asset as GameObject;
				if ((object)go != null && typeof(Component).IsAssignableFrom(typeof(T)))
				{
					return (T)(Object)go.GetComponent(typeof(T));
				}
				return null;
			}
			return (T)Cached(path + "|" + typeof(T).FullName, () => Placeholder(typeof(T), path));
		}

		private static Object Cached(string key, Func<Object> make)
		{
			Object asset;
			if (loaded.TryGetValue(key, out asset) && asset != null)
			{
				return asset;
			}
			asset = make();
			loaded[key] = asset;
			return asset;
		}

		// What a builder makes while loading is an asset: it is not in the scene, so the runner doesn't
		// run it and FindObjectOfType doesn't see it.
		private static Object BuildAsset(Func<Object> build)
		{
			GameObject.buildingAssetDepth++;
			try
			{
				GameObject go = RootOf(build());
				go.prefabBuilder = build;
				return go;
			}
			finally
			{
				GameObject.buildingAssetDepth--;
			}
		}

		// Builds one more copy of a prefab for Object.Instantiate; the copy joins the scene.
		internal static GameObject BuildInstance(Func<Object> build)
		{
			GameObject go = RootOf(build());
			go.prefabBuilder = build;
			return go;
		}

		private static GameObject RootOf(Object built)
		{
			GameObject go = built as GameObject;
			if ((object)go != null)
			{
				return go;
			}
			Component component = built as Component;
			if ((object)component != null)
			{
				return component.gameObject;
			}
			throw new InvalidOperationException("A prefab builder must return a GameObject or a component on one.");
		}

		private static Object Placeholder(Type type, string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			GameObject.buildingAssetDepth++;
			try
			{
				if (type == typeof(Object) || type == typeof(GameObject))
				{
					return new GameObject(name);
				}
				if (typeof(Component).IsAssignableFrom(type))
				{
					return new GameObject(name).AddComponent(type);
				}
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			finally
			{
				GameObject.buildingAssetDepth--;
			}
		}
	}
}
