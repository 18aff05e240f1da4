/*
 * Supports the debug panel: while enabled it records every Unity log message into the static
 * logDataList and forwards each one to addLogDataList subscribers, and it offers handlers that
 * recharge the battery, reset the timer and read or change the player's speed. The panel canvas is
 * hidden on Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : SingletonBehaviour<DebugManager>
{
    [SerializeField]
	private GameObject canvas;
	[SerializeField]
	private Transform transParent;
    [SerializeField]
	private Text fpsText;
    [SerializeField]
	private Text environmentText;
    private int frameCnt = 0;
    private float prevTime = 0.0f;
    [SerializeField]
    private int tapCount = 0;
    private float resetCount = 0;
    [SerializeField]
    private Timer timer;
    [SerializeField]
    private bool openFlg;
    [SerializeField]
    private Battery battery;
    [SerializeField]
    private Player player;
	public GameObject light;
	/// <summary>
	/// Static, so collected logs outlive this instance and keep growing; nothing here removes
	/// entries.
	/// </summary>
	public static List<LogData> logDataList = new List<LogData>();

	public static event AddLogDataList addLogDataList;

	public void OnEnable()
	{
		Application.logMessageReceived += HandleLog;
	}

	public void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;
	}

	public void HandleLog(string logString, string stackTrace, LogType type)
	{
        logDataList.Add(new LogData(logString, stackTrace, type));
		// Subscribers receive a separate LogData built from the same values, not the instance
		// added to the list.
		addLogDataList?.Invoke(new LogData(logString, stackTrace, type) );
	}

    void Start()
    {
        if (environmentText != null)
        {
            environmentText.text = "PRODUCTION";
        }

		canvas.SetActive(false);
    }
    public void ChargeBattery()
    {
        battery.RechargeBattery();
    }

    public void ChargeTime()
    {
        timer.SetDefaultTime();
    }

    public void TapButton()
    {
        if(!openFlg)
        {
            tapCount += 1;
        }
        

    }

    public void ChangePlayerSpeed(float speed)
    {
        player.Speed = speed;
    }

    public float GetPlayerSpeed()
    {
        // Falls back to the player from PlayerManager when no Player was assigned, and keeps that
        // reference for later calls.
        if (!player) { player = SingletonBehaviour<PlayerManager>.Instance.GetPlayer(); }
        return player.Speed;
    }
}

public class LogData
{
    public string logText;
    public string stackTrace;
    public LogType type;

    public LogData(string logText, string stackTrace, LogType type)
    {
        this.logText = logText;
        this.stackTrace = stackTrace;
        this.type = type;
    }
}
