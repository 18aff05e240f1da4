/*
 * Shows one character's album entry. SetData covers the panel with a white fade, fills in the
 * portrait, name, stars, area, profile, tickets and hint locks depending on whether the entry is
 * open, and then reveals the panel. Tips asks for confirmation and then requests a hint through
 * Api.SetUserAlbum, paying with a ticket or, when none are left, with an ad. It then shows the
 * hint, and closing that hint modal re-runs SetData with the returned data. albumData, charaId and
 * setAlbum are the state that SetData and its overload leave for Tips.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ObjectDetailModal : MonoBehaviour {

	private void Start() {
		// The stars and the parent are hidden only once the fade is opaque. The fade then clears
		// over 0.5 s and is disabled so it stops covering the screen.
		this.backButton.onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_6");

            this.fade.enabled = true;
			this.fade.DOColor(new Color(1, 1, 1, 1), 0.3f).OnComplete(() => {
				for (int i = 0; i < this.starImageList.Length; i++) {
					this.starImageList[i].enabled = false;
				}
				this.parent.SetActive(false);
				this.fade.DOColor(new Color(1, 1, 1, 0), 0.5f).OnComplete(() => {
                    this.fade.enabled = false;
                });
			});
		});
	}

	/// <summary>
	/// データセットメソッド
	/// </summary>
	/// <param name="data">キャラデータ</param>
	/// <param name="callback">コールバック</param>
	public void SetData(UserAlbumData data, Action callback = null) {
        // The fade is enabled before the null check, so with null data this is the only change the
        // method makes.
        this.fade.enabled = true;

		if (null != data) {
            this.charaId = data.enemy_id;
			this.albumData = data;

			SingletonBehaviour<TransitionManager>.Instance.Connect(true);

            // Sizes are multiples of imageLength; with 256, Default gives 512x512, Width gives
            // 512x256 and Height gives 256x512. Any other pattern keeps the previous size.
            switch (data.enemyData.albumCharaPattern) {
                case AlbumCharaPattern.Default:
                    this.charaTrans.sizeDelta = new Vector2(imageLength * 2, imageLength * 2);
                    this.charaShadowTrans.sizeDelta = new Vector2(imageLength * 2, imageLength * 2);
                    break;
                case AlbumCharaPattern.Width:
                    this.charaTrans.sizeDelta = new Vector2(imageLength * 2, imageLength);
                    this.charaShadowTrans.sizeDelta = new Vector2(imageLength * 2, imageLength);
                    break;
                case AlbumCharaPattern.Height:
                    this.charaTrans.sizeDelta = new Vector2(imageLength, imageLength * 2);
                    this.charaShadowTrans.sizeDelta = new Vector2(imageLength, imageLength * 2);
                    break;
            }

            var sprite = SingletonBehaviour<AlbumManager>.Instance.GetSprite(data.enemyData.enemy_id);
            // The shadow uses the same sprite and stands in for the portrait while the entry is
            // locked.
            this.charaImage.sprite = sprite;
            this.charaShadowImage.sprite = sprite;
            SingletonBehaviour<TransitionManager>.Instance.Connect(false);
            // Everything below runs only after the fade is opaque, so the contents change out of
            // sight.
            this.fade.DOColor(new Color(1, 1, 1, 1), 0.2f).OnComplete(() => {
                if (data.is_open) {
                    this.charaShadowImage.gameObject.SetActive(false);
                    this.charaImage.enabled = true;
                    this.name.text = data.enemyData.name;
                    for (int i = 0; i < this.starImageList.Length; i++) {
                        // The first rarity stars are lit; rarity 3 with five star images lights
                        // indices 0 to 2.
                        this.starImageList[i].enabled = i < data.enemyData.rarity ? true : false;
                    }
                    // Area ids are offset by two, so area_id 2 selects the first icon.
                    this.areaImage.sprite = this.areaIconList[data.enemyData.area_id - 2];
                    this.areaImage.enabled = true;
                    this.detail.text = data.enemyData.profile_text;
                } else {
                    this.ResetData();

                    this.charaImage.enabled = false;
                    this.charaShadowImage.gameObject.SetActive(true);
                    this.areaImage.enabled = false;
                }

                // Icon i shows while ticket - i is positive, so with 2 tickets and 3 icons,
                // indices 0 and 1 show and index 2 hides.
                var ticket = SingletonBehaviour<NetManager>.Instance.userdata.album_ticket;
                for (int i = 0; i < ticketList.Length; i++) {
                    if (0 < ticket - i) {
                        this.ticketList[i].enabled = true;
                    } else {
                        this.ticketList[i].enabled = false;
                    }
                }
                this.ticketText.text = "残り" + ticket + "枚";

                for (int i = 0; i < openTipsList.Length; i++) {
                    // Lock overlay i hides once i is no greater than open_hint; open_hint 1
                    // unlocks indices 0 and 1.
                    if (i <= data.open_hint) {
                        this.openTipsList[i].SetActive(false);
                    } else {
                        this.openTipsList[i].SetActive(true);
                    }
                }

                // The caller's callback runs after the contents are filled but before the panel
                // becomes active.
                if (null != callback) {
                    callback();
                }

                this.parent.SetActive(true);

                this.fade.DOColor(new Color(1, 1, 1, 0), 0.4f).OnComplete(() => {
                    this.fade.enabled = false;
                });
            });
		}
	}

	/// <summary>
	/// データセットメソッド(DLC対応のため)
	/// </summary>
	/// <param name="data">キャラデータ</param>
	/// <param name="updateCallback">アルバムデータアップデートメソッド</param>
	/// <param name="callback">コールバック</param>
	public void SetData(UserAlbumData data, Action<UserAlbumData> updateCallback = null, Action callback = null) {
		// A null updateCallback keeps the previously stored setAlbum, which Tips invokes without a
		// check after each hint request succeeds.
		if (null != updateCallback) { this.setAlbum = updateCallback; }
		this.SetData(data, callback);
	}

	/// <summary>
	/// ヒント確認メソッド
	/// </summary>
	/// <param name="num">ヒント番号</param>
	public void Tips(int num) {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");

		var prefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
		if (null != prefab) {
			// Hint num is allowed once open_hint reaches num - 1, so hint 2 needs open_hint of at
			// least 1. This reads albumData, so SetData must already have run with non-null data.
			if (this.albumData.open_hint >= num - 1) {
				var confirmation = Instantiate(prefab, this.transform);
				confirmation.OpenModal("確認", null, null, false, ScrollType.None);
                var ticket = SingletonBehaviour<NetManager>.Instance.userdata.album_ticket;
                // With no tickets, the hint modal opens only after the ad callback fires.
                if (0 >= ticket) {
                    confirmation.SetData("チケットが不足しています。\n動画を再生して、\nヒント" + num + "を入手しますか？", () => {
                        SingletonBehaviour<TransitionManager>.Instance.Connect(true);
                        // The returned data is the updated entry: closing the hint modal redraws
                        // the panel with it and refreshes the ticket display, and setAlbum hands
                        // it to the owner.
                        Api.SetUserAlbum(this.charaId, num, (data) => {
                            SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                            OpenAds.ShowAds(() => {
                                var modal = Instantiate(prefab, this.transform);
                                modal.OpenModal("ヒント" + num, null, () => {
                                    this.SetData(data, () => {
                                        SingletonBehaviour<AlbumManager>.Instance.GetTicket.UpdateTicket();
                                    });
                                }, true, ScrollType.None);
                                modal.SetData(this.albumData.enemyData.hintArray(num), null, null, false);
                                this.setAlbum(data);
                            });
                        });
                        // The confirmation is closed as soon as the request is issued, without
                        // waiting for the response.
                        confirmation.OnPushOK();
                    }, () => {
                        confirmation.OnPushOK();
                    }, true);
                } else {
                    confirmation.SetData("チケットを消費して\nヒント" + num + "を入手しますか？", () => {
                        SingletonBehaviour<TransitionManager>.Instance.Connect(true);
                        Api.SetUserAlbum(this.charaId, num, (data) => {
                            SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                            var modal = Instantiate(prefab, this.transform);
                            modal.OpenModal("ヒント" + num, null, () => {
                                this.SetData(data, () => {
                                    SingletonBehaviour<AlbumManager>.Instance.GetTicket.UpdateTicket();
                                });
                            }, true, ScrollType.None);
                            modal.SetData(this.albumData.enemyData.hintArray(num), null, null, false);
                            this.setAlbum(data);
                        });
                        confirmation.OnPushOK();
                    }, () => {
                        confirmation.OnPushOK();
                    }, true);
                }
			} else {
                // Reached when the requested hint is still locked.
                var modal = Instantiate(prefab, this.transform);
                modal.OpenModal("ヒント2未解放", null, null, true, ScrollType.None);
                modal.SetData("ヒント2は未解放です\nヒント1を閲覧すると解放されます", null, null, false);
            }
		}
	}

	/// <summary>
	/// ?データセット
	/// </summary>
    private void ResetData() {
        // Placeholder text and unlit stars stand in for the details of an entry that is not open.
        this.name.text = "？？？";
        this.detail.text = "？？？";
        for (int i = 0; i < this.starImageList.Length; i++) {
            this.starImageList[i].enabled = false;
        }
    }

	#region inspector

	/// <summary>
	/// Root of the visible panel, activated at the end of SetData and hidden by the back button.
	/// </summary>
	[SerializeField] private GameObject parent;

    /// <summary>
    /// キャラの大きさ
    /// </summary>
    [SerializeField] private RectTransform charaTrans;

	/// <summary>
	/// 表示画像
	/// </summary>
	[SerializeField] private Image charaImage;

    /// <summary>
    /// キャラの大きさ
    /// </summary>
    [SerializeField] private RectTransform charaShadowTrans;

    /// <summary>
    /// 表示画像
    /// </summary>
    [SerializeField] private Image charaShadowImage;

	/// <summary>
	/// 名前
	/// </summary>
	[SerializeField] private Text name;

	/// <summary>
	/// エリアアイコンリスト
	/// </summary>
	[SerializeField] private Sprite[] areaIconList = null;

	/// <summary>
	/// エリアのアイコン
	/// </summary>
	[SerializeField] private Image areaImage;

	/// <summary>
	/// レア度画像リスト
	/// </summary>
	[SerializeField] private Image[] starImageList;

	/// <summary>
	/// 説明文
	/// </summary>
	[SerializeField] private Text detail;

    /// <summary>
    /// ヒント未開放
    /// </summary>
    [SerializeField] private GameObject[] openTipsList;

    private bool[] openTipsFlgList;

    /// <summary>
    /// White image whose alpha tweens hide the panel while its contents change.
    /// </summary>
    [SerializeField] private Image fade;

    /// <summary>
    /// 戻るボタン
    /// </summary>
    [SerializeField] private Button backButton;

	[SerializeField] private int charaId = 0;
	private UserAlbumData albumData = null;

	private Action<UserAlbumData> setAlbum;

	[SerializeField] private float imageLength = 256f;

    [SerializeField]
    private Image[] ticketList = null;

    [SerializeField]
    private Text ticketText = null;

	#endregion
}
