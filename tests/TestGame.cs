using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the host does: the engine stand-in's frames, a data folder of its own, the server stand-in in this process.
public static class TestGame
{
	public static readonly GameServer.Server Server;

	static TestGame()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Server = GameServer.Server.Start(0, NewFolder("server"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		string src = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(SourceFile())), "src");
		Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", Path.Combine(src, "Resources"));
		Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", Path.Combine(src, "StreamingAssets"));
	}

	static string SourceFile([CallerFilePath] string path = "")
	{
		return path;
	}

	public static string NewFolder(string name)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// A fresh engine on the Launch scene; a new device has an empty data folder.
	public static string Restart(bool newDevice = true)
	{
		PlayerLoopHost.Reset();
		// As in a new process, the game's statics kept for the life of the process start empty: the store connection, the analytics queue.
		typeof(IAPController).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(SKAnalytics).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		if (newDevice)
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", NewFolder("device"));
		SceneManager.LoadScene("Launch");
		return Application.persistentDataPath;
	}

	// The start: the Launch scene's GameManager, then frames until the game asks for its first scene.
	public static GameManager Launch(bool newDevice = true)
	{
		Restart(newDevice);
		new GameObject("GameManager").AddComponent<GameManager>();
		Assert.True(FirstScene(), "the launch did not reach its first scene");
		return GameManager.Instance;
	}

	public static bool FirstScene()
	{
		return Until(() => SceneManager.GetActiveScene().name != "Launch", 4000);
	}

	public static void Scene(string name)
	{
		Assert.True(Until(() => SceneManager.GetActiveScene().name == name), "scene " + name + " was not loaded");
	}

	public static bool Until(Func<bool> done, int maxFrames = 600)
	{
		return PlayerLoopHost.RunUntil(done, maxFrames, 0.05f);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			PlayerLoopHost.Frame(0.05f);
	}

	// A behaviour as its scene or prefab holds it: built inactive with the components given, every empty engine-typed field it
	// serializes (object, transform, text, image, button...; arrays of them, eight long) set to a plain labelled child in a panel of its own, then woken.
	public static T Built<T>(string name, Transform parent = null, Action<T> setup = null, params Type[] with) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		T component = Filled(go, setup, with);
		go.SetActive(true);
		return component;
	}

	// The prefab the game loads from Resources at this path, holding the behaviour as its asset does.
	public static T Prefab<T>(string path, Action<T> setup = null, params Type[] with) where T : Component
	{
		return Filled(PlayerLoopHost.NewPrefab(path), setup, with);
	}

	// The behaviour added to this object, its fields set as above.
	public static T Filled<T>(GameObject go, Action<T> setup = null, params Type[] with) where T : Component
	{
		go.AddComponent<RectTransform>();
		foreach (Type type in with)
			go.AddComponent(type);
		T component = Wire(go.AddComponent<T>());
		if (setup != null)
			setup(component);
		return component;
	}

	public static T Wire<T>(T component) where T : Component
	{
		Assembly engine = typeof(GameObject).Assembly;
		for (Type t = component.GetType(); t.Assembly != engine; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				object value = f.GetValue(component);
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(HideInInspector)) || (value is Array set ? set.Length > 0 : value as UnityEngine.Object != null)
					|| type.Assembly != engine || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) || type.IsAbstract)
					continue;
				Array parts = Array.CreateInstance(type, f.FieldType.IsArray ? 8 : 1);
				for (int i = 0; i < parts.Length; i++)
					parts.SetValue(Part(type, f.FieldType.IsArray ? f.Name + i : f.Name, component.transform), i);
				f.SetValue(component, f.FieldType.IsArray ? parts : parts.GetValue(0));
			}
		return component;
	}

	public static object Part(Type type, string name, Transform parent)
	{
		GameObject panel = new GameObject(name + "Panel", typeof(RectTransform));
		panel.transform.SetParent(parent, false);
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(panel.transform, false);
		new GameObject("Label", typeof(RectTransform), typeof(Text)).transform.SetParent(go.transform, false);
		if (type == typeof(Button))
			go.AddComponent<Image>();
		// A plain object, text or image is a widget: a named sprite, a text, a button, an animator and a sprite renderer.
		if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(Image) || type == typeof(Text))
		{
			go.AddComponent<Image>().sprite = new Sprite { name = name };
			foreach (Type widget in new[] { typeof(Text), typeof(Button), typeof(Animator), typeof(SpriteRenderer) })
				go.AddComponent(widget);
		}
		if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
			return type == typeof(GameObject) ? go : (object)go.transform;
		Component part = go.GetComponent(type) ?? go.AddComponent(type);
		if (part is InputField input)
		{
			GameObject placeholder = new GameObject("Placeholder", typeof(Text));
			placeholder.transform.SetParent(go.transform, false);
			input.placeholder = placeholder.GetComponent<Text>();
		}
		return part;
	}

	// The alert on screen: a button pressed, the text of a part of it (null when there is none), a localized message as it shows it.
	public static void Press(string button)
	{
		GameManager.Instance.uiManager.AlertControllerInstance.CurrentAlert.transform.Find(button).GetComponent<Button>().onClick.Invoke();
	}

	public static string AlertText(string part = "Message")
	{
		GameObject alert = GameManager.Instance.uiManager.AlertControllerInstance.CurrentAlert;
		Transform t = alert == null ? null : alert.transform.Find(part);
		return t == null ? null : t.GetComponent<Text>().text;
	}

	public static string Text(string key, object value = null)
	{
		string text = LocalizationManager.Instance.GetText(key).ToUpper();
		return value == null ? text : text.Replace("#", value.ToString());
	}

	// A record the server stand-in keeps (users, battles), read again while the server is writing it; null when there is none.
	public static Dictionary<string, string> ServerRecord(string kind, string id)
	{
		string path = Path.Combine(Server.DataDir, kind, id + ".json");
		for (int attempt = 0; File.Exists(path); attempt++)
		{
			try
			{
				return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
			}
			catch (Exception e) when ((e is IOException || e is JsonException) && attempt < 100)
			{
				System.Threading.Thread.Sleep(5);
			}
		}
		return null;
	}
}
