using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resume-or-restart dialog for a saved marathon run; the base ModalController handles opening, the
/// OK button and closing.
/// </summary>
public class MarathonSaveCheckModal : ModalController {

    #region methods
    /// <summary>
    /// データセットメソッド
    /// </summary>
    /// <param name="stage">ステージ番号</param>
    /// <param name="score">スコア</param>
    /// <param name="countinueCallback">続きからボタンコールバック</param>
    /// <param name="newGameCallback">はじめからボタンコールバック</param>
    public void SetData(int stage, int score, Action countinueCallback, Action newGameCallback) {
        this.stageText.text = "前回のステージ：" + stage;

        // The "#,0" format groups thousands, so 1234567 shows as "1,234,567" and 0 shows as "0"
        // rather than an empty string.
        this.scoreText.text = string.Format("スコア：{0:#,0}", score);

        // Listeners are added, never removed, so calling SetData twice on one instance makes each
        // button fire its callback twice.
        this.countinueButton.onClick.AddListener(() => {
            countinueCallback();
        });

        this.newGameButton.onClick.AddListener(() => {
            newGameCallback();
        });
    }
    /// <summary>
    /// テキストセットメソッド
    /// </summary>
    /// <param name="countinue">続きから</param>
    /// <param name="countinueInfo">続きから説明</param>
    /// <param name="newGame">はじめから</param>
    /// <param name="newGameInfo">はじめから説明</param>
    public void SetText(string countinue, string countinueInfo, string newGame, string newGameInfo) {
        // Labels are set independently of SetData, so the two calls may come in either order.
        this.countinueText.text = countinue;
        this.countinueInfoText.text = countinueInfo;
        this.newGameText.text = newGame;
        this.newGameInfoText.text = newGameInfo;
    }
    #endregion

    #region inspector
    /// <summary>
    /// 続きから
    /// </summary>
    [SerializeField] private Button countinueButton;

    /// <summary>
    /// はじめから
    /// </summary>
    [SerializeField] private Button newGameButton;

    /// <summary>
    /// ステージ番号
    /// </summary>
    [SerializeField] private Text stageText;

    /// <summary>
    /// スコア
    /// </summary>
    [SerializeField] private Text scoreText;

    /// <summary>
    /// 続きからテキスト
    /// </summary>
    [SerializeField] private Text countinueText;

    /// <summary>
    /// 続きから説明テキスト
    /// </summary>
    [SerializeField] private Text countinueInfoText;

    /// <summary>
    /// はじめからテキスト
    /// </summary>
    [SerializeField] private Text newGameText;

    /// <summary>
    /// はじめから説明テキスト
    /// </summary>
    [SerializeField] private Text newGameInfoText;
    #endregion
}
