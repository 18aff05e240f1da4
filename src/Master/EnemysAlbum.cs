/*
 * A saveable singleton holds the album master rows for enemies and offers a lookup by enemy id.
 * Each row carries a name, an area, a rarity, three hint texts, a profile text and a stored
 * texture type that is exposed as an AlbumCharaPattern.
 */
using System.Collections.Generic;
using System.Linq;

namespace Master
{
    [System.Serializable]
    public class EnemysAlbum : SavableSingletonBase<EnemysAlbum>
    {
        [UnityEngine.SerializeField] private List<EnemyAlbumData> m_enemyalbumList;

        public List<EnemyAlbumData> enemyAlbumList => m_enemyalbumList;

        public EnemyAlbumData GetEnemyAlbumDataByEnemyID(int enemyId)
        {
            // First throws InvalidOperationException when no row has the id; if several rows share
            // the id, the earliest one in the list wins.
            return enemyAlbumList.First(x => x.enemy_id == enemyId);
        }
    }
}

[System.Serializable]
public class EnemyAlbumData
{
    public int enemy_id;
    public int area_id;
    public string name;
    public int rarity;
    public string hint1;
    public string hint2;
    public string hint3;
    public string profile_text;

    [UnityEngine.SerializeField] private int texture_type;

    /// <summary>
    /// Maps hint number 1, 2 or 3 to its field; any other number, including 0, returns null.
    /// </summary>
    public string hintArray(int id)
    {
        switch (id)
        {
            case 1:
                return this.hint1;
            case 2:
                return this.hint2;
            case 3:
                return this.hint3;
        }

        return null;
    }

    /// <summary>
    /// The serialized integer is cast directly, so a value outside the enum's named members still
    /// converts without error.
    /// </summary>
    public AlbumCharaPattern albumCharaPattern => (AlbumCharaPattern) this.texture_type;

    public override string ToString()
    {
        return $"enemy_id:{enemy_id},area_id:{area_id},name:{name}";
    }
}
