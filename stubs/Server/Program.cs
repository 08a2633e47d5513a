// Stand-in for the game's servers: the web API and the multiplayer (AppWarp) server, on 127.0.0.1 only,
// at the ports the clients use (env GAME_API and WARP_SERVER), until killed or Ctrl-C.
using StandInServer;

static string Setting(string name, string fallback)
{
    string value = Environment.GetEnvironmentVariable(name);
    return string.IsNullOrEmpty(value) ? fallback : value;
}

string warpServer = Setting("WARP_SERVER", "127.0.0.1:12346");
int warpPort = int.Parse(warpServer.Substring(warpServer.LastIndexOf(':') + 1));
int webPort = new Uri(Setting("GAME_API", "http://127.0.0.1:8080")).Port;
string dataFile = Setting("SERVER_DATA", "server-data.json");

var warp = WarpServer.Start(warpPort);
var web = WebApi.Start(webPort, dataFile);
Console.WriteLine($"AppWarp stand-in server listening on 127.0.0.1:{warp.Port}");
Console.WriteLine($"Web API stand-in listening on http://127.0.0.1:{web.Port}/ (data in {dataFile})");

var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    stop.Set();
};
stop.Wait();
web.Dispose();
warp.Dispose();
