/*
 * Serializable pairing of an enemy with its box that exposes both read-only and forwards
 * activation requests to the enemy's SetEnemyActive.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyPair
{
    [SerializeField] private EnemyBase enemy;
    [SerializeField] private Box box;

    public EnemyPair(EnemyBase enemy, Box box)
    {
        this.enemy = enemy;
        this.box = box;
    }

    public EnemyBase Enemy => enemy;
    public Box Box => box;

    public void SetEnemyActive(bool value, Vector3? spawnWorldPosition = null)
    {
        enemy.SetEnemyActive(value, spawnWorldPosition);
    }
}
