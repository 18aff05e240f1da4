/*
 * Groups light upgrade rows into a two-level lookup: first by light type, then from level to that
 * level's row.
 */
using System.Collections.Generic;
using System.Linq;

namespace Master
{
    [System.Serializable]
    public class LightGrowUpList
    {
        public List<LightGrowUp> lightGrowUpList;

        public Dictionary<int, Dictionary<int, LightGrowUp>> GetGrowupList()
        {
            var growuplist = new Dictionary<int, Dictionary<int, LightGrowUp>>();
            // Builds one inner dictionary for each type from 0 to LIGHTTYPE.MAX minus one, so a
            // type with no rows still gets an empty entry and rows with other types are dropped.
            // ToDictionary throws ArgumentException if two rows share a type and level.
            for (int i = 0; i < (int)LIGHTTYPE.MAX; i++)
            {
                var dictionary = lightGrowUpList.Where(x => x.light_type == i)
                    .ToDictionary(x => x.level, x => x);
                growuplist.Add(i, dictionary);
            }

            return growuplist;
        }
    }
}

[System.Serializable]
public class LightGrowUp
{
    public int level;
    public int light_type;
    public int value;
    public int string_point;
    public int rate;
    public int price;
}
