/*
 * Base for enemies made by combining. Its grade becomes Stage1 after start-up, and it keeps the
 * basic enemies it is made of.
 */
using System;
using UnityEngine;

public abstract class CombinedEnemyBase : EnemyBase {
    
    protected CombinedEnemyBase()
    {
    }
    
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        grade = EnemyGrade.Stage1;
    }

    public void AddCombinedEnemies(EnemyBase enemy)
    {
        // A combined material adds its own elements, skipping ones already held; a material with
        // no elements must be a BasicEnemy for the cast.
        if (enemy.ElementEnemies.Count > 0)
        {
            foreach (BasicEnemy x in enemy.ElementEnemies)
            {
                if(!elementEnemies.Contains(x))
                {
                    elementEnemies.Add(x);
                }
            }
        }
        else
        {
            elementEnemies.Add((BasicEnemy)enemy);
        }
    }
}
