/*
 * Tracks the enemies of a stage and drives their combining. Each enemy is registered with its box
 * as an EnemyPair, and StageEnemy matches two enemies through a CombineStage recipe. Once the game
 * starts, a coroutine forces a combine every 30 seconds until the game is cleared or failed. When
 * no candidate enemy is active, CheckExistActiveEnemy fires onAnnihilation once, and ToStaticEnemy
 * strips an enemy of its sensor, physics, box and holder components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : SingletonBehaviour<EnemyManager>
{
	/// <summary>今回のステージで合体し得る敵メモ</summary>
	[SerializeField]
	public List<EnemyPair> candidateEnemyPairs;
	/// <summary>生成された敵のレジストリ</summary>
	public List<EnemyBase> becamedEnemies;
	public delegate void EnemyManagerEvent();
	/// <summary>
	/// Starts as an empty lambda so onAnnihilation() can be invoked without a null check even when
	/// nobody subscribed.
	/// </summary>
	public EnemyManagerEvent onAnnihilation = () => { };
	/// <summary>
	/// Set once when annihilation is detected and never cleared here, so onAnnihilation runs at
	/// most once per instance.
	/// </summary>
	private bool isAnnihilation = false;
	public CombinedEnemyBase combinedEnemy;

	/// <summary>今回のステージで合体された敵すべての情報</summary>
	[SerializeField]
	public List<CombineStage> combineStage;
	public Transform combinedEnemiesRoot;
	public Pool footStampEffectPool;

	public List<int> EnemiesIds
	{
		get
		{
			List<int> list = new List<int>();
			foreach (var enemy in becamedEnemies)
			{
				list.Add(enemy.Data.enemy_id);
			}
			return list;
		}
	}

	/// <summary>
	/// どちらかの敵にアクセスしたとき、すでに片方にアクセスされていないかを確認する
	/// </summary>
	/// <param name="materialEnemy1"></param>
	/// <param name="materialEnemy2"></param>
	public void StageEnemy(EnemyBase materialEnemy1, EnemyBase materialEnemy2)
	{
		var stage = new CombineStage(materialEnemy1, materialEnemy2);

		// Pairs without a recipe are dropped at once and never kept as pending stages.
		if (!stage.TryGetRecipe())
		{
			return;
		}

		// The first call for a pair stores a pending stage, and a later call that CheckIsStaged
		// matches performs the combine and drops the pending entry; returning right after Remove
		// keeps the foreach from continuing over the changed list.
		foreach (var s in combineStage)
		{
			if (s.CheckIsStaged(stage))
			{
				s.Combine();
				combineStage.Remove(s);
				return;
			}
		}

		combineStage.Add(stage);
	}


	void Start()
	{
		if (candidateEnemyPairs == null)
		{
			candidateEnemyPairs = new List<EnemyPair>();
		}

		if (becamedEnemies == null)
		{
			becamedEnemies = new List<EnemyBase>();
		}

		if (combineStage == null)
		{
			combineStage = new List<CombineStage>();
		}

		CreateCombinedEnemiesRoot();
	}

	private void OnEnable()
	{
		SingletonBehaviour<GameManager>.Instance.onStartGame += OnStartGame;
	}

	private void OnDisable()
	{
		// GameManager may already be destroyed when this component is disabled; these checks skip
		// unsubscribing in that case.
		if (null == SingletonBehaviour<GameManager>.Instance) return;

		if (SingletonBehaviour<GameManager>.Instance.onStartGame == null) return;

		SingletonBehaviour<GameManager>.Instance.onStartGame -= OnStartGame;
	}

	private void OnStartGame()
	{
		StartCoroutine(RegularyTryForceCombine());
	}

	IEnumerator RegularyTryForceCombine()
	{
		var gameManager = GameManager.Instance;

		// The condition is checked before each 30-second wait, so the first forced combine comes
		// 30 seconds after the game starts.
		while (!gameManager.IsClear && !gameManager.IsFaild)
		{
			yield return new WaitForSeconds(30);

			ForceRandomCombine();
		}
	}

	#region CombineEnemies

	#region Combined Enemies Root

	private void CreateCombinedEnemiesRoot()
	{
		combinedEnemiesRoot = new GameObject("CombinedEnemies").transform;
		combinedEnemiesRoot.position = Vector3.zero;
		// A new root is created on every Start, placed at the origin with a uniform scale of 10.
		combinedEnemiesRoot.localScale = new Vector3(10, 10, 10);
	}

	#endregion

	#endregion

	private void SetActiveOneEnemy(EnemyPair pair, bool value)
	{
		pair.SetEnemyActive(value);
	}

	private void SetActiveAllEnemy(bool value)
	{
		foreach (var pair in candidateEnemyPairs)
		{
			pair.SetEnemyActive(value);
		}
	}

	public EnemyPair RegisterEnemyAndBox(BoxAndEnemyHolder holder, EnemyBase enemy, Box box)
	{
		enemy.MyHolder = holder;
		box.MyHolder = holder;

		if (candidateEnemyPairs == null)
		{
			candidateEnemyPairs = new List<EnemyPair>();
		}

		var pair = new EnemyPair(enemy, box);

		candidateEnemyPairs.Add(pair);

		return pair;
	}

	/// <summary>
	/// 敵をランダムで選出
	/// </summary>
	public void RandomSelectEnemy()
	{
		// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
		// Count-1; at least one pair must be registered.
		int randomSelect = Random.Range(0, candidateEnemyPairs.Count);

		candidateEnemyPairs[randomSelect].SetEnemyActive(true);
	}

	/// <summary>
	/// 有効化中の敵がいるかどうかをチェックする。
	/// </summary>
	public bool IsExistActiveEnemy()
	{
		foreach (var pair in candidateEnemyPairs)
		{
			if (pair.Enemy.IsActive)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// いない場合はすべての敵がそろっているわけではないのでゲームオーバーとする。
	/// </summary>
	public void CheckExistActiveEnemy()
	{
		if (IsExistActiveEnemy() || isAnnihilation)
		{
			return;
		}
		isAnnihilation = true;
		StartCoroutine(OnAnnihilation());
	}
	IEnumerator OnAnnihilation()
	{
		yield return new WaitForSeconds(0.1f);

		onAnnihilation();
	}



	/// <summary>
	/// 最寄り敵の検索
	/// 乗り物用
	/// </summary>
	/// <param name="target">自分のトランスフォーム情報</param>
	/// <returns></returns>
	public EnemyBase GetNearestEnemy(Transform target)
	{
		float distance = 0;
		// 0 marks that no enemy has been found yet, and null is returned when no active enemy is
		// listed.
		float nearestDistance = 0;
		EnemyBase enemyBase = null;

		foreach (var enemy in becamedEnemies)
		{
			if (enemy == null || (!enemy.IsActive)) continue;

			distance = Vector3.Distance(target.transform.position, enemy.transform.position);

			// nearestDistance holds the smallest distance found so far; 0 means none yet, so an enemy
			// at exactly distance 0 does not stay the pick.
			if (nearestDistance == 0 || nearestDistance > distance)
			{
				nearestDistance = distance;
				enemyBase = enemy;
			}
		}

		return enemyBase;
	}


	public void ToStaticEnemy(GameObject enemy)
	{
		ToStaticEnemy(enemy.transform);
	}

	public void ToStaticEnemy(EnemyBase enemy)
	{
		// Only components are removed, and the enemy's GameObject stays in the scene. Unity defers
		// Destroy to the end of the frame, which is why enemy.Agent can still be read after
		// Destroy(enemy).
		Destroy(enemy.SensorPivot.gameObject);

		foreach (var collider in enemy.BodyColliders)
		{
			Destroy(collider);
		}
		Destroy(enemy.Rigid);
		Destroy(enemy.MyHolder.Pair.Box);
		Destroy(enemy.MyHolder);
		Destroy(enemy);
		Destroy(enemy.Agent);
	}

	public void ToStaticEnemy(Transform enemy)
	{
		var enemyBase = enemy.GetComponent<EnemyBase>();

		if (enemyBase)
		{
			ToStaticEnemy(enemyBase);
		}
		else
		{
			AppDebug.LogError("Faild ToStaticEnemy(Transform)");
		}
	}

	public void ToStaticEnemy(int enemy_id)
	{
		bool found = false;
		for (int i = 0; i < candidateEnemyPairs.Count; i++)
		{
			var pair = candidateEnemyPairs[i];
			
			// Every matching pair is made static; the error is logged only when none matched.
			if (pair.Enemy.Data.enemy_id == enemy_id)
			{
				ToStaticEnemy(pair.Enemy);
				found = true;
			}
		}

		if (!found) AppDebug.LogError("Faild ToStaticEnemy(int)");
	}


    public void ForceRandomCombine()
    {
	    // Walks becamedEnemies in list order and combines the first pair of two distinct enemies
	    // whose GameObjects are active, that are in neither the Inactive nor the Restraint state,
	    // and for which CombineStage finds a recipe; each call performs at most one combine.
	    foreach (var material1 in becamedEnemies)
	    {
		    if (!material1.gameObject.activeSelf)
		    {
			    continue;
		    }

		    if (material1.CheckCurrentState(EnemyBase.EnemySimpleState.Inactive))
		    {
			    continue;
		    }

		    if (material1.CheckCurrentState(EnemyBase.EnemySimpleState.Restraint))
		    {
			    continue;
		    }

		    foreach (var material2 in becamedEnemies)
		    {
			    if (material1 == material2)
			    {
				    continue;
			    }

			    if (!material2.gameObject.activeSelf)
			    {
				    continue;
			    }

			    if (material2.CheckCurrentState(EnemyBase.EnemySimpleState.Inactive))
			    {
				    continue;
			    }

			    if (material2.CheckCurrentState(EnemyBase.EnemySimpleState.Restraint))
			    {
				    continue;
			    }

			    var stage = new CombineStage(material1, material2);

			    if (stage.TryGetRecipe())
			    {
				    stage.Combine();
				    return;
			    }
		    }
	    }
    }
}
