using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the Player starts it, in an assembly load context of its own, so that each run
/// begins with the static state of a new process; its saved data lives in the folder it is given.
/// </summary>
public sealed class GameRun : IDisposable
{
	sealed class Context : AssemblyLoadContext
	{
		public Context() : base(isCollectible: true) { }

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
		}
	}

	readonly Context _context = new Context();
	readonly Type _program;

	public GameRun(string dataPath)
	{
		Assembly player = _context.LoadFromAssemblyName(new AssemblyName("Player"));
		foreach (string name in new[] { "Stubs", "Game", "GameServer" })
		{
			_context.LoadFromAssemblyName(new AssemblyName(name));
		}
		Static("UnityEngine.UnityHost", "dataPath", dataPath);
		_program = player.GetType("Program");
		_program.GetMethod("Start").Invoke(null, null);
	}

	/// <summary>
	/// Runs one of the Player's commands and gives what it prints.
	/// </summary>
	public string Run(string command)
	{
		return (string)_program.GetMethod("Run").Invoke(null, new object[] { command });
	}

	/// <summary>
	/// The scene that TDSceneManager has made current.
	/// </summary>
	public string currentScene
	{
		get { return Static("TDSceneManager", "_currentSceneId").ToString(); }
	}

	/// <summary>
	/// The user's data as the game keeps it (TDDataManager.instance.userData).
	/// </summary>
	public object userData
	{
		get { return Member(Static("TDDataManager", "instance"), "userData"); }
	}

	/// <summary>
	/// Reads (or with a value, sets) a static field or property of a type of this run.
	/// </summary>
	public object Static(string typeName, string member, object value = null)
	{
		Type type = Type(typeName);
		const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		PropertyInfo property = type.GetProperty(member, flags);
		FieldInfo field = type.GetField(member, flags);
		if (value != null)
		{
			if (property != null) property.SetValue(null, value); else field.SetValue(null, value);
		}
		return property != null ? property.GetValue(null) : field.GetValue(null);
	}

	/// <summary>
	/// Reads an instance property or field by name.
	/// </summary>
	public static object Member(object target, string member)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		PropertyInfo property = target.GetType().GetProperty(member, flags);
		return property != null ? property.GetValue(target) : target.GetType().GetField(member, flags).GetValue(target);
	}

	/// <summary>
	/// Changes to a scene as the game's menus do, through its scene manager (with the scene's data), and waits.
	/// </summary>
	public void ChangeScene(string scene, object data = null)
	{
		object sceneManager = Static("TDSceneManager", "instance");
		foreach (MethodInfo method in sceneManager.GetType().GetMethods())
		{
			ParameterInfo[] ps = method.GetParameters();
			if (method.Name == "ChangeScene" && ps.Length > 0 && ps[0].ParameterType == Type("TDSceneId"))
			{
				object[] args = new object[ps.Length];
				args[0] = Enum.Parse(Type("TDSceneId"), scene);
				for (int i = 1; i < ps.Length; i++) args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
				if (data != null) args[1] = data;
				method.Invoke(sceneManager, args);
				break;
			}
		}
		Run("wait");
	}

	public Type Type(string name)
	{
		foreach (Assembly assembly in _context.Assemblies)
		{
			Type type = assembly.GetType(name);
			if (type != null)
			{
				return type;
			}
		}
		throw new TypeLoadException(name);
	}

	public void Dispose()
	{
		_program.GetMethod("Stop").Invoke(null, null);
		_context.Unload();
	}

	/// <summary>
	/// A new run whose asset load has been visited once, so that its first-visit prologue does not play.
	/// </summary>
	public static GameRun Visited(string dataPath)
	{
		GameRun game = new GameRun(dataPath);
		game.Type("UnityEngine.PlayerPrefs").GetMethod("SetString").Invoke(null, new object[] { "openSceneFlag", "2" });
		return game;
	}

	/// <summary>
	/// The returning user of the server's seed signs in from the account screen and reaches my page.
	/// </summary>
	public static GameRun SignedIn(string dataPath = null)
	{
		GameRun game = Visited(dataPath ?? NewDataPath());
		game.Run("tap");
		game.Run("click YesButton");
		return game;
	}

	/// <summary>
	/// A later start of a run's saved data, tapped on through the title's notice to my page.
	/// </summary>
	public static GameRun Restarted(string dataPath)
	{
		GameRun game = Visited(dataPath);
		game.Run("tap");
		for (int i = 0; i < 3 && game.currentScene != "S102_MyPage"; i++)
		{
			game.Run("click OkButton");
			game.Run("tap");
		}
		return game;
	}

	/// <summary>
	/// A new empty folder for a run's saved data.
	/// </summary>
	public static string NewDataPath()
	{
		string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}
}
