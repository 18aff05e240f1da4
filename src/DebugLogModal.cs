/*
 * Lists debug log entries as LogText rows and filters them with three toggles. On Start it
 * subscribes to DebugManager.addLogDataList so new entries append live, then replays the entries
 * already stored. It unsubscribes on destroy. Each added row triggers SortList, which shows or
 * hides every row by its log type. ClearLog empties both the shared list and the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugLogModal : ModalController {
    [SerializeField] Button clearButton;
    [SerializeField] Toggle debugToggle;
    [SerializeField] Toggle warningToggle;
    [SerializeField] Toggle ErrorToggle;

    /// <summary>
    /// Handed to every row as the container where its detail modal opens.
    /// </summary>
    [HideInInspector]
    public Transform parent;

    private List<LogText> logTextList = new List<LogText>();

    private void Start() {
        DebugManager.addLogDataList += SetData;

        // Iterating a copy keeps the loop valid even if the shared list changes while rows are
        // being created.
        foreach (var data in DebugManager.logDataList.ToArray()) {
            SetData(data);
        }
        SortList();
    }

    private void OnDestroy() {
        DebugManager.addLogDataList -= SetData;
    }

    /// <summary> ログ設定 </summary>
    public void SetData(LogData logData) {
        LogText prefab = Resources.Load<LogText>("Prefabs/UI/Modal/LogText");
        if (null != prefab) {
            LogText item = Instantiate(prefab, gameObject.transform);
            logTextList.Add(item);
            item.SetData(logData.logText, logData.stackTrace, logData.type, parent);
        }
        else {
            Debug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_LOG_TEXT");
        }

        SortList();
    }

    /// <summary> ログのソート処理 </summary>
    public void SortList() {
        // A row whose type matches none of these cases keeps its current active state.
        foreach (var text in logTextList) {
            switch (text.GetLogType()) {
                case LogType.Log:
                    text.gameObject.SetActive(debugToggle.isOn);
                break;
                case LogType.Warning:
                    text.gameObject.SetActive(warningToggle.isOn);
                break;
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    text.gameObject.SetActive(ErrorToggle.isOn);
                break;
            }
        }
    }

    /// <summary> ログのクリア </summary>
    public void ClearLog() {
        // The shared source list is cleared as well, so a log viewer opened later replays none of
        // these entries.
        DebugManager.logDataList.Clear();
        foreach (var text in logTextList) {
            Destroy(text.gameObject);
        }
        logTextList.Clear();
    }

}
