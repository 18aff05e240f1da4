/*
 * Shows one log entry's message and stack trace on separate lines in a single text. The text is
 * coloured by severity: black for logs, yellow for warnings, and red for errors, asserts and
 * exceptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLogDetailModal : ModalController {
    [SerializeField] Text text;

    public void SetData(LogData data) {
        text.text = data.logText + System.Environment.NewLine;
        text.text += data.stackTrace;
        switch (data.type) {
            case LogType.Log:
                text.color = new Color(0, 0, 0, 1);
                break;
            case LogType.Warning:
                text.color = new Color(1, 1, 0, 1);
                break;
            case LogType.Error:
            case LogType.Assert:
            case LogType.Exception:
                text.color = new Color(1, 0, 0, 1);
                break;
        }
    }

}
