using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The result of a game: rank sprites (ranks 0 to 3), a background per mode, the detail modal,
	/// and the album element's area sprites (areas 2 to 7).
	/// </summary>
	static partial void Result()
	{
		var detail = Add<ResultDetailModal>("ResultDetailModal", modal => Set(modal, "areaIconList", Assets<Sprite>("Texture/Area/icon", 6)));
		Add<ResultManager>("ResultManager", manager =>
		{
			Set(manager, "rankImageList", Assets<Sprite>("Texture/Result/rank", 4).ToList());
			Set(manager, "bgImageList", Assets<Sprite>("Texture/Result/bg", 2).ToList());
			Set(manager, "detailModal", detail);
			ResultTapOff(manager, "tapButton");
		});
	}

	/// <summary>
	/// The marathon lobby: its five buttons (other, album, shop, stage mode, double score), the
	/// ranking with its arrows (down, stay, up), the tutorial, and the item modal's pictures.
	/// </summary>
	static partial void Marathon()
	{
		Add<TutorialManager>("TutorialManager");
		Add<MarathonManager>("MarathonManager", manager =>
		{
			var ranking = Child<Ranking>(manager, "ranking");
			Set(ranking, "rankingArrowImageList", Assets<Sprite>("Texture/Marathon/arrow", 3));
			Set(manager, "ranking", ranking);
			Set(manager, "transitionButtonList", new[] { "otherButton", "albumButton", "shopButton", "stageButton", "doubleScoreButton" }
				.Select(name => Child<Button>(manager, name)).ToList());
		});
	}

	/// <summary>The end of a marathon run, with the cheer's animation event.</summary>
	static partial void MarathonResult()
	{
		var animation = Add<Animator>("MarathonResultAnimation").gameObject.AddComponent<AnimationEvent>();
		Add<MarathonResultManager>("MarathonResultManager", manager =>
		{
			Set(manager, "marathonResultAnimEvent", animation);
			ResultTapOff(manager, "tapButton");
		});
	}

	/// <summary>The result's album element prefab with its area sprites (areas 2 to 7).</summary>
	static void ResultPrefabs()
	{
		var element = Resources.Load<ResultAlbumElement>(ResourceList.Item.Result.RESUT_ALBUM_ELEMENT);
		Set(element, "areaIconList", Assets<Sprite>("Texture/Area/icon", 6).ToList());
		Set(element, "areaBgList", Assets<Sprite>("Texture/Area/bg", 6).ToList());
	}

	/// <summary>The tap that leaves a result screen is off until the screen has finished.</summary>
	static void ResultTapOff(Component manager, string button)
	{
		manager.transform.Cast<Transform>().Single(child => child.name == button).GetComponent<Button>().interactable = false;
	}
}
