/*
 * Serializable marathon records. The first is a summary of reached floor, score and whether a save
 * exists. The second is a save snapshot built from floor, coin and score, which can also be
 * flattened into a dictionary with string keys.
 */
using System.Collections.Generic;

[System.Serializable]
public class UserMarathonData
{
    public int reach_floor;
    public int score;
    public bool save_exist;

    public override string ToString()
    {
        return $"reachfloor:{reach_floor},score:{score},save_exist:{save_exist}";
    }
}
[System.Serializable]

public class UserMarathonSave
{
    public int reach_floor;
    public int coin;
    public int score;
    public UserLightData user_light;
    public UserMarathonSave(int reach_floor, int coin, int score)
    {
        this.reach_floor = reach_floor;
        this.coin = coin;
        this.score = score;
        // The light state starts null and has to be assigned separately.
        user_light = null;
    }

    public override string ToString()
    {
        return $"reach_flor:{reach_floor},coin:{coin},score:{score}";
    }

    /// <summary>
    /// Only floor, coin and score are included, each under a key equal to its field name;
    /// user_light is left out.
    /// </summary>
    public Dictionary<string,int> ToDictionary()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        dic.Add("reach_floor",reach_floor);
        dic.Add("coin",coin);
        dic.Add("score",score);
        return dic;
    }
}
