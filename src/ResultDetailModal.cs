/*
 * Result-screen detail panel for one enemy. SetData fills in the size, portrait, name, stars, area
 * icon and profile, then reveals the panel under a white fade. The back button fades it closed
 * again, and Uninit drops the portrait reference.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResultDetailModal : MonoBehaviour {

	private void Start() {
        // The panel starts hidden, so nothing shows until SetData runs.
        this.parent.SetActive(false);
		this.backButton.onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_6");
			this.fade.DOColor(new Color(1, 1, 1, 1), 0.3f).OnComplete(() => {
                for (int i = 0; i < this.starImageList.Length; i++) {
                    this.starImageList[i].enabled = false;
                }
				this.parent.SetActive(false);
				// Fading back to alpha 0 reveals the screen, and the fade image itself stays
				// enabled.
				this.fade.DOColor(new Color(1, 1, 1, 0), 0.5f);
			});
		});
	}

	/// <summary>
	/// データセットメソッド
	/// </summary>
	/// <param name="data">キャラデータ</param>
	public void SetData(EnemyAlbumData data) {
		SingletonBehaviour<TransitionManager>.Instance.Connect(true);
			this.charaId = data.enemy_id;
            // With imageLength 256, Default gives 512x512, Width gives 512x256 and Height gives
            // 256x512; any other pattern keeps the old size.
            switch (data.albumCharaPattern) {
                case AlbumCharaPattern.Default:
                    this.charaTrans.sizeDelta = new Vector2(imageLength * 2, imageLength * 2);
                    break;
                case AlbumCharaPattern.Width:
                    this.charaTrans.sizeDelta = new Vector2(imageLength * 2, imageLength);
                    break;
                case AlbumCharaPattern.Height:
                    this.charaTrans.sizeDelta = new Vector2(imageLength, imageLength * 2);
                    break;
            }
			// The portrait comes from ResultManager, keyed by the enemy id as a string.
			this.charaImage.sprite = SingletonBehaviour<ResultManager>.Instance.GetDetailSprite(data.enemy_id.ToString());
			this.name.text = data.name;
			for (int i = 0; i < this.starImageList.Length; i++) {
				this.starImageList[i].enabled = i < data.rarity ? true : false;
			}
			// Area ids start at 2, so area_id 2 selects the first icon.
			this.areaImage.sprite = this.areaIconList[data.area_id - 2];
			this.detail.text = data.profile_text;
		SingletonBehaviour<TransitionManager>.Instance.Connect(false);

		// The panel becomes active only once the fade is opaque, and the fade then clears over 0.4
		// s.
		this.fade.DOColor(new Color(1, 1, 1, 1), 0.2f).OnComplete(() => {
			this.parent.SetActive(true);
			this.fade.DOColor(new Color(1, 1, 1, 0), 0.4f);
		});
    }

	public void Uninit() {
		// SetData writes to charaImage, so it cannot set the portrait after this runs.
		this.charaImage = null;
	}

	#region inspector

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

	[SerializeField] private Image fade;

    /// <summary>
    /// 戻るボタン
    /// </summary>
    [SerializeField] private Button backButton;

	private int charaId = 0;

	[SerializeField] private float imageLength = 256f;
	#endregion
}
