/*
 * Keeps the state of one play session as a singleton: the difficulty and floor picked at the start
 * scene, the ride and search item ids and light values chosen with them, the result data handed
 * over when a floor ends, and the marathon tally of cleared floors and per-floor scores.
 * SetStageId must come before SetStageItemId, because SetStageId puts both item ids back to -1.
 * Reset clears only the per-floor part, and MarathonRest clears only the marathon part.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataInfoManager : SingletonBehaviour<DataInfoManager> 
{
	#region 定数
	/// <summary>スコア最大値</summary>
	public const int SCORE_MAX = 99999999;
	/// <summary>フロア最大値</summary>
	public const int FLOAR_MAX = 999999;
	/// <summary>難易度最大値</summary>
	public const int DIFFICULTY_MAX = 50;
	#endregion

	private bool isNewUser;
	[SerializeField]
	private int difficultyId = 1;
	private int openStageOld;
	[SerializeField]
	private int stageId = 1;
	[SerializeField]
	private int rideItemId = -1;
	[SerializeField]
	private int searchItemId = -1;
	[SerializeField]
	private UserLightValue userLightValue;
	private int openItem = -1;
	private Dictionary<string, object> enemyList; // ボスの変身状態の保持情報
	private int score;
	private int rank;
	[SerializeField]
	private int clearCount;
	[SerializeField]
	private List<int> scoreList;
	[SerializeField]
	private bool useSaveData;
	[SerializeField]
	private bool openMarathon;
	/// <summary>２倍スロットの使用状態</summary>
	private bool isDoubleScore;
	/// <summary>ハイスコア更新状態</summary>
	private bool isHighScore;
	/// <summary>ランクUp状態</summary>
	private RANK_UPDATE isRankUpdate = RANK_UPDATE.STAY;
	/// <summary>ログインボーナス状態</summary>
	private bool isLoginBounus;

	public bool IsNewUser
	{
		get { return isNewUser; }
		set{ isNewUser = value;}
	}

	/// <summary>難易度取得難易度ＩＤ</summary>
	public int DifficultyId
	{
		get{ return (difficultyId > DIFFICULTY_MAX) ? DIFFICULTY_MAX : difficultyId;}
	}

	/// <summary>難易度取得ステージＩＤ</summary>
	public int StageId
	{
		get{ return stageId;}
	}

	/// <summary>難易度取得乗り物ＩＤ</summary>
	public int RideItemId
	{
		get{ return rideItemId;}
	}

	/// <summary>難易度取得送りセンサーＩＤ</summary>
	public int SearchItemId
	{
		get{ return searchItemId;}
	}

	/// <summary>ライトデータ</summary>
	public UserLightValue UserLightValue
	{
		get{ return userLightValue; }
	}

	/// <summary>前回の解放されたステージＩＤ</summary>
	public int OpenStageOld
	{
		get{ return openStageOld; }
		set{ openStageOld = value;}
	}

	/// <summary>開放された機能番号</summary>
	public int OpenItem
	{
		get{ return openItem; }
		set{ openItem = value;}
	}

	public Dictionary<string,object> EnemyList
	{
		get { return enemyList; }
	}

	// 結果スコア
	public int Score
	{
		get { return score; }
	}

	// 結果ランク
	public int Rank
	{
		get { return rank; }
	}

	// クリアフロア数
	public int ClearCount
	{
		get { return clearCount; }
	}

	// スコアリスト
	public List<int> ScoreList
	{
		get { return scoreList; }
	}

	// セーブデータ状態
	public bool UseSaveData
	{
		get { return useSaveData; }
	}

	/// <summary>マラソン開放状態</summary>
	public bool OpenMarathon
	{
		get{ return openMarathon; }
		set{ openMarathon = value; }
	}

	/// <summary>２倍スロットの使用状態</summary>
	public bool IsDoubleScore
	{
		get { return isDoubleScore; }
		set{isDoubleScore = value;}
	}

	/// <summary>ハイスコア更新状態</summary>
	public bool IsHighScore
	{
		get { return isHighScore; }
		set { isHighScore = value;}
	}

	/// <summary>ランクUp状態</summary>
	public RANK_UPDATE IsRankUpdate
	{
		get { return isRankUpdate; }
		set { isRankUpdate = value; }
	}

	/// <summary>ログインボーナス状態</summary>
	public bool IsLoginBounus
	{
		get{ return isLoginBounus; }
		set{ isLoginBounus = value;}
	}

	public enum RANK_UPDATE
	{
		DOWN,
		STAY,
		UP
	}


	////////////////////////////////////////////////////////////////
	/// <summary>スタートシーン用保存処理</summary>
	/// <param name="difficulty">難易度</param>
	/// <param name="stage">フロア</param>
	public void SetStageId(int difficulty , int stage)
	{
		difficultyId = (difficulty > DIFFICULTY_MAX) ? DIFFICULTY_MAX : difficulty;
		stageId = stage;
		//// フロア情報をリセットする
		rideItemId = -1;
		searchItemId = -1;
	}

	/// <summary>スタートシーン用保存処理</summary>
	/// <param name="itemList">アイテムキー</param>
	public void SetStageItemId(Dictionary<int,int> itemList)
	{
		// A null dictionary leaves both ids as they are, and keys other than 1 and 2 are ignored,
		// so {1:3, 5:9} sets rideItemId to 3 and leaves searchItemId unchanged.
		if (itemList != null) {
			// 1:乗り物 2:送りセンサー
			foreach(int key in itemList.Keys)
			{
				if(key == 1)
				{
					rideItemId = itemList[key];
				}
				else if(key == 2)
				{
					searchItemId = itemList[key];
				}
			}
		}
		AppDebug.Log("乗り物:" +rideItemId);
		AppDebug.Log("探知:" +searchItemId);
	}

	/// <summary>スタートシーン用保存処理</summary>
	/// <param name="lightValue">ライトの値</param>
	public void SetLightValue(UserLightValue lightValue)
	{
		if (lightValue != null) {
			userLightValue = lightValue;
		} else {
			AppDebug.Log("lightValue faild");
		}
		AppDebug.Log("ライトデータ:"+userLightValue.ToString());
	}

	/// <summary>ボス情報</summary>
	/// <param name="list">ボスの変身状態</param>
	/// <param name="resultScore">スコア</param>
	/// <param name="resultRank">ランク</param>
	public void SetResutData(Dictionary<string,object> list , int resultScore , int resultRank)
	{
		// Stores the caller's dictionary reference itself, so later changes made through it show
		// up in EnemyList.
		enemyList = list;
		score = resultScore;
		rank = resultRank;
	}

	/// <summary>マラソンモード用情報保存</summary>
	public void SetMarathonResultData()
	{
		// フロアを加算
		clearCount = (clearCount + 1 > FLOAR_MAX) ? FLOAR_MAX : clearCount + 1;
		// 保存情報をローカルに保存
		SetMarathonSaveData((SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore)? score * 2 : score , clearCount);
	}
	////////////////////////////////////////////////////////////////

	// 難易度情報とフロア情報をクリアする　
	public void Reset()
	{
		// Leaves the marathon tally and the double score, high score, rank update and login bonus
		// flags untouched; only difficulty, floor, items, boss state, score and rank return to
		// their defaults.
		AppDebug.LogError ("Reset");
		difficultyId = 1;
		stageId = 1;
		rideItemId = -1;
		searchItemId = -1;
		enemyList = null;
		score = 0;
		rank = 0;
	}

	/// <summary>マラソン情報をクリアする</summary>
	public void MarathonRest()
	{
		clearCount = 0;
		// The same list object is emptied rather than replaced, and the null-conditional skips a
		// list that was never created.
		scoreList?.Clear();
		useSaveData = false;
	}
	/// <summary>マラソン保存データをセットする</summary>
	public void SetMarathonSaveData(int score , int clear)
	{
		// SetMarathonResultData passes clearCount after adding one (capped at FLOAR_MAX, so 999999
		// stays 999999) and the score, doubled when IsDoubleScore is set (1500 becomes 3000); on
		// that path assigning clearCount here changes nothing, while a direct call restores a
		// saved count.
		clearCount = clear;
		// Creates the list on first use so a save works even when the serialized list was never
		// set; each call appends exactly one score.
		if (scoreList == null) {
			scoreList = new List<int> ();
		}
		scoreList.Add (score);
		useSaveData = true;
	}


}
