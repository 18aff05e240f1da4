/*
 * A saveable singleton of per-enemy behaviour rows, where each row is identified by the
 * combination of enemy, stage and difficulty. Its single lookup picks the row that matches all
 * three.
 */
using System.Collections.Generic;
using System.Linq;

namespace Master
{
    [System.Serializable]
    public class EnemiesData : SavableSingletonBase<EnemiesData>
    {
        [UnityEngine.SerializeField] public List<EnemyData> m_enemydataList = new List<EnemyData>();

        public List<EnemyData> enemyDataList => m_enemydataList;

        /// <summary>
        /// Stage and difficulty default to 1, so GetEnemyData(3) looks for enemy 3 on stage 1 at
        /// difficulty 1. First throws if no row matches all three ids, and returns the earliest row
        /// when several do.
        /// </summary>
        public EnemyData GetEnemyData(int enemyId, int stage_id = 1, int difficulty_id = 1)
        {
            return enemyDataList.Where(x => x.enemy_id == enemyId).Where(x => x.stage_id == stage_id)
                .Where(x => x.difficulty_id == difficulty_id).First();
        }
    }

    /// <summary>
    /// One behaviour row of plain integers read from master data; a field missing from the data
    /// stays 0.
    /// </summary>
    [System.Serializable]
    public class EnemyData
    {
        public int enemy_id = default;
        public int stage_id = default;
        public int difficulty_id = default;
        public int spawn_weight = default;
        public int speed = default;
        public int view_range = default;
        public int view_angle = default;
        public int freeze_time = default;
        public int recover_time = default;
        public int check_interval = default;
        public int enemy_type = default;
        public int move_type = default;
    }
}
