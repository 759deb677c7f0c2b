// Stand-in for Scoreoid (the online score service: api/createPlayer, api/editPlayer, api/createScore)
// and the studio's Facebook page (fb/index.php?id=X counts as player X liking the page,
// fb/checklike.php?id=X answers "1 " once X has liked it, otherwise "0").
// Written from the game's callers (LevelHandler, LevelPackSelectionScreen); everything is kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace Collapsticks.Stubs
{
    public class Player
    {
        public string Username;
        public string Platform;
        public int TimePlayed;
        public int UnlockedLevels;
    }

    public class Score
    {
        public string Username;
        public int Value;
        public int Difficulty;      // the game posts the pack number here
        public string Platform;     // the game posts the level number here
    }

    public class ScoreServer
    {
        private readonly object gate = new object();
        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        private readonly List<Score> scores = new List<Score>();
        private readonly HashSet<string> likes = new HashSet<string>();
        private HttpListener listener;
        private Thread thread;

        public string Prefix { get; private set; }

        /// <summary>Starts serving on prefix (e.g. "http://127.0.0.1:5080/"); null picks a free loopback port. Returns the prefix.</summary>
        public string Start(string prefix = null)
        {
            if (prefix == null)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                prefix = "http://127.0.0.1:" + port + "/";
            }
            if (!prefix.EndsWith("/"))
                prefix += "/";

            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Prefix = prefix;

            thread = new Thread(Serve) { IsBackground = true, Name = "ScoreServer" };
            thread.Start();
            return prefix;
        }

        public void Stop()
        {
            if (listener == null)
                return;
            listener.Close();
            thread.Join();
            listener = null;
        }

        public List<Player> Players
        {
            get { lock (gate) return new List<Player>(players.Values); }
        }

        public Player GetPlayer(string username)
        {
            lock (gate)
                return players.TryGetValue(username, out Player p) ? p : null;
        }

        public List<Score> Scores
        {
            get { lock (gate) return new List<Score>(scores); }
        }

        public bool HasLiked(string id)
        {
            lock (gate)
                return likes.Contains(id);
        }

        private void Serve()
        {
            HttpListener current = listener;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;     // stopped
                }

                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("ScoreServer: " + e.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = "";
            if (request.HasEntityBody)
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

            NameValueCollection form = HttpUtility.ParseQueryString(body);
            NameValueCollection query = request.QueryString;
            string path = request.Url.AbsolutePath.TrimEnd('/');

            int status = 200;
            string contentType = "text/xml; charset=utf-8";
            string answer;

            lock (gate)
            {
                switch (path)
                {
                    case "/api/createPlayer":
                        answer = CreatePlayer(form);
                        break;
                    case "/api/editPlayer":
                        answer = EditPlayer(form);
                        break;
                    case "/api/createScore":
                        answer = CreateScore(form);
                        break;
                    case "/fb/index.php":
                        contentType = "text/html; charset=utf-8";
                        if (string.IsNullOrEmpty(query["id"]))
                        {
                            status = 400;
                            answer = "<html><body>No id.</body></html>";
                        }
                        else
                        {
                            likes.Add(query["id"]);
                            answer = "<html><body>Thanks for liking Collapsticks!</body></html>";
                        }
                        break;
                    case "/fb/checklike.php":
                        contentType = "text/plain; charset=utf-8";
                        answer = query["id"] != null && likes.Contains(query["id"]) ? "1 " : "0";
                        break;
                    default:
                        status = 404;
                        contentType = "text/plain; charset=utf-8";
                        answer = "Not found";
                        break;
                }
            }

            Console.WriteLine("ScoreServer: " + request.HttpMethod + " " + request.Url.PathAndQuery + " " + body + " -> " + status + " " + answer);

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // Scoreoid answers in the format asked for (response=XML): <success> or <error>.
        private static string Success(string text)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<success>" + System.Security.SecurityElement.Escape(text) + "</success>";
        }

        private static string Error(string text)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<error>" + System.Security.SecurityElement.Escape(text) + "</error>";
        }

        private string CreatePlayer(NameValueCollection form)
        {
            string username = form["username"];
            if (string.IsNullOrEmpty(username))
                return Error("username is required");
            if (players.ContainsKey(username))
                return Error("player " + username + " already exists");

            Player player = new Player { Username = username };
            Apply(player, form);
            players[username] = player;
            return Success("The player has been created");
        }

        private string EditPlayer(NameValueCollection form)
        {
            string username = form["username"];
            if (string.IsNullOrEmpty(username))
                return Error("username is required");

            Apply(FindOrAdd(username), form);
            return Success("The player has been updated");
        }

        private string CreateScore(NameValueCollection form)
        {
            string username = form["username"];
            if (string.IsNullOrEmpty(username))
                return Error("username is required");
            if (!int.TryParse(form["score"], out int value))
                return Error("score is required");

            FindOrAdd(username);
            int.TryParse(form["difficulty"], out int difficulty);
            scores.Add(new Score { Username = username, Value = value, Difficulty = difficulty, Platform = form["platform"] });
            return Success("The score has been saved");
        }

        // Scores and edits may come from a player registered while this server was not running.
        private Player FindOrAdd(string username)
        {
            if (!players.TryGetValue(username, out Player player))
            {
                player = new Player { Username = username };
                players[username] = player;
            }
            return player;
        }

        private static void Apply(Player player, NameValueCollection form)
        {
            if (form["platform"] != null)
                player.Platform = form["platform"];
            if (int.TryParse(form["time_played"], out int timePlayed))
                player.TimePlayed = timePlayed;
            if (int.TryParse(form["unlocked_levels"], out int unlocked))
                player.UnlockedLevels = unlocked;
        }
    }
}
