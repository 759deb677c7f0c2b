namespace MatchRemoveGame2NameSpace
{
    public delegate void ScoreEventHandler(object sender, ScoreEventArgs e);
}
