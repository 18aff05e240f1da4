/*
 * Fills the marathon ranking screen from MarathonRankingData. The player's own rank and score
 * appear only when the score is positive, and one RankingElement row is created for each ranking
 * entry. When save data is in use, it also shows this run's summed score and clear count. Every
 * displayed score is capped at DataInfoManager.SCORE_MAX and formatted with thousands separators.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキング表示
/// </summary>
public class Ranking : MonoBehaviour
{
    /// <summary>
    /// リストテキストの親
    /// </summary>
    [SerializeField] Transform rankingListParent;

    /// <summary>
    /// 順位テキスト
    /// </summary>
    [SerializeField] Text rankText;

    int rank;

    /// <summary>
    /// スコアテキスト
    /// </summary>
    [SerializeField] Text scoreText;

    int score;
    
    /// <summary>
    /// 今回のスコアテキスト
    /// </summary>
    [SerializeField] Text nowScoreText;
    
    /// <summary>
    /// 今回のクリアテキスト
    /// </summary>
    [SerializeField] Text nowClearText;
    int nowScore = 0;
    
    /// <summary>
    /// 更新済みかどうかの画像
    /// </summary>
    [SerializeField] Image rankingArrowImage;
    
    [SerializeField] Sprite[] rankingArrowImageList;

    public void CreateRanking(MarathonRankingData data)
    {
        // myrank.rank counts from zero, so 0 is shown as "1".
        rank = data.myrank.rank + 1;
        score = data.myrank.score;

        if (score > 0)
        {
            rankText.text = rank.ToString();
            // The "#,0" format turns 12345 into "12,345".
            scoreText.text = $"{(score > DataInfoManager.SCORE_MAX ? DataInfoManager.SCORE_MAX : score):#,0}";
        }
        
        RankingElement listPrefab = Resources.Load<RankingElement>("Prefabs/Item/Marathon/RankingElement");
        // If the prefab fails to load, no rows are created.
        if (null != listPrefab)
        {
            for (int i = 0; i < data.ranking.Count; i++)
            {
                RankingElement element = Instantiate(listPrefab, rankingListParent);
                // Passes the zero-based index, and the element decides how to show it.
                element.SetData(i, data.ranking[i]);
            }
        }

        if (SingletonBehaviour<DataInfoManager>.Instance.UseSaveData)
        {
            SetNowScore();
        }
        
        // The rank-update value, cast to int, picks the arrow sprite, so the array needs one
        // sprite for each value.
        rankingArrowImage.sprite = rankingArrowImageList[(int)SingletonBehaviour<DataInfoManager>.Instance.IsRankUpdate];
    }
    
    void SetNowScore()
    {
        List<int> scoreList = SingletonBehaviour<DataInfoManager>.Instance.ScoreList;
        for (int i = 0; i < scoreList.Count; i++)
        {
            // Adding stops as soon as the running total passes SCORE_MAX, and the total is clamped
            // to that cap.
            nowScore += scoreList[i];
            if (nowScore > DataInfoManager.SCORE_MAX)
            {
                nowScore = DataInfoManager.SCORE_MAX;
                break;
            }
        }

        // A total of zero leaves the score text as it was.
        if (nowScore > 0)
        {
            nowScoreText.text = $"{nowScore:#,0}";

        }
        nowClearText.text = SingletonBehaviour<DataInfoManager>.Instance.ClearCount.ToString();
    }
}
