/*
 * Keeps the player's album entries, each linked lazily to its enemy album master row, and groups
 * them for display. Regular entries are grouped by area. Entries from the union area are split
 * into pages of ten under keys that start at 2. CompList adds a closed entry for each master enemy
 * the player lacks, so new enemies appear in the groupings only after it has run.
 */
using System.Collections.Generic;
using System.Linq;
using Master;

/// <summary>
/// userのアルバムデータリスト
/// </summary>
[System.Serializable]
public class UserAlbumList
{
    [UnityEngine.SerializeField] private List<UserAlbumData> albumList;

    /// <summary>
    /// The area id whose entries GetUnionAlbumDic splits into pages, and which
    /// GetExhibitionAlbumDic leaves out.
    /// </summary>
    private const int UNION_AREA_ID = 7;

    public Dictionary<int, List<UserAlbumData>> GetExhibitionAlbumDic()
    {
        // Entries are sorted by enemy id before grouping, so each area's list is in enemy id
        // order. Reading enemyData throws if an entry's enemy has no album master row.
        return albumList.OrderBy(x => x.enemy_id)
            .Where(x => x.enemyData.area_id != UNION_AREA_ID).ToLookup(album => album.enemyData.area_id)
            .ToDictionary(album => album.Key, album => album.ToList());
    }

    public Dictionary<int, List<UserAlbumData>> GetUnionAlbumDic()
    {
        var unionDataList = albumList.OrderBy(x => x.enemy_id)
            .Where(x => x.enemyData.area_id == UNION_AREA_ID).ToList();
        Dictionary<int, List<UserAlbumData>> unionDataDic = new Dictionary<int, List<UserAlbumData>>();
        for (int i = 0; i < unionDataList.Count; i++)
        {
            // The key is i/10 + 2, so entries 0–9 go to page 2 and entries 10–19 to page 3. For
            // example, 25 union entries fill pages 2, 3 and 4 with 10, 10 and 5 entries.
            if (!unionDataDic.ContainsKey(i/10 + 2))
            {
                unionDataDic.Add(i/10 + 2,new List<UserAlbumData>());
            }
            unionDataDic[i/10 + 2].Add(unionDataList[i]);
        }
        return unionDataDic;
    }

    public void CompList()
    {
        // マスターデータの比較
        var enemyMaster = EnemysAlbum.Instance.enemyAlbumList;
        for (int i = 0; i < enemyMaster.Count; i++)
        {
            // The comparison goes through enemyData, which loads and caches each existing entry's
            // master row as it is checked.
            if (!albumList.Exists(x => x.enemyData.enemy_id == enemyMaster[i].enemy_id))
            {
                albumList.Add(new UserAlbumData(enemyMaster[i].enemy_id));
            }
        }
    }
}

[System.Serializable]
public class UserAlbumData
{
    public int enemy_id;
    public bool is_open;
    public int open_hint;

    /// <summary>
    /// Cached master row, filled on the first read of enemyData.
    /// </summary>
    private EnemyAlbumData enemydata;

    /// <summary>
    /// New entries start closed, with no hints revealed.
    /// </summary>
    public UserAlbumData(int id)
    {
        enemy_id = id;
        is_open = false;
        open_hint = 0;
    }

    public EnemyAlbumData enemyData
    {
        get
        {
            if (enemydata == null)
            {
                enemydata = EnemysAlbum.Instance.GetEnemyAlbumDataByEnemyID(enemy_id);
            }
            return enemydata;
        }
    }

    public override string ToString()
    {
        return $"enemy_id:{enemy_id},is_open:{is_open},open_hint:{open_hint},enemydata:{enemyData.ToString()}";
    }
}
