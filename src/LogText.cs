/*
 * One row in the debug log list. SetData stores the entry as a new LogData and remembers the
 * transform where detail modals open. It shows the message coloured by severity. GetLogType
 * returns the stored type for DebugLogModal's filtering. OnClick opens a ModalController shell
 * holding a DebugLogDetailModal for the stored entry, and its end callback destroys the shell.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogText : MonoBehaviour {
    [SerializeField] Text log;
    /// <summary>
    /// Stays null until SetData runs, and GetLogType reads it directly, so SetData must be called
    /// first.
    /// </summary>
    LogData logData = null;
    System.Action<string> callback = null;
    Transform modalParent;

    public LogType GetLogType() {
        return logData.type;
    }

    public void SetData(string text,string stackTrace, LogType type, Transform parent) {
        // A new LogData is built from the given parts instead of keeping a caller's object.
        logData = new LogData(text, stackTrace ,type);
        modalParent = parent;
        log.text = text;
        switch (type) {
            case LogType.Log:
                log.color = new Color(0, 0, 0, 1);
                break;
            case LogType.Warning:
                //警告が呼ばれた
                log.color = new Color(1, 1, 0, 1);
                break;
            case LogType.Error:
            case LogType.Assert:
            case LogType.Exception:
                //エラーの時
                log.color = new Color(1, 0, 0, 1);
                break;
        }
    }

    public void OnClick() {
        ModalController prefabModal = Resources.Load<ModalController>("Prefabs/UI/Modal/ModalController");
        if (null != prefabModal) {
            ModalController modal = Instantiate(prefabModal, modalParent);
            // Inside this lambda, parent is the shell's content transform; modalParent is the
            // outer container that holds the shell.
            modal.OpenModal("ログ", (Transform parent) => {
                DebugLogDetailModal prefab = Resources.Load<DebugLogDetailModal>("Prefabs/UI/Modal/DebugLogDetailModal");
                if (null != prefab) {
                    DebugLogDetailModal item = Instantiate(prefab, parent);
                    item.SetData(this.logData);
                    item.OpenModal(null, null, () => {
                        Destroy(modal.gameObject);
                    });
                }
                else {
                    Debug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_OTHER_MODAL");
                }
            });
        }
        else {
            Debug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_MODAL_CONTROLLER");
        }
    }



}
