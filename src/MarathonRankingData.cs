/*
 * Serializable ranking data: a list of ranked entries plus the player's own entry, each of which
 * can print itself as a one-line string for logging.
 */
using System.Collections.Generic;

[System.Serializable]
public class MarathonRankingData

{
    public List<MarathonRankData> ranking;

    public MarathonRankData myrank;

    public override string ToString()
    {
        string data = string.Empty;
        // Each entry is wrapped in brackets and followed by a comma, so a trailing comma always
        // comes before ",rank:".
        foreach (var d in ranking)
        {
            data += $"[{d.ToString()}],";
        }
        return $"Ranking:{data},rank:{myrank}";
    }
}

[System.Serializable]
public class MarathonRankData
{
    public string username;
    public int score;
    public int rank;

    public override string ToString()
    {
        return $"name:{this.username},score:{this.score},rank:{this.rank}";
    }
}
