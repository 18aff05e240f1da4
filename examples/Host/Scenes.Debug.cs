using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The debug tools a screen holds (home, game): DebugManager, which keeps every log message and
	/// hides its canvas at Start, and the debug menu, whose buttons `call DebugMenuModal METHOD`
	/// presses. The game scene hands on its timer, battery gauge and field light.
	/// </summary>
	public static DebugMenuModal AddDebug(Timer timer = null, Battery battery = null, GameObject fieldLight = null)
	{
		Add<DebugManager>("DebugManager", debug =>
		{
			Set(debug, "timer", timer);
			Set(debug, "battery", battery);
			debug.light = fieldLight;
		});
		var menu = Add<DebugMenuModal>("DebugMenuModal");
		WithButtonAnimators(menu);
		return menu;
	}

	/// <summary>
	/// The debug modal prefabs: the log filters on, the system debug buttons in their order
	/// (battery, time, light), the speed slider's range.
	/// </summary>
	static void DebugPrefabs()
	{
		WithButtonAnimators(Resources.Load<DebugLogDetailModal>(ResourceList.Ui.Modal.DEBUG_LOG_DETAIL_MODAL));
		foreach (Transform child in Resources.Load<DebugLogModal>(ResourceList.Ui.Modal.DEBUG_LOG_MODAL).transform)
		{
			if (child.GetComponent<Toggle>() != null) { child.GetComponent<Toggle>().isOn = true; }
		}
		var other = Resources.Load<DebugOtherModal>(ResourceList.Ui.Modal.DEBUG_OTHER_MODAL);
		// The speed slider reaches past the player's speeds (30, more with a ride item).
		Set(Get<Slider>(other, "sliderSpeed"), "m_MaxValue", 100f);
		Set(other, "buttonList", new[] { "batteryButton", "timeButton", "lightButton" }.Select(name =>
		{
			var button = new GameObject(name).AddComponent<Button>();
			button.transform.SetParent(other.transform);
			return button;
		}).ToList());
	}
}
