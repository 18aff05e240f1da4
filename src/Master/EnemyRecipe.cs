/*
 * Holds the serialized enemy-to-recipe rows of a saveable singleton and groups them into a lookup
 * from enemy id to every recipe id listed for that enemy. The grouped dictionary is built on the
 * first read of EnemyRecipeDic and then cached, so later changes to the row list do not show up in
 * it. ToString walks that same cached lookup to produce a debug string.
 */
namespace Master
{
    [System.Serializable]
    public class EnemysRecipe : SavableSingletonBase<EnemysRecipe>
    {
        [UnityEngine.SerializeField] private System.Collections.Generic.List<EnemyRecipe> m_enemyrecipeList;

        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> enemyRecipeDic;

        public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> EnemyRecipeDic
        {
            get
            {
                // The null check means only the first read pays for the grouping, and every later
                // read returns the same dictionary instance.
                if (enemyRecipeDic == null)
                {
                    System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> dic =
                        new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
                    foreach (var enemyRecipe in m_enemyrecipeList)
                    {
                        // Rows keep their list order within an enemy. For example, rows (5,10) and
                        // (5,12) give key 5 -> [10,12], and a duplicate row adds the same recipe
                        // id twice.
                        if (dic.ContainsKey(enemyRecipe.enemy_id))
                        {
                            dic[enemyRecipe.enemy_id].Add(enemyRecipe.recipe_id);
                        }
                        else
                        {
                            dic.Add(enemyRecipe.enemy_id, new System.Collections.Generic.List<int>());
                            dic[enemyRecipe.enemy_id].Add(enemyRecipe.recipe_id);
                        }
                    }

                    enemyRecipeDic = dic;
                }

                return enemyRecipeDic;
            }
        }
        public override string ToString()
        {
            string builder = string.Empty;
            foreach (var data in EnemyRecipeDic)
            {
                string recipeBuilder = string.Empty;
                // Every id is followed by a comma, and nothing separates one key from the next, so
                // enemy 5 prints as key:5,value:[10,12,].
                recipeBuilder += "[";
                foreach (int id in data.Value)
                {
                    recipeBuilder += id + ",";
                }
                recipeBuilder += "]";
                builder += $"key:{data.Key},value:{recipeBuilder}";
            }
            return builder;
        }
    }
}

/// <summary>
/// One serialized row that pairs an enemy id with a recipe id; the same enemy may appear in many
/// rows.
/// </summary>
[System.Serializable]
public class EnemyRecipe
{
    public int enemy_id;

    public int recipe_id;
}
