/*
 * One stage button: OpenStage hides the lock, enables the button and disables its animationEvent's
 * animation, and ActiveClearRank shows a clear-rank sprite.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ要素
/// </summary>
public class StageElement : MonoBehaviour
{
    // ロック要素
    [SerializeField] private GameObject stageLock;
    /// ボタン本体
    [SerializeField] private Button button;
    /// 鍵があくアニメーション
    [SerializeField] private AnimationEvent animationEvent;
    /// クリアランク画像
    [SerializeField] private Image clearRankImage;

    /// <summary>
    /// 鍵が開くアニメーション取得
    /// </summary>
    public AnimationEvent GetAnimationEvent { get { return this.animationEvent; } }

    /// <summary>
    /// ステージオープン
    /// </summary>
    public void OpenStage()
    {
        if (null != this.stageLock)
        {
            stageLock.SetActive(false);
        }

        // animationEvent is used inside this check without its own null test, so it must be
        // assigned whenever button is.
        if (null != button)
        {
            //  ステージのボタンを押せるように
            button.enabled = true;
            //  アニメーションをオフ
            animationEvent.EventAnimation.enabled = false;
        }
    }

    /// <summary>
    /// クリアランク表示
    /// </summary>
    public void ActiveClearRank(Sprite sprite)
    {
        if (null != clearRankImage)
        {
            clearRankImage.sprite = sprite;
            // The rank image stays hidden until a sprite is given here.
            clearRankImage.enabled = true;
        }
    }
}
