/*
 * Counts game seconds in FixedUpdate against limitTime, turning the needle from 180 degrees toward
 * 0 and emptying the gauge as time passes. When the seconds left drop below the number of
 * countdown sprites plus one, each second shows the matching sprite, plays a sound and restarts
 * the animation. Once the limit is reached it calls GameManager.FaildAction every step until the
 * component is disabled, which OnFinishGame does. SetTimer or SetDefaultTime must run first,
 * because the per-second step uses the reciprocal they set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム時間
/// </summary>
public class Timer : MonoBehaviour
{
    // カウント用変数
    private float timeCnt = 0;

    // 最適化用変数
    private float optimizedLimitTime;
    // 経過秒数
    [SerializeField]
    private int elapsedTime = 0;
    // 針
    [SerializeField]
    private Transform needle;
    // タイマーゲージ
    [SerializeField]
    private Image bg;
    // ゲーム時間
    [SerializeField]
    private int timerCnt = 60;
    [SerializeField]
    private int limitTime = 180;

    // カウントダウン用の数字
    [SerializeField]
    private Image numberImage;
    // アニメーター
    [SerializeField]
    private Animator numberAnim;
    // 画像のシリアライズ
    [SerializeField]
    private Sprite[] numberImageList;

    private void OnEnable()
    {
        SingletonBehaviour<GameManager>.Instance.onFinishGame += OnFinishGame;
    }

    private void OnDisable()
    {
        if (null == SingletonBehaviour<GameManager>.Instance)
        {
            return;
        }
        if (null == SingletonBehaviour<GameManager>.Instance.onFinishGame)
        {
            return;
        }
        SingletonBehaviour<GameManager>.Instance.onFinishGame -= OnFinishGame;
    }

    /// <summary>
    /// タイマーを設定する
    /// </summary>
    /// <param name="time"></param>
    public void SetTimer(int time)
    {
        limitTime = time;
        elapsedTime = 0;
        // Reciprocal used by both the needle and the gauge; with limitTime 180 it is about
        // 0.00556.
        optimizedLimitTime = 1f / limitTime; //最適化用
        AppDebug.LogError("タイム:" + time);
        needle.localEulerAngles = new Vector3(0, 0, 180);//針
        bg.fillAmount = 1f;//タイマー
    }

    /// <summary>
    /// タイマー更新
    /// 
    /// 補足:OnEnableをoverrideするとtimerCntに値が入っていない場合があるためここで設定
    /// </summary>
    private void FixedUpdate()
    {
        // 設定した時間を超えたら
        if (elapsedTime >= limitTime)
        {
            // Returns before counting, so elapsedTime never goes past limitTime and
            // GetRemainingTime never drops below zero.
            SingletonBehaviour<GameManager>.Instance.FaildAction();
            return;
        }
        // A second passes once timeCnt reaches 1; the time past it is kept for the next second.
        if (timeCnt >= 1)//1秒経過時
        {
            //針
            needle.localEulerAngles = new Vector3(0, 0, 180 - elapsedTime * 180 * optimizedLimitTime);//針
            if (needle.localEulerAngles.z < 0)
            {
                needle.localEulerAngles = Vector3.zero;
            }
            //タイマー
            bg.fillAmount = 1 - elapsedTime * optimizedLimitTime;//タイマー
            if (bg.fillAmount < 0)
            {
                bg.fillAmount = 0;
            }

            // The needle and gauge above use the count from before this increment. For example,
            // with limit 180 and elapsed 90, the needle sits at 90 degrees and the gauge at 0.5.
            elapsedTime++;
            timeCnt += Time.deltaTime - 1;

            // カウントダウン
            if (GetRemainingTime() < numberImageList.Length + 1)
            {
                // Remaining time is measured after the increment, and zero shows no number. With 5
                // sprites, the countdown runs for 5 down to 1 seconds left.
                if (0 >= GetRemainingTime())
                {
                    return;
                }
                CountDown();
            }
        }

        else
        {
            timeCnt += Time.deltaTime;  // 経過秒を計測する
        }
    }

    /// <summary>
    /// ゲーム内が終わったら処理を止める
    /// </summary>
    private void OnFinishGame()
    {
        // Stops FixedUpdate, so no further FaildAction calls or countdowns happen.
        enabled = false;
    }

    /// <summary>
    /// 残りの時間を取得する
    /// </summary>
    /// <returns></returns>
    public int GetRemainingTime()
    {
        return limitTime - elapsedTime;
    }

    /// <summary>
    /// デフォルトのタイム設定
    /// （シリアライズで任意の時間でゲームマネージャー
    /// で呼ぶ想定）
    /// </summary>
    public void SetDefaultTime()
    {
        // Reuses the serialized limitTime, which is 180 unless changed in the inspector.
        SetTimer(limitTime);
    }

    /// <summary>
    /// カウントダウンを行う
    /// </summary>
    private void CountDown()
    {
        if (!numberImage.enabled)
        {
            numberImage.enabled = true;
        }

        // 表示する数字の番号
        int remainingTime = GetRemainingTime() - 1;
        // The index is one less than the seconds left, so 1 second left shows sprite 0, and the
        // list must be ordered that way.
        numberImage.sprite = numberImageList[remainingTime];

        // SEの再生
        // 本来は制限時間の引数が上から0　だが見栄え的に逆順にしている 
        switch (remainingTime)
        {
            // Indexes 0, 1 and 2 map to the sounds numbered 1, 2 and 3, and higher indexes share
            // the default sound.
            case 0:
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_countDown_1");
                break;
            case 1:
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_countDown_2");
                break;
            case 2:
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_countDown_3");
                break;
            default:
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_countDown_default");
                break;
        }

        numberAnim.Play("anim_CountDown");
    }
}
