using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Posts form data to the online score service (Scoreoid) or the studio's site without
    /// holding up the game. The reply is queued and RequestSuccessful is raised on the game
    /// loop, from DispatchCompleted, which runs once a frame. Unreachable servers and failed
    /// requests are ignored: no event is raised.
    /// The environment variable COLLAPSTICKS_SCORE_SERVER (e.g. http://127.0.0.1:5080), when set,
    /// takes the place of the scheme, host and port of every requested URI.
    /// </summary>
    public class ScoreRequests
    {
        public const string ServerVariable = "COLLAPSTICKS_SCORE_SERVER";

        private static readonly HttpClient client = new HttpClient();
        private static readonly Queue<KeyValuePair<ScoreRequests, ScoreEventArgs>> completed = new Queue<KeyValuePair<ScoreRequests, ScoreEventArgs>>();

        public event ScoreEventHandler RequestSuccessful;

        public void ProcessRequest(string uri, string postData)
        {
            Uri target;
            try
            {
                target = new Uri(uri);
                target = OnServer(target) ?? target;
            }
            catch (UriFormatException)
            {
                return;
            }

            _ = Send(target, postData ?? "");
        }

        /// <summary>
        /// The URI with the scheme, host and port of the COLLAPSTICKS_SCORE_SERVER setting, or null
        /// when the setting is not there.
        /// </summary>
        public static Uri OnServer(Uri uri)
        {
            string server = Environment.GetEnvironmentVariable(ServerVariable);
            if (string.IsNullOrEmpty(server))
                return null;

            Uri serverUri = new Uri(server);
            UriBuilder builder = new UriBuilder(uri);
            builder.Scheme = serverUri.Scheme;
            builder.Host = serverUri.Host;
            builder.Port = serverUri.Port;
            return builder.Uri;
        }

        private async Task Send(Uri target, string postData)
        {
            try
            {
                using (StringContent content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded"))
                using (HttpResponseMessage response = await client.PostAsync(target, content).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        return;

                    string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    lock (completed)
                        completed.Enqueue(new KeyValuePair<ScoreRequests, ScoreEventArgs>(this, new ScoreEventArgs(text)));
                }
            }
            catch (Exception)
            {
                // no network or no server: the game goes on without the reply
            }
        }

        /// <summary>
        /// Raises RequestSuccessful for the replies that have arrived since the last call.
        /// Called once a frame from the game loop.
        /// </summary>
        public static void DispatchCompleted()
        {
            while (true)
            {
                KeyValuePair<ScoreRequests, ScoreEventArgs> reply;
                lock (completed)
                {
                    if (completed.Count == 0)
                        return;
                    reply = completed.Dequeue();
                }

                ScoreEventHandler handler = reply.Key.RequestSuccessful;
                if (handler != null)
                    handler(reply.Key, reply.Value);
            }
        }
    }
}
