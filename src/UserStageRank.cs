/*
 * Holds the player's stage ranks as a serializable list. GetDic turns them into a difficulty →
 * stage → rank map, filling every difficulty 1–4 and stage 1–5 that the list lacks with -1.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserStageRanks {
	const int DIFFICULTY_MAX = 4;
	const int STAGE_MAX = 5;
 
	[UnityEngine.SerializeField]
	List<UserStageRank> stage_rank = new List<UserStageRank>();

	public UserStageRanks()
	{
		// A new object starts with one entry, difficulty 1 and stage 1, whose rank is -1.
		stage_rank.Add(new UserStageRank(1, 1));
	}

	public Dictionary<int, Dictionary<int, int>> GetDic()
	{
		Dictionary<int, Dictionary<int, int>> dic = new Dictionary<int, Dictionary<int, int>>();

		// 最低ランクで遊んでいる場合送られてくるapiではStageデータは送られなかったので各自補う
		for (int i = 0; i < stage_rank.Count; i++)
		{
			if (!dic.ContainsKey(stage_rank[i].difficulty_id))
			{
				dic.Add(stage_rank[i].difficulty_id, new Dictionary<int, int>());
			}
			// A repeated difficulty and stage pair makes Dictionary.Add throw.
			dic[stage_rank[i].difficulty_id].Add(stage_rank[i].stage_id, stage_rank[i].rank);
		}

		// 最大値-1の値を要求してくる仕様あり
		for (int d = 1; d < DIFFICULTY_MAX+1; d++)
		{
			// Example: a list holding only difficulty 1, stage 1, rank 3 gives difficulty 1 →
			// {1:3, 2–5:-1} and difficulties 2–4 → stages 1–5 all -1; entries outside these ranges
			// are kept as they are.
			for (int s = 1; s < STAGE_MAX+1; s++)
			{
				if (!dic.ContainsKey(d))
				{
					dic.Add(d, new Dictionary<int, int>() {{s, -1}});
				}
				else if (!dic[d].ContainsKey(s))
				{
					dic[d].Add(s, -1);
				}
			}
		}

		return dic;
	}

	public override string ToString()
	{
		string res = "stage_rank\n";
		for (int i = 0; i < stage_rank.Count; i++)
		{
			res += "\t" + stage_rank[i].ToString() + "\n";
		}
		return res;
	}
}

[Serializable]
public class UserStageRank
{
	public int stage_id;
	public int difficulty_id;
	public int rank;

	/// <summary>
	/// Difficulty comes first and stage second, the reverse of the field order; rank starts at -1.
	/// </summary>
	public UserStageRank(int dif, int stage)
	{
		stage_id = stage;
		difficulty_id = dif;
		rank = -1;
	}

	public override string ToString()
	{
		return string.Format("stage:{0},difficulty:{1},rank:{2}", stage_id, difficulty_id, rank);
	}
}
