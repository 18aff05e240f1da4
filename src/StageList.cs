/*
 * Shows the stage buttons. OpenStage unlocks every stage up to the last one recorded as open and
 * shows clear ranks. OpenAnim plays the unlock animation when the user data reports a later stage
 * open than recorded. When the animation's finishing callback runs, the new value is saved as
 * OpenStageOld, so the same unlock is not replayed.
 */
using Quaririo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージリスト
/// </summary>
public class StageList : MonoBehaviour
{
    /// <summary>
	/// モーダルを召還するやつ
	/// </summary>
	[SerializeField] private Transform modalParent;
    /// スクロールレクト
    [SerializeField] private ScrollRect rect;
    /// ステージ要素
    [SerializeField] private StageElement[] elemetList;
    /// クリアランク画像リスト
    [SerializeField] private Sprite[] clearRankImageList;

    /// <summary>
    /// Caps how many elements OpenStage unlocks, whatever the array length.
    /// </summary>
    private int stageMax = 5;


    private void Start()
    {
        rect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// ステージオープン
    /// </summary>
    public void OpenStage(Dictionary<int, int> stageRankDic = null)
    {
        int stage = SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld;
        if (null != stageRankDic)
        {
            foreach (var stageId in stageRankDic.Keys)
            {
                // A rank of -1 shows nothing; other ranks index the sprite list directly, and
                // stage ids start at 1, so stage 1 is element 0.
                if (stageRankDic[stageId] != -1 && clearRankImageList != null)
                {
                    elemetList[stageId - 1].ActiveClearRank(clearRankImageList[stageRankDic[stageId]]);
                }
            }
        }

        // Opens indices 0 to stage: OpenStageOld 2 opens elements 0, 1 and 2, and the loop returns
        // once i reaches stageMax.
        for (int i = 0; i < stage + 1; i++)
        {
            if (i >= stageMax)
            {
                return;
            }

            AppDebug.LogWarning("ステージ：" + (i + 1));
            elemetList[i].OpenStage();
        }
    }

    /// <summary>
    /// ステージオープンアニメーション
    /// </summary>
    public void OpenAnim(System.Action callback = null)
    {
        if (SingletonBehaviour<NetManager>.Instance.userdata.open_stage > SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld)
        {
            if (SingletonBehaviour<NetManager>.Instance.userdata.open_stage > 2)
            {
                // Start scrolls to the top with 1; 0 scrolls to the bottom once open_stage is
                // above 2.
                rect.verticalNormalizedPosition = 0;
            }
            //  現在開いているステージ以外は開く　
            int openCount = SingletonBehaviour<NetManager>.Instance.userdata.open_stage;

            // open_stage is used as the element index, so open_stage 3 animates element 3, the one
            // OpenStage opens next time once OpenStageOld is 3.
            AppDebug.LogError("ステージ解放:" + ((openCount + 1).ToString()));
            // safeImage stays enabled from here until the finishing callback.
            SingletonBehaviour<HomeManager>.Instance.safeImage.enabled = true;
            elemetList[openCount].GetAnimationEvent.StartAction(() =>
            {
                elemetList[openCount].GetAnimationEvent.SetAction("key", () => { SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_key"); });
                elemetList[openCount].GetAnimationEvent.SetAction("chain", () => { SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_chain"); });
                elemetList[openCount].GetAnimationEvent.SetAction("keyDrop", () => { SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_keyDrop"); });
                elemetList[openCount].GetAnimationEvent.EventAnimation.Play("anim_StageOpen");
            },
            () =>
            {
                var modalPrefab = Resources.Load<OpenItemModal>("Prefabs/UI/Modal/OpenItemModal");
                if (null != modalPrefab)
                {
                    var modal = Instantiate(modalPrefab, modalParent);
                    modal.SetData(SingletonBehaviour<DataInfoManager>.Instance.OpenItem);
                }
                       SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld = SingletonBehaviour<NetManager>.Instance.userdata.open_stage;
                callback?.Invoke();
                SingletonBehaviour<HomeManager>.Instance.safeImage.enabled = false;
            });
        }
    }

    public int GetElementCount()
    {
        return elemetList.Length;
    }
}
