namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Signature for handlers that receive a ScoreEventArgs reply.
    /// </summary>
    public delegate void ScoreEventHandler(object sender, ScoreEventArgs e);

    /// <summary>
    /// Carries the reply text of a finished ScoreRequests request.
    /// </summary>
    public class ScoreEventArgs : System.EventArgs
    {
        public string result;

        /// <summary>
        /// The text is stored exactly as given, including null or empty.
        /// </summary>
        public ScoreEventArgs(string result)
        {
            this.result = result;
        }
    }
}
