/// <summary>
/// One row of a tournament leaderboard as the popups show it.
/// </summary>
public class TournamentUserData
{
    public int Rank;
    public string Username;
    public int StarCount;
    public bool IsItMe;
    public int Badge;
}
