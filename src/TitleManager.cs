/*
 * Title screen driven by three states, each of which runs one action when set. Start enters the
 * first state, after fetching the terms text if it isn't cached. That action plays the title
 * music; once the music is ready it fades the screen, moves to the animation state and wires the
 * cache-delete and start buttons. The end of the animation, or a skip, sets the final state, which
 * shows the tap logo and the cache button. The start button either shows the terms to a user with
 * no saved prefs, or logs an existing user in and changes scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class TitleManager : SingletonBehaviour<TitleManager>
{

    public enum TitleState
    {
        Start,
        Animation,
        Finish
    }

    TitleState currentState;

    [SerializeField]
    Button startButton;

    [SerializeField]
    Button cacheDeleteButton;

	[SerializeField]
	Transform uiParent;

	[SerializeField]
	AnimationEvent animationEvent;


	public GameObject tapLogo;
	[SerializeField]
	GameObject skipButton;

    // Use this for initialization
    void Start()
    {

        //初期化
        SingletonBehaviour<TerminalManager>.Instance.SetFps(30);

        // Without a cached terms file, the Start state waits for GetContract's callback under the
        // connecting overlay; the fetched text isn't used here.
        if (!ResourceContainer.CheckCache("Text/", "termsOfService.txt"))
        {
            SingletonBehaviour<TransitionManager>.Instance.Connect(true);
            ResourceContainer.GetContract(text =>
            {
                SetCurrentState(TitleState.Start);
                SingletonBehaviour<TransitionManager>.Instance.Connect(false);
            });
        }
        else{
            SetCurrentState(TitleState.Start);
        }


    }

    /// <summary>
    /// The state action runs before callback, so a callback sees the effects of the new state's
    /// action.
    /// </summary>
    public void SetCurrentState(TitleState state, Action callback = null)
    {
        currentState = state;

        StateChanged(currentState);
        if (callback != null)
        {
            callback();
        }
    }

    // stateが変わった時に一度だけアクションを起こす
    void StateChanged(TitleState state)
    {
        AppDebug.Log("TitleState:" + currentState.ToString());

        switch (state)
        {
            case TitleState.Start:
                StartAction();
                break;

            case TitleState.Animation:
                AnimationAction();
                break;

            case TitleState.Finish:
                FinishAction();
                break;

            default:
                break;
        }
    }

    void StartAction()
    {
		var transitionManager = SingletonBehaviour<TransitionManager>.Instance;
		// Mode is reset to Stage on each title entry; the tutorial branch below switches it to
		// Tutorial.
		transitionManager.mode = TransitionManager.Mode.Stage;

		transitionManager.Connect(true);
		// Buttons get their listeners inside this callback, so presses made before the music is
		// ready do nothing.
		SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_title", AudioManager.BGM_FADE_SPEED_RATE_HIGH, () =>
        {
			transitionManager.Connect(false);

			SingletonBehaviour<TransitionManager>.Instance.FadeOut(()=>
            SetCurrentState(TitleState.Animation) );

			cacheDeleteButton.onClick.AddListener(() => {
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
					var confirmationModalPrefab = Resources.Load<ConfirmationModal> ("Prefabs/UI/Modal/ConfirmationModal");
					if (null == confirmationModalPrefab) {
                        return;
					}
					var modal = Instantiate (confirmationModalPrefab, this.uiParent);
					modal.OpenModal ("キャッシュ削除");
					modal.SetData ("キャッシュを削除しますか？\n\nキャッシュを削除すると\nダウンロードに\n時間がかかる場合があります", () => {
						// Clears master data, cached resources and the saved "version" key, then
						// shows a notice whose OK also closes the first modal.
						SavableSingletonBase<Master.EnemiesData>.MasterCacheDelete();
						ResourceContainer.AllResourceCacheDelete();
						PlayerPrefs.DeleteKey("version");
						var noticeModal = Instantiate (confirmationModalPrefab, this.uiParent);
						noticeModal.OpenModal ("キャッシュ削除",null,null,useButton:true);
						noticeModal.SetData("キャッシュを削除しました",()=>{
							modal.OnPushOK();
						},null,false);
					}, () => {
						modal.OnPushOK();
					},true);
        }
        );
			if (!Api.HaveUserPrefs())
            {
                AppDebug.Log("新規ユーザ");
				// A new user's start button only opens the terms modal; no login or scene change
				// happens on this path.
				SingletonBehaviour<DataInfoManager>.Instance.IsNewUser = true;

                startButton.onClick.AddListener(() =>
                {
					SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_5");
					transitionManager.Connect(true);

					ResourceContainer.GetContract (text => 
						{
							//load the prefab
							var modalPrefab = Resources.Load<ContractModal>("Prefabs/UI/Modal/ContractModal");
							if (null == modalPrefab) {
                                return;
							}
							TitleManager.Instance.tapLogo.SetActive(false);

							var modal = Instantiate(modalPrefab, this.uiParent);

							modal.SetText(text);

							// The content stays hidden until the modal's open callback shows it
							// and resets its position to the origin.
							modal.Content.gameObject.SetActive(false);

							modal.OpenModal("利用規約",(Transform content) => 
							{
								content.gameObject.SetActive(true);
								content.transform.localPosition = Vector3.zero;
							}, scrollType: ScrollType.Vertical);
							transitionManager.Connect(false);

						});

				});
				// Runs right after the listener is added, not on press; the press shows the
				// overlay again until the terms modal is built.
				transitionManager.Connect(false);

			}else{
				SingletonBehaviour<DataInfoManager>.Instance.IsNewUser = false;
					AppDebug.Log("既存ユーザ:" + NetManager.Instance.userdata.username);
				startButton.onClick.AddListener(() =>
				{
					tapLogo.SetActive(false);
					AppDebug.Log("Load");
					transitionManager.Connect(true);

					// api接続まで
					Api.Login(tutorialDone =>
					{
						// Login's result decides the target: if the tutorial is done the user goes
						// Home, otherwise to stage 0,0 in Tutorial mode.
						Api.GetMaster(() =>
						{
                           
							SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                            
							AppDebug.Log("Load");
							if(tutorialDone){
								transitionManager.Connect(false);
								transitionManager.SceneTransition(SceneData.Home);
							}else{
								// データ整理
								var dataMgr = SingletonBehaviour<DataInfoManager>.Instance;
								dataMgr.SetStageId(0,0);
								transitionManager.mode = TransitionManager.Mode.Tutorial;
								transitionManager.Connect(false);
								transitionManager.SceneTransition(SceneData.Tutorial);
							}
							// 段解放
							SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld = NetManager.Instance.userdata.open_stage;
							// This assignment and the one above run after SceneTransition returns,
							// which only sets the fade state, so the data is in place before the
							// next scene loads.
							SingletonBehaviour<DataInfoManager>.Instance.OpenMarathon = NetManager.Instance.userdata.open_marathon;
						},true);
					});
				});//startButton
				transitionManager.Connect(false);
			}
        }, true);
	}



	//◆ Animation    
	void AnimationAction()
    {
        //アニメーション開始

        animationEvent.StartAction(()=>{
            //アニメーションが終了したタイミングで次のStateに挙げるためのイベントを発行する            
			animationEvent.EventAnimation.enabled = true;
		},()=>
		{
			SetCurrentState(TitleState.Finish);
		});
    }


	//◆ Finish
	void FinishAction()
    {
		skipButton.SetActive (false);
		this.cacheDeleteButton.gameObject.SetActive (true);
		this.tapLogo.SetActive(true);
		//アニメーション終了
	}

	public void SkipAnimation(){
		
		// Jumps the title clip to its end (normalized time 1) on layer 0 before setting Finish.
		animationEvent.EventAnimation.Play("anim_Title",0,1f);

		SetCurrentState(TitleState.Finish);

	}
}
