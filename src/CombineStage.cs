/*
 * Holds two staged enemies, a main and a sub, and fuses them into a new combined enemy when the
 * Recipes master data lists a recipe for their ids. TryGetRecipe looks up the recipe and keeps it.
 * TryCombine reuses that recipe or looks it up again, refuses while GameManager reports failure,
 * then builds the new enemy. It places it at the main material's position as a Stage1 enemy and
 * records its element enemies. It then starts a cut-in whose callback hides both materials under
 * the new enemy, and posts a union guide entry. CheckIsStaged compares pairs regardless of order.
 */
using UnityEngine;

[System.Serializable]
public class CombineStage {
    
    [SerializeField] EnemyBase stagedMaterial1;
    [SerializeField] EnemyBase stagedMaterial2;

    private Recipe recipe;


    public CombineStage(EnemyBase enemy1, EnemyBase enemy2)
    {
        stagedMaterial1 = enemy1;
        stagedMaterial2 = enemy2;
    }

    public EnemyBase MainMaterial
    {
        get
        {
            return stagedMaterial1;
        }
    }

    public EnemyBase SubMaterial
    {
        get
        {
            return stagedMaterial2;
        }
    }

    public bool TryGetRecipe()
    {
        // The ids are passed main first, then sub; a null result means this pair has no recipe.
        recipe = SavableSingletonBase<Master.Recipes>.Instance.GetRecipe(stagedMaterial1.Data.enemy_id, stagedMaterial2.Data.enemy_id);
        if (recipe == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 現在の素材から、新たな敵を作成する。
    /// </summary>
    /// <param name="combinedEnemy">作成された獣（失敗時にはnull）</param>
    /// <returns>成功時にはtrue、失敗時にはfalse</returns>
    public bool TryCombine(out CombinedEnemyBase combinedEnemy, System.Action cutInCallback = null)
    {
        if (recipe == null || SingletonBehaviour<GameManager>.Instance.IsFaild)
        {
            // A recipe found by TryGetRecipe earlier is looked up again; the game-failed check
            // runs either way.
            if (!TryGetRecipe()||SingletonBehaviour<GameManager>.Instance.IsFaild)
            {
                combinedEnemy = null;
                return false;
            }
        }
        // A clone of EnemyManager's combined-enemy prefab, placed under its root at the main
        // material's position with scale reset to one.
        CombinedEnemyBase enemy = Object.Instantiate(SingletonBehaviour<EnemyManager>.Instance.combinedEnemy);
        enemy.transform.SetParent(SingletonBehaviour<EnemyManager>.Instance.combinedEnemiesRoot.transform);
        enemy.transform.position = stagedMaterial1.transform.position;
        enemy.transform.localScale = Vector3.one;

        // The enemy is set up from the recipe's after_enemy_id before its grade is set and it is
        // activated.
        enemy.InitFromMasterData(recipe.after_enemy_id,true);
        enemy.UpdateSpriteUnderPosition();
        enemy.Grade = EnemyBase.EnemyGrade.Stage1;
        enemy.SetEnemyActive(true);

        // Main first, then sub; materials that are combined enemies are flattened into their basic
        // elements.
        enemy.AddCombinedEnemies(stagedMaterial1);
        enemy.AddCombinedEnemies(stagedMaterial2);

        //以下カットイン
        SingletonBehaviour<GameManager>.Instance.StartCutIn(                    
            MainMaterial.Data.enemy_id,
            SubMaterial.Data.enemy_id,
            recipe.after_enemy_id,
            () =>
            {
                // Runs when the cut-in calls back, so both materials stay visible in place until
                // then; this effect plays at the sub material's old position.
                SingletonBehaviour<EffectManager>.Instance.Effect(EffectName.UnionMaterialEffect, stagedMaterial2.transform.position);
                //Objectのsetactiveを切り替えているのでカットイン中はactiveではない
                stagedMaterial1.transform.SetParent(enemy.transform);
                stagedMaterial2.transform.SetParent(enemy.transform); 
                stagedMaterial1.transform.localPosition = Vector3.zero;
                stagedMaterial2.transform.localPosition = Vector3.zero;

                stagedMaterial1.gameObject.SetActive(false);
                stagedMaterial2.gameObject.SetActive(false);
                // By now both materials sit at local zero under the new enemy, so this effect
                // plays at the combined enemy's position.
                SingletonBehaviour<EffectManager>.Instance.Effect(EffectName.UnionEffect, stagedMaterial1.transform.position);    
                if (cutInCallback != null)
                {
                    cutInCallback();
                }
            }

            );
        // Set right after starting the cut-in rather than inside its callback; the setter raises
        // the new enemy's onChangeCurrentArea.
        enemy.CurrentAreaName = stagedMaterial1.CurrentAreaName;
        enemy.PastAreaName = enemy.CurrentAreaName;

        //以下ガイド
        SingletonBehaviour<GameManager>.Instance.GetGuideLog.CreateGuide(
            enemy.CurrentAreaName,
            LogMode.Union,
            EnemyBase.EnemyGrade.Stage1);
        combinedEnemy = enemy;

        return true;

    }

    /// <summary>
    /// Returns null whenever TryCombine fails.
    /// </summary>
    public CombinedEnemyBase Combine(System.Action cutInCallback = null)
    {
        CombinedEnemyBase combinedEnemy;
        TryCombine(out combinedEnemy, cutInCallback);

        return combinedEnemy;
    }

    public bool CheckIsStaged(CombineStage stage)
    {
        return CheckIsStaged(stage.stagedMaterial1, stage.stagedMaterial2);
    }

    /// <summary>
    /// Order does not matter: (a, b) matches a stage holding (b, a).
    /// </summary>
    public bool CheckIsStaged(EnemyBase enemy1, EnemyBase enemy2)
    {
        if(stagedMaterial1 == enemy1 && stagedMaterial2 == enemy2)
        {
            return true;
        }
        else if(stagedMaterial1 == enemy2 && stagedMaterial2 == enemy1)
        {
            return true;
        }

        return false;
    }
}
