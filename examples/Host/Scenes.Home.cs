using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The home screen: its five transition buttons (shop, album, other, marathon, double score), a
	/// stage list per difficulty with five stage elements, the lock animations, the guard's speech
	/// bubble and the tutorial's slides.
	/// </summary>
	static partial void Home()
	{
		Add<TutorialManager>("TutorialManager");
		Add<HomeManager>("HomeManager", home =>
		{
			var modalParent = home.transform.Cast<Transform>().First(child => child.name == "modalParent");
			Set(home, "transitionButtonList", new[] { "shopButton", "albumButton", "otherButton", "marathonButton", "doubleScoreButton" }
				.Select(name => Child<Button>(home, name)).ToArray());
			var ranks = Assets<Sprite>("Texture/Home/rank", 4);
			Set(home, "stageLists", Enumerable.Range(1, 4).Select(difficulty =>
			{
				var list = Child<StageList>(home, "stageList" + difficulty);
				Set(list, "modalParent", modalParent);
				Set(list, "clearRankImageList", ranks);
				Set(list, "elemetList", Enumerable.Range(1, 5).Select(stage =>
				{
					var element = Child<StageElement>(list, "stage" + stage);
					Set(element, "animationEvent", Animated(element));
					return element;
				}).ToArray());
				return list;
			}).ToArray());
			Set(home, "marathonLockAnimEvent", Animated(Child<Transform>(home, "marathonLock")));
			Set(home, "animEventHome", Animated(home));
			var tweet = Child<TweetManager>(home, "tweetWindow");
			Set(tweet, "clickWaitingIndicator", Child<ClickWaitingIndicator>(tweet, "clickWaitingIndicator"));
			Set(home, "tweetWindow", tweet);
		});
		AddDebug();
	}

	/// <summary>The prefabs that home opens, with the arrays and button animators they hold.</summary>
	static void HomePrefabs()
	{
		var modal = Resources.Load<StageItemModal>(ResourceList.Ui.Modal.STAGEITEM_MODAL);
		WithButtonAnimators(modal);
		Set(modal, "charaImageList", Assets<Sprite>("Texture/Home/chara", 12));
		// A tile shows one of its labels, and its lock and "not enough coins" marks only when SetData says so.
		var item = Resources.Load<StageItem>(ResourceList.Item.Home.STAGE_ITEM);
		Set(item, "labelList", new[] { "haveLabel", "buyLabel", "lockLabel" }.Select(name => Child<Transform>(item, name).gameObject).ToArray());
		Set(item, "isOnImageList", new[] { Resources.Load<Sprite>("Texture/Home/have"), Resources.Load<Sprite>("Texture/Home/buy") });
		foreach (Transform part in item.transform) { if (part.name.EndsWith("Label") || part.name == "isLock" || part.name == "notHave") { part.gameObject.SetActive(false); } }
		WithButtonAnimators(Resources.Load<MarathonSaveCheckModal>(ResourceList.Ui.Modal.MARATHON_SAVE_CHECK_MODAL));
		// The item pop-ups show their tap button after a second.
		foreach (var popUp in new[] { ResourceList.Ui.Modal.OPEN_ITEM_MODAL, ResourceList.Ui.Modal.LOGIN_ITEM_MODAL }.Select(Resources.Load<OpenItemModal>))
		{
			popUp.transform.Cast<Transform>().First(child => child.name == "tapButton").gameObject.SetActive(false);
		}
	}

	/// <summary>A child object holding T under parent.</summary>
	/// <summary>An AnimationEvent with the Animator it plays, on the object of owner.</summary>
	static AnimationEvent Animated(Component owner)
	{
		owner.gameObject.AddComponent<Animator>();
		return owner.gameObject.AddComponent<AnimationEvent>();
	}
}
