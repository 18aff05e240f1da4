/*
 * Builds the other-options menu scene. On start it may prefetch the contract text, sets the frame
 * rate to 30 and starts the scene's background music. Only inside the music call's completion
 * callback does it attach listeners to the back button and the six menu buttons, and then it calls
 * FadeOut. Each menu button plays a click sound and then either loads a modal prefab from
 * Resources into a UI parent or starts a scene transition through the TransitionManager singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class OtherManager : MonoBehaviour
{
    [SerializeField] private Button backButton;
    [SerializeField] private List<Button> buttonList;
    [SerializeField] private Transform uiParent;
    [SerializeField] private Transform uiHowToPlayModalParent;
    [SerializeField] private Sprite creditImage;
    [SerializeField] private SetUserInfo userInfo;

    private void Start()
    {
        // The contract is fetched up front with no callback only when the cached terms text is
        // missing. The terms button fetches it again later, this time with a callback that builds
        // the modal.
        if(!ResourceContainer.CheckCache("Text/", "termsOfService.txt"))
        {
            ResourceContainer.GetContract(null);
        }

        SingletonBehaviour<TerminalManager>.Instance.SetFps(30);
        // Connect(true) is raised here and lowered only inside the PlayBGM completion callback, so
        // it brackets the music load.
        SingletonBehaviour<TransitionManager>.Instance.Connect(true);
        // All button wiring happens inside this callback, so buttons pressed before the music call
        // completes have no listeners and do nothing.
        SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_other", AudioManager.BGM_FADE_SPEED_RATE_HIGH, () =>
        {
            SingletonBehaviour<TransitionManager>.Instance.Connect(false);
            backButton.onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                // Stage mode returns to the normal select scene; any other mode returns to the
                // amusement select scene.
                if(SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Stage)
                {
                    SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Home, false);
                }
                else
                {
                    SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Marathon, false);
                }                
            });
            // buttonList is indexed 0 through 5 below, so it must hold at least six buttons or
            // this callback throws ArgumentOutOfRangeException.
            buttonList[0].onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                var modalObj = Resources.Load<ConfigModal>(ResourceList.Ui.Modal.CONFIG_MODAL);
                if (null != modalObj)
                {
                    var modal = Instantiate<ConfigModal>(modalObj, uiParent);
                    modal.OpenModal("設定", null, null, false, ScrollType.None);
                    // The first callback receives the chosen BGM and SE volumes, applies them
                    // through AudioManager and then closes the modal. The second callback closes
                    // it without touching the volume.
                    modal.SetData(string.Empty, (bgm, se) =>
                    {
                        SingletonBehaviour<AudioManager>.Instance.ChangeVolume(bgm, se);
                        modal.OnPushOK();
                    }, () =>
                    {
                        modal.OnPushOK();
                    }, true);
                }
            });
            buttonList[1].onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                var modalObj = Resources.Load<HowToPlayModal>(ResourceList.Ui.Modal.HOW_TO_PLAY_MODAL);
                if (null != modalObj)
                {
                    var modal = Instantiate<HowToPlayModal>(modalObj, uiParent);
                    // Whenever this modal opens, its scroll is reset to the default position. The
                    // how-to-play parent transform is then handed to the modal through SetData.
                    modal.OpenModal("遊び方", (trans) =>
                    {
                        modal.SetDefaultScroll();
                    }, null, true, ScrollType.Vertical);
                    modal.SetData(uiHowToPlayModalParent);
                }                
            });
            buttonList[2].onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Title);
            });
            buttonList[3].onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                // The modal is built only after GetContract delivers the text s, which becomes the
                // modal's body.
                ResourceContainer.GetContract((string s) =>
                {
                    var modalObj = Resources.Load<ContractOtherModal>(ResourceList.Ui.Modal.CONTRACTOTHER_MODAL);
                    if(null != modalObj)
                    {
                        var modal = Instantiate(modalObj, uiHowToPlayModalParent);
                        // The content stays hidden until OpenModal's callback shows it and moves
                        // it to the local origin, so it first appears already in place.
                        modal.Content.gameObject.SetActive(false);
                        modal.OpenModal("利用規約", (content) =>
                        {
                            content.gameObject.SetActive(true);
                            content.localPosition = Vector3.zero;
                        }, null, true, ScrollType.Vertical);
                        modal.SetData(s, null, null, false);
                    }
                });
            });
            buttonList[4].onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                // This variable is captured by both closures below: the first callback fills it
                // when the dialog builds its body, and the second callback reads it.
                Action<SetUserInfo> callback = null;
                var modalController = Resources.Load<ModalController>(ResourceList.Ui.Modal.MODAL_CONTROLLER);
                if (null != modalController)
                {
                    var modal = Instantiate(modalController, uiParent);
                    modal.OpenModal("ユーザー登録", (parent) =>
                    {
                        var modalObj = Resources.Load<UserCreateModal>(ResourceList.Ui.Modal.USER_CREATE_MODAL);
                        if (null != modalObj)
                        {
                            // The user-create modal is placed inside the parent that the
                            // controller passes in, and its RenameUser becomes the pending
                            // callback.
                            var userModal = Instantiate(modalObj, parent);
                            callback = userModal.RenameUser;
                        }
                        else
                        {
                            AppDebug.LogError("Null:ModalController");
                        }

                    }, () =>
                    {
                        // If the UserCreateModal prefab failed to load, callback stays null and
                        // this step renames nothing; otherwise RenameUser receives the serialized
                        // userInfo.
                        if (null != callback)
                        {
                            callback(userInfo);
                        }
                    }, true, ScrollType.None);
                }
            });
            buttonList[5].onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                var modalObj = Resources.Load<ConfirmationModal>(ResourceList.Ui.Modal.CREDIT_MODAL);
                if (null != modalObj)
                {
                    // Credits reuse the confirmation modal with an empty message and no callbacks.
                    var modal = Instantiate<ConfirmationModal>(modalObj, uiParent);
                    modal.OpenModal("クレジット", null, null, true, ScrollType.None);
                    modal.SetData(string.Empty, null, null, false);
                }
            });
            // FadeOut is requested only after every listener above has been attached.
            SingletonBehaviour<TransitionManager>.Instance.FadeOut(null);
        }, true);
    }
}
