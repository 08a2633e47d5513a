using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game on the stand-in servers (started once, on free ports of 127.0.0.1), driven as the
/// example drives it. Each Start is a fresh run of the app: new scene, stored settings and
/// Facebook sign-in, and the game's statics as a new process has them.
/// </summary>
public static class Game
{
	public static readonly WebApi Web;
	public static readonly WarpServer Warp;
	public static readonly string Folder = Path.Combine(Path.GetTempPath(), "cardgame-tests-" + Environment.ProcessId);
	/// <summary>The web API's data file.</summary>
	public static readonly string ServerData = Path.Combine(Folder, "server.json");
	static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();
	static StringWriter output = new StringWriter();
	static readonly TextWriter console = Console.Out;
	static int runs;

	static Game()
	{
		Directory.CreateDirectory(Folder);
		Web = WebApi.Start(0, ServerData);
		Warp = WarpServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_API", "http://127.0.0.1:" + Web.Port);
		Environment.SetEnvironmentVariable("WARP_SERVER", "127.0.0.1:" + Warp.Port);
		Scenes.Install();
		foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, f.GetValue(null)));
	}

	/// <summary>What the game printed since the last Start.</summary>
	public static string Output => output.ToString();

	/// <summary>
	/// Quits the last run and starts a new one at scene 0, with prefs holding the given values
	/// (facebook: the stored Facebook login, signed in as that user).
	/// </summary>
	public static void Start(string facebookUser = null, Dictionary<string, object> prefs = null, bool offline = false)
	{
		Engine.OnApplicationQuit();
		Engine.Frame(0.01f);
		Engine.Reset();
		// Answers to the last run's connection, which a new process would never see.
		com.shephertz.app42.gaming.multiplayer.client.WarpClient.GetInstance().Update();
		FB.Logout();
		foreach (var (field, value) in statics) field.SetValue(null, value);
		output = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(output));
		string prefsFile = Path.Combine(Folder, "prefs" + ++runs + ".json");
		prefs = prefs ?? new Dictionary<string, object>();
		if (facebookUser != null) prefs["IsFaceBookLoggedIn"] = 1;
		File.WriteAllText(prefsFile, JsonConvert.SerializeObject(prefs));
		Environment.SetEnvironmentVariable("PREFS_FILE", prefsFile);
		Environment.SetEnvironmentVariable("FB_USER", facebookUser);
		Environment.SetEnvironmentVariable("OFFLINE", offline ? "1" : null);
		Engine.LoadLevel(0);
		Run(0.2f);
	}

	/// <summary>A typed command, then a few frames, as the example takes it.</summary>
	public static void Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			Program.Command(command);
			Run(0.3f);
		}
	}

	/// <summary>Game time goes by; the servers' answers come in as they do.</summary>
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += Program.FrameTime)
		{
			Engine.Frame(Program.FrameTime);
			Thread.Sleep(1);
		}
	}

	/// <summary>Runs frames until the condition holds (at most 10 s of real time).</summary>
	public static void Until(Func<bool> condition, string what)
	{
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out waiting for " + what + "\n" + Output);
			Engine.Frame(Program.FrameTime);
			Thread.Sleep(2);
		}
	}

	public static void Level(int level) => Until(() => Application.loadedLevel == level, "scene " + level);

	/// <summary>What `show` prints.</summary>
	public static string Screen()
	{
		var before = output.ToString().Length;
		Program.Show();
		return output.ToString().Substring(before);
	}

	public static T Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	public static bool Shown(string name) => Engine.SceneObjects().Any(o => o.name == name && o.activeInHierarchy);

	public static JObject Player(string facebookId) =>
		(JObject)JObject.Parse(File.ReadAllText(ServerData))["Players"][facebookId];

	/// <summary>Runs the steps with every web request going to a closed port of this machine.</summary>
	public static void WebApiDown(Action steps)
	{
		string api = Environment.GetEnvironmentVariable("GAME_API");
		Environment.SetEnvironmentVariable("GAME_API", "http://127.0.0.1:1");
		try { steps(); }
		finally { Environment.SetEnvironmentVariable("GAME_API", api); }
	}

	/// <summary>The stored settings the last run left, to start the next run with.</summary>
	public static Dictionary<string, object> KeptPrefs() =>
		JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Environment.GetEnvironmentVariable("PREFS_FILE")));
}

/// <summary>Another app, or the game's own server played by hand, on the multiplayer server.</summary>
public sealed class Peer : IDisposable
{
	readonly TcpClient tcp = new TcpClient();
	readonly StreamWriter writer;
	readonly BlockingCollection<JObject> inbox = new BlockingCollection<JObject>();
	public readonly string Name;

	public Peer(string name)
	{
		Name = name;
		tcp.Connect("127.0.0.1", Game.Warp.Port);
		writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
		var reader = new StreamReader(tcp.GetStream());
		new Thread(() => { try { for (string l; (l = reader.ReadLine()) != null;) inbox.Add(JObject.Parse(l)); } catch (IOException) { } catch (ObjectDisposedException) { } }) { IsBackground = true }.Start();
		Send(new { op = "connect", user = name });
		Next("onConnectDone");
	}

	public void Send(object request) => writer.WriteLine(JsonConvert.SerializeObject(request));

	/// <summary>The next line with that callback, the game running meanwhile.</summary>
	public JObject Next(string callback, Func<JObject, bool> match = null)
	{
		var clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < 10)
		{
			if (inbox.TryTake(out JObject line, 2) && (string)line["cb"] == callback && (match == null || match(line))) return line;
			Engine.Frame(Program.FrameTime);
		}
		throw new TimeoutException(Name + " got no " + callback + "\n" + Game.Output);
	}

	/// <summary>Room chat of the game server's kind, to the room.</summary>
	public void Chat(string room, NetworkMessageState state, object message) =>
		Send(new { op = "chat", room, message = new tag.network.appwarp.ServerChat(state, JsonConvert.SerializeObject(message)).ToJson() });

	/// <summary>Watches the room and sits in it with that seat and chips.</summary>
	public void Sit(string room, int seat, long chips)
	{
		Send(new { op = "subscribeRoom", room });
		Next("onSubscribeRoomDone");
		Send(new { op = "setCustomUserData", user = Name, data = new Client(Name, Name + " Peer", seat, false, chips, 1, "", 0, 0).GetSerializedData() });
		Next("onSetCustomUserDataDone");
		Send(new { op = "joinRoom", room });
		Next("onJoinRoomDone");
	}

	public void Dispose() => tcp.Close();
}
