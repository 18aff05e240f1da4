/*
 * Pause menu built on ModalController. Continue runs the action supplied through SetCountinue.
 * Retry and return-home each open a confirmation modal, and config opens a volume modal. The child
 * modals are created under the transform passed to UiTransParent, so the owner should call
 * UiTransParent and SetCountinue before these buttons are used.
 */
using System.Collections.Generic;

using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PauseModal : ModalController {

	private void Start() {
		// Unscaled time lets these animators keep playing while Time.timeScale is zero.
		foreach (var anim in this.animList) {
			anim.updateMode = AnimatorUpdateMode.UnscaledTime;
		}
	}

    /// <summary>
    /// コンティニュー
    /// </summary>
    public void CountinueButton() {
        // Invoked without a null check, so SetCountinue must have supplied the action.
        this.countinueAction();
    }

    /// <summary>
    /// リトライボタン
    /// </summary>
    public void RetryButton() {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");

        var confirmationPrefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
        if (null != confirmationPrefab) {
            var modal = Instantiate(confirmationPrefab, this.uiTransParent);
            modal.OpenModal("確認", null, null, false, ScrollType.None);
            // Confirming stops the BGM and shows an ad, then reloads Main only when the ad
            // callback fires; cancelling just closes the confirmation.
            modal.SetData("動画を見ることで\nアイテムを消費せずに\nリトライできます。\n動画を見ますか？", () => {
				SingletonBehaviour<AudioManager>.Instance.StopBGM();
				OpenAds.ShowAds(() => {
					SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main, false);
				});
			}, () => {
                modal.OnPushOK();
            }, true);
        } else {
			// Without the confirmation prefab, the retry proceeds at once and no ad is shown.
			AppDebug.LogError("ADSエラー");
            // 失敗したらいつも通りリトライ
            SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main, false); 
		}
    }

    /// <summary>
    /// コンフィグボタン
    /// </summary>
    public void ConfigButton() {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");

        var configPrefab = Resources.Load<ConfigModal>("Prefabs/UI/Modal/ConfigModal");
        if (null != configPrefab) {
            var modal = Instantiate(configPrefab, this.uiTransParent);
            modal.OpenModal("設定", null, null, false, ScrollType.None);
            // The confirm callback receives the new BGM and SE volumes, applies them and closes
            // the modal; cancel closes it with no change.
            modal.SetData(String.Empty, (bgm, se) => {
                SingletonBehaviour<AudioManager>.Instance.ChangeVolume(bgm, se);
                modal.OnPushOK();
            }, () => {
                modal.OnPushOK();
            }, true);
        }
    }

    /// <summary>
    /// ホームへ戻るボタン
    /// </summary>
    public void BackHomeButton() {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");

        var confirmationPrefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
        if (null != confirmationPrefab) {
            var modal = Instantiate(confirmationPrefab, this.uiTransParent);
            modal.OpenModal("確認", null, null, false, ScrollType.None);
            modal.SetData("ホームへ戻りますか？", () => {
                // DicClear and the sound run before either scene transition, whichever mode is
                // active.
                SingletonBehaviour<GameManager>.Instance.DicClear();
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                // Only the main mode resets the double-score flag and returns home; any other mode
                // goes to the marathon lobby.
                if (SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Stage) {
                    SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore = false;
                    // 本編モードならば
                    SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Home, false);
                } else {
                    // イベントならば
                    SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Marathon, false);
                }
            }, () => {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_6");
                // Cancel closes only the confirmation, so the pause menu stays open.
                modal.OnPushOK();
            }, true);
        } else {
            // Without the prefab, nothing happens beyond this log.
            Debug.LogError("Null:ResourceList.Ui.Modal.CONFIRMATION_MODAL");
        }
    }

    /// <summary>
    /// UIの親を代入するメソッド
    /// </summary>
    /// <param name="trans">親</param>
    public void UiTransParent(Transform trans) {
        this.uiTransParent = trans;
    }

    /// <summary>
    /// コンティニューのアクションを設定
    /// </summary>
    public void SetCountinue(Action callback) {
        this.countinueAction = callback;
    }


    [SerializeField] private Transform trans = null;

    /// <summary>
    /// Parent for every confirmation and config modal opened from this menu.
    /// </summary>
    private Transform uiTransParent = null;

    private Action countinueAction;

    [SerializeField] private List<Animator> animList;
}
