/*
 * Item reveal popup. SetData loads the item sprite by id and shows it with a sound. FixedUpdate
 * reveals the tap button after one second and spins the effect image. EndProc resets
 * DataInfoManager.OpenItem, switches sounds and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OpenItemModal : MonoBehaviour {

    /// <summary>
    /// アイテムイメージ設定
    /// </summary>
    public void SetData(int id) {
        if (null != this.itemImage) {
            // The image stays hidden until the asynchronous load delivers a sprite, and
            // Connect(false) and the sound both wait for that callback.
            this.itemImage.enabled = false;
			SingletonBehaviour<TransitionManager>.Instance.Connect(true);
            ResourceContainer.GetSprite("Texture/Item/", id.ToString(), (sprite) => {
                this.itemImage.sprite = sprite;
                this.itemImage.enabled = true;

				SingletonBehaviour<TransitionManager>.Instance.Connect(false);

				SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_itemOpen");
            });
        }
    }

    private void FixedUpdate() {
		if (!this.isActive) {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. The button appears once the
            // total reaches one second, after which the counter stops.
            this.activeCount += Time.deltaTime;
            if (1f <= this.activeCount) {
                this.tapButton.SetActive(true);
                this.isActive = true;
                this.activeCount = 0f;
            }
        }

        // The effect turns by speed degrees about Z on every fixed step, whether or not the button
        // is shown.
        this.effectImage001.transform.Rotate(new Vector3(0f, 0f, this.speed));
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public void EndProc() {
        SingletonBehaviour<DataInfoManager>.Instance.OpenItem = -1;
        // Stopping first silences any playing effect before the close sound starts.
        SingletonBehaviour<AudioManager>.Instance.StopSE();
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_6");
        Destroy(this.gameObject);
    }

    #region inspector
    /// <summary>
    /// アイテム画像
    /// </summary>
    [SerializeField] private Image itemImage;

    /// <summary>
    /// エフェクト画像
    /// </summary>
    [SerializeField] private Image effectImage001;

    /// <summary>
    /// タップボタン
    /// </summary>
    [SerializeField] private GameObject tapButton;

    /// <summary>
    /// 表示秒数カウント用
    /// </summary>
    private float activeCount;

    /// <summary>
    /// 表示判定
    /// </summary>
    private bool isActive;

    /// <summary>
    /// エフェクトスピード
    /// </summary>
    [SerializeField] private float speed = 1f;
    #endregion
}
