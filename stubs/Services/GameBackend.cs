// Stand-in for the game backend: weekly leaderboards held in memory, keyed by ISO week. It answers on a
// later frame, as a network call would; `refuse` makes it refuse and `silent` makes it never answer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Services.GameBackend;

public class LeaderboardRow
{
    public string id, name;
    public int stars, badge, rank;
}

public class GameBackend
{
    readonly Dictionary<string, Dictionary<string, LeaderboardRow>> weeks = new Dictionary<string, Dictionary<string, LeaderboardRow>>();
    public bool refuse, silent;

    public void Post(string week, string id, string name, int stars, int badge)
    {
        if (!weeks.ContainsKey(week)) weeks[week] = new Dictionary<string, LeaderboardRow>();
        weeks[week][id] = new LeaderboardRow { id = id, name = name, stars = stars, badge = badge };
    }

    /// <summary>The week's best `count` rows.</summary>
    public void GetRows(string week, int count, Action<LeaderboardRow[]> onResult, Action onError)
    {
        Answer(() => onResult(Ranked(week).Take(count).ToArray()), onError);
    }

    /// <summary>The rows within `range` ranks of the player's row; none when the player has no row.</summary>
    public void GetRowsAround(string week, string id, int range, Action<LeaderboardRow[]> onResult, Action onError)
    {
        Answer(() =>
        {
            var rows = Ranked(week);
            int index = rows.FindIndex(r => r.id == id);
            onResult(index < 0 ? new LeaderboardRow[0] : rows.Skip(Math.Max(0, index - range)).Take(2 * range + 1).ToArray());
        }, onError);
    }

    List<LeaderboardRow> Ranked(string week)
    {
        var ranked = weeks.TryGetValue(week, out var rows) ? rows.Values.OrderByDescending(r => r.stars).ToList() : new List<LeaderboardRow>();
        for (int i = 0; i < ranked.Count; i++) ranked[i].rank = i + 1;
        return ranked;
    }

    void Answer(Action onResult, Action onError)
    {
        if (!silent) Network.Later(refuse ? onError : onResult);
    }
}
