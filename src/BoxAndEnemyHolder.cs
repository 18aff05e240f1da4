/*
 * Ties a box and an enemy found among this object's children into a pair registered with
 * EnemyManager. Once the enemy becomes active, the holder shows a pop icon while a light is on the
 * box. Data and master-data setup pass through to the paired enemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxAndEnemyHolder : MonoBehaviour
{
    [SerializeField] private EnemyPair pair;
    [SerializeField] private PopIconController popIcon;
    [SerializeField] private List<Sprite> boxImageList;
    [SerializeField] private Vector3 spawnPosition;
    [SerializeField] private Animator animator;

    public EnemyPair Pair
    {
        get
        {
            return pair;
        }
    }

    public Master.EnemyData Data
    {
        get
        {
            return pair.Enemy.Data;
        }
        set
        {
            pair.Enemy.Data = value;
        }
    }

    private void Awake()
    {
        Box box = GetComponentInChildren<Box>();
        EnemyBase enemy = GetComponentInChildren<EnemyBase>();
        // Registration happens only when both children are found; otherwise pair keeps its
        // serialized value.
        if (box && enemy)
        {
            pair = SingletonBehaviour<EnemyManager>.Instance.RegisterEnemyAndBox(this, enemy, box);
        }
        enemy.onActive = () =>
          {
              // An enemy id of 0 gets no icon data and no box callbacks, so lights on its box do
              // nothing.
              if (enemy.Data.enemy_id != 0)
              {
                  popIcon.SetData(enemy.Data.enemy_id);
                  box.triggerEnter = OpenPopIcon;
                  box.triggerExit = ClosePopIcon;
              }
          };

        enemy.onInactive = () =>
        {
            popIcon.gameObject.SetActive(false);
        };
    }

    /// <summary>
    /// The icon is shown only while the enemy is active; ClosePopIcon only clears the animator flag
    /// and leaves the icon object active.
    /// </summary>
    public void OpenPopIcon()
    {
        if (pair.Enemy.IsActive)
        {
            popIcon.gameObject.SetActive(true);

            if (animator != null)
            {
                animator.SetBool("isOpen", true);
            }
        }
    }

    public void ClosePopIcon()
    {
        if (animator != null)
        {
            animator.SetBool("isOpen", false);
        }
    }

    public void InitFromMasterData(int object_id)
    {

        pair.Enemy.InitFromMasterData(object_id);
    }

    public void SetBoxMaterial(int id)
    {
        // Integer division: an id of 3005 gives 3005 / 1000 = 3, minus 2, which is material index
        // 1.
        pair.Box.SetMaterial(id /1000-2);
    }
    
}
