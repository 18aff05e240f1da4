using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The options screen: its six buttons in OtherManager's order (settings, how to play, title,
	/// terms, rename, credits) and the user info that a rename updates.
	/// </summary>
	static partial void Other()
	{
		var userInfo = Add<SetUserInfo>("UserInfo");
		Add<OtherManager>("OtherManager", manager =>
		{
			var buttons = new List<Button>();
			foreach (var name in new[] { "configButton", "howToPlayButton", "titleButton", "termsButton", "renameButton", "creditButton" })
			{
				buttons.Add(Child<Button>(manager, name));
			}
			Set(manager, "buttonList", buttons);
			Set(manager, "userInfo", userInfo);
		});
	}

	/// <summary>
	/// The options screen's modal prefabs: the button Animators their Start reads, the how-to-play
	/// entry's button, and the config modal's slider range (0 to 10) and setting marks.
	/// </summary>
	static void OtherModals()
	{
		WithButtonAnimators(Resources.Load<HowToPlayModal>(ResourceList.Ui.Modal.HOW_TO_PLAY_MODAL));
		WithButtonAnimators(Resources.Load<ConfirmationModal>(ResourceList.Ui.Modal.CREDIT_MODAL));
		Resources.Load<HowToPlayElement>("Prefabs/Item/Other/HowToPlayElement").gameObject.AddComponent<Button>();

		var config = Resources.Load<ConfigModal>(ResourceList.Ui.Modal.CONFIG_MODAL);
		foreach (Transform child in config.transform)
		{
			if (child.GetComponent<Slider>() != null) { Set(child.GetComponent<Slider>(), "m_MaxValue", 10f); }
		}
		// Indexed by TerminalManager.Graphic (GraphicSetting) and by Fps / 30 - 1.
		Set(config, "graphicImageList", new[] { Child<Image>(config, "graphicLow"), Child<Image>(config, "graphicMidium"), Child<Image>(config, "graphicHigh") });
		Set(config, "fpsImageList", new[] { Child<Image>(config, "fps30"), Child<Image>(config, "fps60") });
	}
}
