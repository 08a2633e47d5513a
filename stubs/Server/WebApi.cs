// Stand-in for the game's web API (at Constants' URLs, http://game-server.example/Unity/CutPatti/):
// keeps players and feedback in a JSON file and answers the form POSTs made by ApiData and
// LeaderboardObj. It holds no game rules.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public sealed class WebApi : IDisposable
    {
        private class Player
        {
            public string Name { get; set; } = "";
            public string Email { get; set; } = "";
            public long TotalChips { get; set; }
            public long TotalHandPlayed { get; set; }
            public long TotalHandWon { get; set; }
            public string LastLoginDay { get; set; } = "";
            public string UniqueID { get; set; } = "";
            public List<string> References { get; set; } = new List<string>();
        }

        private class Feedback
        {
            public string FacebookID { get; set; }
            public string Name { get; set; }
            public string Text { get; set; }
        }

        private class State
        {
            public Dictionary<string, Player> Players { get; set; } = new Dictionary<string, Player>();
            public List<Feedback> Feedback { get; set; } = new List<Feedback>();
        }

        // A 1x1 transparent PNG, the answer to every picture request.
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFile;
        private State state;
        private DateTime loaded;   // the file's write time when last read or written
        private readonly object gate = new object();

        public int Port { get; }

        private WebApi(int port, string dataFile)
        {
            Port = port;
            this.dataFile = dataFile;
            Load();
        }

        private void Load()
        {
            state = File.Exists(dataFile)
                ? JsonConvert.DeserializeObject<State>(File.ReadAllText(dataFile)) ?? new State()
                : new State();
            loaded = File.Exists(dataFile) ? File.GetLastWriteTimeUtc(dataFile) : default;
        }

        /// <summary>Listens on http://127.0.0.1:{port}/; port 0 picks a free one.</summary>
        public static WebApi Start(int port, string dataFile)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var api = new WebApi(port, dataFile);
            api.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            api.listener.Start();
            new Thread(api.Listen) { IsBackground = true, Name = "WebApi" }.Start();
            return api;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (path.Contains("/picture/"))
                {
                    Send(context.Response, 200, "image/png", BlankPng);
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var form = HttpUtility.ParseQueryString(body);
                JObject answer;
                lock (gate)
                    answer = Answer(path, form);
                int status = answer == null ? 404 : 200;
                answer ??= Reply("error", "Unknown path " + path);
                Send(context.Response, status, "application/json", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
            }
            catch (Exception e)
            {
                Console.WriteLine("WebApi: " + e.Message);
                try { context.Response.Abort(); } catch { }
            }
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        // Called under the lock. Null for a path it does not know.
        private JObject Answer(string path, System.Collections.Specialized.NameValueCollection form)
        {
            bool Is(string end) => path.EndsWith("/" + end, StringComparison.OrdinalIgnoreCase);

            // The file edited by hand meanwhile (a player's LastLoginDay) is read again, as an edit
            // of the service's database would be seen by its next request.
            if (File.Exists(dataFile) && File.GetLastWriteTimeUtc(dataFile) != loaded)
                Load();

            if (Is("user/CurrentTime"))
                return Reply("success", "", new JObject { ["CurrentTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) });

            if (Is("feedback/add"))
            {
                state.Feedback.Add(new Feedback { FacebookID = form["FacebookID"], Name = form["Name"], Text = form["Feedback"] });
                Save();
                return Reply("Success", "Feedback Added!...");
            }

            if (!Is("user/login") && !Is("user/get_chips") && !Is("user/set_chips") && !Is("user/set_hand_played") && !Is("user/set_hand_won"))
                return null;

            string id = form["FacebookID"];
            if (string.IsNullOrEmpty(id))
                return Reply("error", "FacebookID is missing");
            state.Players.TryGetValue(id, out Player player);

            if (Is("user/login"))
                return form["UniqueRefID"] != null ? UseReferralCode(id, form["UniqueRefID"]) : Login(id, player, form);

            if (player == null)
                return Reply("error", "No player with FacebookID " + id);

            if (Is("user/get_chips"))
                return Reply("success", "", new JObject { ["TotalChips"] = player.TotalChips });

            if (Is("user/set_chips"))
            {
                if (!double.TryParse(form["TotalChips"], NumberStyles.Float, CultureInfo.InvariantCulture, out double chips))
                    return Reply("error", "TotalChips is not a number");
                player.TotalChips = (long)Math.Round(chips);
                Save();
                return Reply("success", "Chips Updated Successfully", new JObject { ["TotalChips"] = player.TotalChips });
            }

            string field = Is("user/set_hand_played") ? "TotalHandPlayed" : "TotalHandWon";
            if (!long.TryParse(form[field], NumberStyles.Integer, CultureInfo.InvariantCulture, out long count))
                return Reply("error", field + " is not a number");
            if (field == "TotalHandPlayed")
                player.TotalHandPlayed += count;
            else
                player.TotalHandWon += count;
            Save();
            return Reply("success", field + " Updated Successfully", new JObject
            {
                ["TotalHandPlayed"] = player.TotalHandPlayed,
                ["TotalHandWon"] = player.TotalHandWon
            });
        }

        private JObject Login(string id, Player player, System.Collections.Specialized.NameValueCollection form)
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string message;
            if (player == null)
            {
                player = new Player { UniqueID = NewReferralCode() };
                state.Players[id] = player;
                message = "FirstTime";
            }
            else
            {
                message = player.LastLoginDay == today ? "Today" : "NotToday";
            }
            player.LastLoginDay = today;
            player.Name = form["Name"] ?? player.Name;
            player.Email = form["Email"] ?? player.Email;
            var references = new JArray(player.References);
            player.References.Clear();
            Save();
            return Reply("success", message, new JObject
            {
                ["TotalChips"] = player.TotalChips,
                ["UniqueID"] = player.UniqueID,
                ["TotalHandPlayed"] = player.TotalHandPlayed,
                ["TotalHandWon"] = player.TotalHandWon,
                ["References"] = references
            });
        }

        private JObject UseReferralCode(string id, string code)
        {
            var owner = state.Players.FirstOrDefault(p => p.Value.UniqueID == code && p.Key != id).Value;
            if (string.IsNullOrEmpty(code) || owner == null)
                return Reply("error", "Invalid referral code");
            if (!owner.References.Contains(id))
                owner.References.Add(id);
            Save();
            return Reply("success", "Referral code accepted");
        }

        private string NewReferralCode()
        {
            string code;
            do
                code = Convert.ToHexString(RandomNumberGenerator.GetBytes(4));
            while (state.Players.Values.Any(p => p.UniqueID == code));
            return code;
        }

        private static JObject Reply(string response, string message, JObject data = null)
        {
            return new JObject
            {
                ["response"] = response,
                ["message"] = message,
                ["data"] = data == null ? new JArray() : new JArray(data)
            };
        }

        private void Save()
        {
            string temp = dataFile + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(state, Formatting.Indented));
            File.Move(temp, dataFile, true);
            loaded = File.GetLastWriteTimeUtc(dataFile);
        }
    }
}
