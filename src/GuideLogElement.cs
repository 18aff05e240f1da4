/*
 * Manages one guide log row. SetData fills its text and timing, and FixedUpdate slides the row in,
 * counts down, then slides it out and destroys it. The end callback from GuideLog runs once, just
 * before the object is destroyed.
 */
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GuideLogElement : MonoBehaviour
{
    [SerializeField]
    private Text logText;

    [SerializeField]
    private RectTransform rectTransform;

    private GuideLog guideLog;
    private bool active;
    private float posY;
    private float timeCount;
    private System.Action endAction;
    private bool endFlg;
    /// <summary>
    /// Whole seconds left before sliding out; SetData replaces it with data.activeTime.
    /// </summary>
    private int time = 2;

    private StringBuilder stringBuilder = new StringBuilder();

    void FixedUpdate()
    {
        if (active)
        {
            // time drops by one each full second, and sliding out starts one second after it
            // reaches zero, e.g. activeTime 3 keeps the row on screen about four seconds after it
            // arrives.
            if (timeCount >= 1.0f)
            {
                if (time <= 0)
                {
                    // timeCount is not reset here, so this branch starts a new tween on every
                    // fixed step until the object is destroyed; endFlg lets the callback and
                    // Destroy run only once.
                    rectTransform.DOLocalMoveX(-350, 0.2f).OnComplete(() =>
                    {
                        if (!endFlg)
                        {
                            endAction.Invoke();
                            endFlg = true;
                            Destroy(gameObject);
                        }
                    });
                }
                else
                {
                    time -= 1;
                    timeCount = 0;
                }
            }
            else
            {
                timeCount += Time.deltaTime;
            }
        }
        else
        {
            // Until the slide-in tween completes, every fixed step snaps Y to the assigned slot
            // and restarts the X tween toward 0; active turns true on completion.
            rectTransform.localPosition = new Vector3(gameObject.transform.localPosition.x, posY, gameObject.transform.localPosition.z);
            rectTransform.DOLocalMoveX(0, 0.5f).OnComplete(() => { active = true; });
        }
    }

    public void MoveUp(float y)
    {
        // Slides the row to its new slot after a row above it has gone; setting active again keeps
        // the countdown running.
        rectTransform.DOLocalMoveY(y, 0.2f).OnComplete(() => { active = true; });
    }

    public void SetData(GuideLogData data, float y, System.Action endCall = null)
    {
        time = data.activeTime;
        active = data.isActive;

        // endAction stays unset when no callback is given; GuideLog always passes one.
        if (endCall != null)
        {
            endAction = endCall;
        }

        posY = y;
        // 場所
        string areaNameString;

        switch (data.areaName)
        {
            case AreaName.Lobby:
                areaNameString = "ロビーに";
                break;

            case AreaName.Egypt:
                areaNameString = "エジプトエリアに";
                break;

            case AreaName.Japan:
                areaNameString = "日本エリアに";
                break;

            case AreaName.Western:
                areaNameString = "西洋エリアに";
                break;

            case AreaName.Nature:
                areaNameString = "自然エリアに";
                break;

            case AreaName.Art:
                areaNameString = "美術エリアに";
                break;

            default:
                areaNameString = "？？？エリアに";
                break;
        }

        // 現在のモード
        string logKindString;
        string logModeString;

        // Union always reads as a combined exhibit appearing. Other modes take the noun from grade
        // and read as movement finished for Arrive or movement started for any other mode.
        if (data.mode != LogMode.Union)
        {
            switch (data.grade)
            {
                case EnemyBase.EnemyGrade.Basic:
                    logKindString = "展示物";
                    break;

                case EnemyBase.EnemyGrade.Stage1:
                    logKindString = "合体展示物";
                    break;

                default:
                    logKindString = "展示物";
                    break;
            }

            if (data.mode == LogMode.Arrive)
            {
                logModeString = "移動完了";
            }
            else
            {
                logModeString = "移動開始";
            }
        }
        else
        {
            logKindString = "合体展示物";
            logModeString = "出現！";
        }

        stringBuilder.Clear();
        // Text is kind, two spaces, area, then mode, e.g. Union in Japan gives 合体展示物  日本エリアに出現！.
        stringBuilder.Append(logKindString).Append("  ").Append(areaNameString).Append(logModeString);
        logText.text = stringBuilder.ToString();
    }
}
