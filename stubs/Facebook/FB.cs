// Stand-in for the Facebook SDK for Unity: FB, FBResult and the callback delegates. Sign-in and
// Graph queries are answered from the made-up users in users.json (next to the program); FB_USER
// picks the user that FB.Login signs in (default: the first one in the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook
{
    public enum HttpMethod { GET }
}

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    private const string PictureBase = "http://game-server.example/picture/";

    private class User
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public List<string> Friends { get; set; } = new List<string>();
    }

    private static List<User> users;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = "";

    public static void Init(InitDelegate onInitComplete)
    {
        IsInitialized = true;
        onInitComplete?.Invoke();
    }

    /// <summary>
    /// The scope argument is ignored and no sign-in dialog appears: this stub at once signs in the
    /// users.json user named by FB_USER, or the first one. The Facebook SDK instead asks the player
    /// to log in and grant the requested permissions.
    /// </summary>
    public static void Login(string scope, FacebookDelegate callback = null)
    {
        string id = Environment.GetEnvironmentVariable("FB_USER");
        User user = string.IsNullOrEmpty(id) ? Users().FirstOrDefault() : Find(id);
        if (user == null)
        {
            callback?.Invoke(new FBResult("{}", "No Facebook user with id " + id));
            return;
        }
        IsLoggedIn = true;
        UserId = user.Id;
        callback?.Invoke(new FBResult(new JObject { ["user_id"] = user.Id }.ToString(Formatting.None)));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = "";
    }

    /// <summary>Answers "{id or me}?fields=a,b,c" with id, name, email, picture and friends(.limit(N)).</summary>
    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        // The method and formData arguments are ignored and no Graph request is sent. The answer
        // is built locally and the callback runs before API returns, unlike the SDK, which sends
        // the request and calls back later.
        FBResult result = Answer(query);
        callback?.Invoke(result);
    }

    private static FBResult Answer(string query)
    {
        if (!IsLoggedIn)
            return new FBResult("{}", "Not logged in");

        string[] parts = query.Split('?', 2);
        string path = parts[0].Trim('/');
        User user = Find(path == "me" ? UserId : path);
        if (user == null)
            return new FBResult("{}", "Unknown object: " + path);

        string fields = "id,name";
        if (parts.Length > 1)
            foreach (string pair in parts[1].Split('&'))
                if (pair.StartsWith("fields="))
                    fields = Uri.UnescapeDataString(pair.Substring("fields=".Length));

        var answer = new JObject();
        foreach (string field in fields.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            string name = field.Split('.', '(')[0];
            switch (name)
            {
                case "id": answer["id"] = user.Id; break;
                case "name": answer["name"] = user.Name; break;
                case "email": answer["email"] = user.Email; break;
                case "picture":
                    answer["picture"] = new JObject { ["data"] = new JObject { ["url"] = PictureBase + user.Id } };
                    break;
                case "friends":
                    int limit = int.MaxValue;
                    int open = field.IndexOf(".limit(");
                    if (open >= 0)
                        limit = int.Parse(field.Substring(open + 7).TrimEnd(')'));
                    var list = new JArray();
                    foreach (User friend in user.Friends.Select(Find).Where(f => f != null).Take(limit))
                        list.Add(new JObject { ["id"] = friend.Id, ["name"] = friend.Name });
                    answer["friends"] = new JObject { ["data"] = list };
                    break;
            }
        }
        if (answer["id"] == null)
            answer["id"] = user.Id;
        return new FBResult(answer.ToString(Formatting.None));
    }

    private static User Find(string id) => Users().FirstOrDefault(u => u.Id == id);

    private static List<User> Users()
    {
        if (users == null)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "users.json");
            users = JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(file));
        }
        return users;
    }
}
