using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game as a user runs it: the host on a fresh save folder, pointed at the server stand-in
// (started once for all tests on a loopback port) or at a port where nothing answers.
public sealed class TestGame : IDisposable
{
	static Process server;
	static string serverUrl;
	static readonly HttpClient http = new HttpClient();

	public readonly StringWriter Output = new StringWriter();
	public readonly GameHost Host;
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public TestGame(bool withServer = true)
	{
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", withServer ? ServerUrl : "http://127.0.0.1:" + FreePort() + "/");
		UniversalClass.playerData = null;
		UniversalClass.StaminaUpSecondLeft = 0;
		UserInfo.userId = UserInfo.token = UserInfo.userPassword = null;
		Host = new GameHost(Output);
	}

	public static string ServerUrl
	{
		get
		{
			if (server != null) return serverUrl;
			serverUrl = "http://127.0.0.1:" + FreePort() + "/";
			string dll = Path.Combine(AppContext.BaseDirectory, "server", "GameServer.dll");
			server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + serverUrl.TrimEnd('/'))
			{ RedirectStandardOutput = true, RedirectStandardError = true });
			server.OutputDataReceived += (s, e) => { };
			server.BeginOutputReadLine();
			server.BeginErrorReadLine();
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch (Exception) { } };
			for (int i = 0; i < 100; i++)
			{
				try { http.GetAsync(serverUrl + "rest/board/getBoard/1").Wait(); return serverUrl; }
				catch (AggregateException) { System.Threading.Thread.Sleep(100); }
			}
			throw new InvalidOperationException("the server stand-in did not start");
		}
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// A POST to the server stand-in, as the scripts send it; the reply's text.
	public static string Post(string route, string json) =>
		http.PostAsync(ServerUrl + route, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;

	public static string Get(string route) => http.GetStringAsync(ServerUrl + route).Result;

	// A token for an account of the test's own (password "p"), made through the server's routes.
	public static string Token(string id)
	{
		Post("rest/user/signup", "{\"id\":\"" + id + "\",\"password\":\"p\"}");
		return Post("rest/user/login", "{\"id\":\"" + id + "\",\"password\":\"p\"}").Split("\"data\":\"")[1].Split('"')[0];
	}

	// An account made through the server's sign-up route, with its id and password stored where
	// the game keeps them, as a registered device has them.
	public void SignUp(string id, string password)
	{
		Assert.Contains("\"success\":true", Post("rest/user/signup", "{\"id\":\"" + id + "\",\"password\":\"" + password + "\"}"));
		UnityEngine.PlayerPrefs.SetString("USER_ID", id);
		UnityEngine.PlayerPrefs.SetString("PASSWORD", password);
	}

	public void Start() => Host.Start();

	// Runs typed commands; the host's output since the last call.
	public string Run(params string[] commands)
	{
		foreach (string c in commands) Host.Execute(c);
		string text = Output.ToString();
		Output.GetStringBuilder().Clear();
		return text;
	}

	public string Show() => Host.Show();

	// A new player with a name, as character creation saves one: the game starts, loads the
	// save, and goes to the scene given; the player as the game holds it.
	public PlayerData EnterScene(string scene, string name = "测试侠")
	{
		Save(NewPlayer(name));
		Host.Start();
		EngineLoop.LoadScene(scene);
		EngineLoop.Tick();
		return UniversalClass.playerData;
	}

	public static PlayerData NewPlayer(string name)
	{
		var player = new PlayerData();
		player.init();
		player.name = name;
		player.nameGiven = true;
		return player;
	}

	// The save file as the game writes it.
	public void Save(PlayerData player)
	{
		using (FileStream file = File.Create(SavePath))
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, player);
	}

	public string SavePath => Path.Combine(DataPath, "savedPlayerData.gd");

	public void Dispose()
	{
		EngineLoop.Reset();
		UniversalClass.playerData = null;
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
