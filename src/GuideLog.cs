/*
 * Queues guide log requests and shows them as stacked UI rows, at most viewMax at once.
 * CreateGuide enqueues data. FixedUpdate spawns one GuideLogElement from the queue, then waits
 * delayTime before it may spawn the next. Each element calls back when it finishes, and the list
 * then drops its first entry and slides the remaining rows up to their slots.
 */
using System.Collections.Generic;
using UnityEngine;

// 注意書きの流れるUI
public class GuideLog : MonoBehaviour
{
    /// <summary>
    /// Y slot for each visible row, indexed by row number, so it needs at least viewMax entries.
    /// </summary>
    [SerializeField]
    private float[] position;

    [SerializeField]
    private int activeTime = 3;

    [SerializeField]
    private float delayTime = 0.5f;

    [SerializeField]
    private int viewMax = 3;

    private List<GuideLogElement> viewLogList; //表示ログリスト

    private Queue<GuideLogData> guideLogList;
    private GuideLogElement elementPrefab;
    private float logCreateTime;
    private bool logCreateFlg; //表示判定

    void Start()
    {
        guideLogList = new Queue<GuideLogData>();
        elementPrefab = Resources.Load<GuideLogElement>("Prefabs/Item/Main/GuideLogElement");

        if (null == elementPrefab)
        {
            AppDebug.LogError("PathError:GuideLogElement");
        }

        viewLogList = new List<GuideLogElement>();
    }

    void FixedUpdate()
    {
        if (0 >= guideLogList.Count || guideLogList == null)
        {
            return;
        }

        if (!logCreateFlg)
        {
            if (viewMax > viewLogList.Count)
            {
                if (viewMax <= viewLogList.Count)
                {
                    return;
                }

                if (0 >= guideLogList.Count)
                {
                    return;
                }

                var logElement = Instantiate<GuideLogElement>(elementPrefab, transform);
                // The new element takes the next free slot. Its end callback removes index 0, the
                // oldest row, and moves each remaining row to the slot for its new index.
                logElement.SetData(guideLogList.Dequeue(), position[viewLogList.Count], () =>
                {
                    viewLogList.RemoveAt(0);
                    for (int i = 0; i < viewLogList.Count; i++)
                    {
                        viewLogList[i].MoveUp(position[i]);
                    }
                });
                viewLogList.Add(logElement);
                logCreateFlg = true;
            }
        }
        else
        {
            // Cooldown between spawns, e.g. a delayTime of 0.5 with a 0.02 fixed step takes about
            // 25 steps.
            if (logCreateTime >= delayTime)
            {
                logCreateFlg = false;
                logCreateTime = 0;
            }
            else
            {
                logCreateTime += Time.deltaTime;
            }
        }
    }

    // エリアの異常を知らせるログを作る
    public void CreateGuide(AreaName areaName, LogMode mode, EnemyBase.EnemyGrade grade)
    {
        var logData = new GuideLogData();
        logData.areaName = areaName;
        logData.mode = mode;
        logData.grade = grade;
        // isActive false makes the element slide in before its countdown starts.
        logData.activeTime = activeTime;
        logData.isActive = false;
        guideLogList.Enqueue(logData);

        AppDebug.Log("リクエスト登録総数：" + guideLogList.Count);
    }
}
