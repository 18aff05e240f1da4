/*
 * A saveable singleton of stage chip rows, found by chip id, that returns null when the id is
 * absent. Each row records a floor id, whether the chip is an object, and a path string.
 */
using System.Linq;

namespace Master
{
    /// <summary>
    /// ステージチップのマスターデータ
    /// </summary>
    [System.Serializable]
    public class StagePiecesData : SavableSingletonBase<StagePiecesData>
    {
        [UnityEngine.SerializeField] private System.Collections.Generic.List<StagePieceData> m_stagepieceList;

        public StagePiecesData()
        {
        }

        /// <summary>
        /// IDから該当データを返す
        /// </summary>
        /// <param name="id">ステージチップのID</param>
        /// <returns>ヒットしたものを返す。ない場合nullを返す</returns>
        public StagePieceData GetPieceFromId(int id)
        {
            // FirstOrDefault returns the earliest row with the id, so any later rows that repeat a
            // chip id are never returned.
            return m_stagepieceList.FirstOrDefault(x => x.chip_id == id);
        }
    }
}

[System.Serializable]
public class StagePieceData
{
    public int chip_id;
    public int floor_id;
    public bool is_object;
    public string path;

    public override string ToString()
    {
        return $"chip_id:{chip_id},floor_id:{floor_id},is_object:{is_object},path:{path}";
    }
}
