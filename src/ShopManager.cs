/*
 * Shop scene controller. On start it sets the frame rate, starts the shop music and shows the
 * connecting overlay while Api.ShopOpen loads data. The response fills the grow-up table and user
 * light data, clears both lists, wires the back button and, on a first visit, opens the shop
 * tutorial. Only after that is the overlay hidden and the fade started. When leaving, the buy list
 * is checked before the light-up list, so pending purchases are warned about ahead of pending
 * upgrades.
 */
using System.Collections.Generic;
using UnityEngine;
using Master;
using UnityEngine.UI;
public class ShopManager : SingletonBehaviour<ShopManager>
{

    // Editorのインスペクタ
    [SerializeField]
    Button backButton;

    [SerializeField]
    Button buyButton;

	[SerializeField]
	ItemBuyList itemBuyList;
	
	[SerializeField]
	LightUpList lightUpList;

    [SerializeField]
    Transform uiParent;

	// isFill確認用
	[SerializeField]
	SetUserInfo userInfo;
	public SetUserInfo UserInfo
	{
		get { return userInfo; } 
	}

	UserLightData userLight;
	public UserLightData UserLight
	{
		get{ return userLight; } 
	}

	/// <summary>
	/// Nested lookup exposed read-only through GrowupList; it stays null until the ShopOpen
	/// response arrives.
	/// </summary>
	Dictionary<int,Dictionary<int,LightGrowUp>> growUpList;
	public Dictionary<int,Dictionary<int,LightGrowUp>> GrowupList
	{
		get{ return growUpList; } 
	}

    TransitionManager transitionManager;
    // Use this for initialization
    void Start () {

    SingletonBehaviour<TerminalManager>.Instance.SetFps(30);

    transitionManager = SingletonBehaviour<TransitionManager>.Instance;
    SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_shop", AudioManager.BGM_FADE_SPEED_RATE_HIGH, null, true);

    transitionManager.Connect(true);
    // Everything below runs in the response callback, so the back button has no listener until the
    // server answers.
    Api.ShopOpen((Master.LightGrowUpList list, UserLightData data, bool tutorialDone) =>
		{
			// データ整理
			growUpList = list.GetGrowupList();
			userLight = data;

            itemBuyList.SetData(null);
			lightUpList.SetData (null);

			backButton.onClick.AddListener(() => {
				// A non-null dictionary means selections are still waiting, so a modal asks before
				// leaving; its second action calls OnPushOK on the same modal instead of changing
				// scene.
				if(itemBuyList.GetBuyDic() != null)
				{
					SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
					var confirmationModalPrefab = Resources.Load<ConfirmationModal> ("Prefabs/UI/Modal/ConfirmationModal");
					// If the prefab can't be loaded, the press does nothing at all, not even a
					// scene change.
					if (null == confirmationModalPrefab) {
						return;
					}
					var modal = Instantiate (confirmationModalPrefab, this.uiParent);
					modal.OpenModal ("確認");
					modal.SetData ("購入が完了していません。\nホームへ戻りますか？", () => {
						// Leaving goes to Home in Stage mode and to Marathon in any other mode;
						// all three branches below follow this same rule.
						if(SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Stage){
							SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Home);
						}else{
							SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Marathon);
						}
						
					}, () => {
						modal.OnPushOK();
					},true);
				}else if(lightUpList.GetPointDic() != null)
				{
					SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
					var confirmationModalPrefab = Resources.Load<ConfirmationModal> ("Prefabs/UI/Modal/ConfirmationModal");
					if (null == confirmationModalPrefab) {
                        return;
					}
					var modal = Instantiate (confirmationModalPrefab, this.uiParent);
					modal.OpenModal ("確認");
					modal.SetData ("強化が完了していません。\nホームへ戻りますか？", () => {
						if(SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Stage){
							SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Home);
						}else{
							SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Marathon);
						}
					}, () => {
						modal.OnPushOK();
					},true);
				}else{
				// Nothing is pending, so a different sound plays and the scene changes without
				// asking.
				SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");

					if(SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Stage){
						SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Home);
					}else{
						SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Marathon);
					}
				}
				}
			);

				if (!tutorialDone)
                {
                    // The tutorial is marked done through Api.TutorialDone only once the modal
                    // runs its callback.
                    SingletonBehaviour<TutorialManager>.Instance.CreateModal(Tutorial_Type.SHOP, TutorialStep.Default, () =>
                    {
                        Api.TutorialDone(Tutorial_Type.SHOP, null);
                    });
                }
			transitionManager.Connect(false);
			// FadeOut starts the fade only when isAutoLoad is false, as after a SceneTransition
			// that left AutoLoad at its default; otherwise it only stores the end callback.
			transitionManager.FadeOut();
			}
		);
	}
}
