/*
 * A saveable singleton of stage rows, each identified by stage and difficulty. Each row can turn
 * its comma- and newline-separated map text into a height-by-width integer grid. The grid is
 * parsed on the first read of map and then cached. A parse failure is logged and yields null,
 * which leaves the cache empty, so the next read tries to parse again.
 */
using System.Linq;
using UnityEngine;

namespace Master
{
    [System.Serializable]
    public class StagesData : SavableSingletonBase<StagesData>
    {
        [UnityEngine.SerializeField] private System.Collections.Generic.List<StageData> m_stageList;
        
        public System.Collections.Generic.List<StageData> stageDataList => m_stageList;

        public StageData GetStageData(int stageID, int difficultyID)
        {
            // First throws if no row matches both ids, and GetStageTime passes that exception on
            // to its caller.
            return stageDataList.Where(x => x.stage_id == stageID).First(x => x.difficulty_id == difficultyID);
        }

        public int GetStageTime(int stageID, int difficultyID)
        {
            var stage = this.GetStageData(stageID, difficultyID);
            return stage.time;
        }
    }
}

[System.Serializable]
public class StageData
{
    public int stage_id;
    public int difficulty_id;
    public int time;
    public int map_width;
    public int map_height;
    public string map_data;
    public int attenuation;
    public int battery_count;
    public int enemy_count;
    public int reward_coin;
    public int weather;

    /// <summary>
    /// Cache for the parsed grid; it stays null until map is first read, and also after a failed
    /// parse.
    /// </summary>
    private int[,] Map;
    
    private char[] separators = new char[2] { ',', '\n' };

    public int[,] map
    {
        get
        {
            if (Map == null)
            {
                Map = GetMapToInt();
            }

            return Map;
        }
    }

    private int[,] GetMapToInt()
    {
        // Both separators split the text, so a line end counts like a comma and the cells form one
        // flat list.
        string[] strarray = map_data.Split(separators);
        int[,] array = new int[map_height, map_width];
        try
        {
            for (int i = 0; i < map_height; i++)
            {
                for (int j = 0; j < map_width; j++)
                {
                    // Cell (i, j) is read from flat index j + map_width*i; for example, with width
                    // 3, row 1 column 2 is index 5. Too few cells or a non-numeric cell throws,
                    // and the catch below handles it.
                    array[i, j] = int.Parse(strarray[j + (map_width * i)]);
                }
            }

            return array;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            return null;
        }
    }

    public override string ToString()
    {
        return "stage_id:" + stage_id + ",difficulty_id:" + difficulty_id;
    }
}
