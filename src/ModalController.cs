/*
 * Base class for popup dialogs. OpenModal shows the object, scales its scroll view in, shows or
 * hides the OK button and sets the scroll axes. OnPushOK or EndProc later disable the listed
 * buttons, flatten the view and destroy the whole object. The stored end callback is the state
 * shared between OpenModal and OnPushOK, and subclasses can override these virtual steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// SetScrollType maps these to ScrollRect flags: Vertical and Horizontal each enable one axis, All
/// enables both and None neither.
/// </summary>
public enum ScrollType { Vertical = 0, Horizontal, All, None };

public class ModalController : MonoBehaviour {

	public Transform Content { get { return content; } }

    /// <summary>OKボタンのコールバック</summary>
    protected Action endButtonCallback;

	private void Start() {
		if (null != this.okButton) {
			// Unscaled time keeps the OK button's animation running even when Time.timeScale is
			// zero.
			this.okButton.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
		}
	}

	/// <summary>
	/// モーダル表示
	/// </summary>
	/// <param name="name">モーダルの名前</param>
	/// <param name="callback">モーダル開いたあとに呼ぶコールバック</param>
	/// <param name="endCallback">モーダル閉じる時を呼ぶコールバック</param>
	/// <param name="useButton">OKボタンの表示</param>
	/// <param name="scrollType">スクロールの種類</param>
	public virtual void OpenModal(string name, Action<Transform> callback = null, Action endCallback = null, bool useButton = true, ScrollType scrollType = ScrollType.Vertical) {
		// Places the modal at the origin of whatever parent it was instantiated under.
		this.gameObject.transform.localPosition = Vector3.zero;

		if (null != this.modalName) { this.modalName.text = name; }
		this.gameObject.SetActive(true);
		// The open callback receives the content only after the 0.2s scale-in tween ends.
		this.scrollView.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).OnComplete(() => {
			callback?.Invoke(this.content);
		});

		if (!useButton) {
			if (null != this.okButton) { this.okButton.gameObject.SetActive(false); }
		} else {
			if (null != this.okButton) { this.okButton.gameObject.SetActive(true); }
		}

		this.SetScrollType(scrollType);

		if (null != endCallback) { this.endButtonCallback = endCallback; }
	}

	/// <summary>
	/// モーダルを終わるメソッド
	/// </summary>
    public virtual void OnPushOK() {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_6");

		// The end callback runs before the close animation starts, so it acts while the modal is
		// still visible; EndProc then destroys the object after 0.2 s.
		if (null != this.endButtonCallback) { this.endButtonCallback(); }
		this.EndProc();
	}

	/// <summary>
	/// モーダルを終わる際に行う処理
	/// </summary>
	public virtual void EndProc() {
		// Every listed button is disabled first, so further presses cannot fire their actions
		// during the 0.2 s close tween.
		for (int i = 0; i < this.buttons.Length; i++) {
			if (null != this.buttons[i]) {
				this.buttons[i].enabled = false;
			}
		}

		// Scaling Y to 0 is the close animation, and the object is destroyed only when it
		// completes.
		this.scrollView.transform.DOScale(new Vector3(1f, 0f, 1f), 0.2f).OnComplete(() => {
			Destroy(this.gameObject);
		});
	}

	/// <summary>
	/// スクロールの種類を反映
	/// </summary>
	/// <param name="type">スクロールの種類</param>
    private void SetScrollType(ScrollType type) {
        // Without a ScrollRect the scroll type is ignored, and any value outside the four cases
        // also leaves the axes unchanged.
        if (null == this.scrollRect) { return; }

        switch(type) {
            case ScrollType.Vertical:
                this.scrollRect.vertical = true;
                this.scrollRect.horizontal = false;
                break;
            case ScrollType.Horizontal:
                this.scrollRect.vertical = false;
                this.scrollRect.horizontal = true;
                break;
            case ScrollType.All:
                this.scrollRect.vertical = true;
                this.scrollRect.horizontal = true;
                break;
            case ScrollType.None:
                this.scrollRect.vertical = false;
                this.scrollRect.horizontal = false;
                break;
            default:
                break;
        }
    }

	#region inspector
	/// <summary>
	/// スクロール対象
	/// </summary>
	[SerializeField] private Transform scrollView;

	/// <summary>
	/// 表示するコンテンツ
	/// </summary>
	[SerializeField] private Transform content;

	/// <summary>
	/// モーダルの名前
	/// </summary>
	[SerializeField] private Text modalName;

	/// <summary>
	/// OKボタン
	/// </summary>
	[SerializeField] private Button okButton;

    /// <summary>
    /// スクロールビュー
    /// </summary>
    [SerializeField] private ScrollRect scrollRect;

    /// <summary>
    /// ボタンハンドラー配列
    /// </summary>
    [SerializeField] private Button[] buttons;
	#endregion
}
