/*
 * Shows one ranking row with the user's name and a score capped at SCORE_MAX. The top ranks get a
 * medal sprite, and the rest get a number.
 */
using System.Collections.Generic;
using Master;
using UnityEngine;
using UnityEngine.UI;

public class RankingElement : MonoBehaviour
{
    [SerializeField] Text name;
    
    [SerializeField] Text scoreText;
    int score;
    [SerializeField] List<Sprite> rankImageList;
    [SerializeField] Image rankImage;
    [SerializeField] Text rankText;
    
    public void SetData(int rank, MarathonRankData data)
    {
        name.text = data.username;
        score = data.score;
        scoreText.text = $"{(score > DataInfoManager.SCORE_MAX ? DataInfoManager.SCORE_MAX : score):#,0}";

        // Indices below the number of sprites show a sprite. Higher ones show the one-based rank
        // as text, so with 3 sprites, index 3 shows "4".
        if (rank < rankImageList.Count)
        {
            rankImage.sprite = rankImageList[rank];
            rankImage.enabled = true;
            rankText.enabled = false;
        }
        else
        {
            rankText.text = (rank+1).ToString();
            rankText.enabled = true;
            rankImage.enabled = false;
        }
    }
}
