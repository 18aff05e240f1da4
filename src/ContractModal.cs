/*
 * Shows a scrollable contract with accept and cancel buttons, and its text arrives through
 * SetText. Accepting calls OnPushOK and then opens a generic ModalController under the same
 * parent. That modal's content callback creates the user-registration form and keeps its
 * CreateUser method. Its end callback runs CreateUser, logs in, fetches master data and then moves
 * to the next scene. Cancelling re-enables TitleManager's logo tap target before calling OnPushOK.
 * Start also schedules a text layout rebuild two seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContractModal : ModalController {
	[SerializeField] private Button yesButton;
	[SerializeField] private Button cancelButton;
	[SerializeField] private Text contractText;
	[SerializeField] private ScrollRect rect;

	/// <summary>
	/// Assigned only when the registration modal's content callback runs and the prefab loads; the
	/// end callback invokes it with no null check, so it must be set by then.
	/// </summary>
	private System.Action createCallback;

	private void Start() {
		// A vertical normalized position of 1 is the top of the ScrollRect, so the contract opens
		// at its first line.
		rect.verticalNormalizedPosition = 1f;
		yesButton.onClick.AddListener(() => {
			ModalController prefabModal = Resources.Load<ModalController>("Prefabs/UI/Modal/ModalController");
			if (null != prefabModal) {
				// OnPushOK runs before the next modal is instantiated, and that modal is parented
				// to this modal's parent rather than to this modal.
				OnPushOK();
				var modal = Instantiate(prefabModal, this.transform.parent);
				modal.OpenModal("ユーザー登録", (Transform parent) => {
					UserCreateModal prefab = Resources.Load<UserCreateModal>("Prefabs/UI/Modal/UserCreateModal");
					if (null != prefab) {
						UserCreateModal item = Instantiate(prefab, parent);
						createCallback = item.CreateUser;
					}
					else {
						AppDebug.LogError("Null:ModalController");
					}
				},
					() => {
						// The connection indicator is switched on before user creation; each scene
						// branch below switches it off before transitioning.
						TransitionManager.Instance.Connect(true);
						createCallback();
						// The login callback's flag decides the next scene: finished tutorial goes
						// home whatever the mode, otherwise the tutorial scene.
						Api.Login((bool tutorialDone) => {
							Api.GetMaster(() => {
								AudioManager.Instance.GetAudio(null);
								if (tutorialDone) {
									TransitionManager.Instance.Connect(false);
									if (TransitionManager.Instance.mode == TransitionManager.Mode.Stage) {
										TransitionManager.Instance.SceneTransition(SceneData.Home, false);
									} else {
										TransitionManager.Instance.SceneTransition(SceneData.Home, false);
									}
								}
								else {
									TransitionManager.Instance.Connect(false);
									AppDebug.Log("チュートリアル");
									// A new user starts at stage 0,0 with IsNewUser cleared and
									// mode set to Tutorial before the tutorial scene is loaded.
									DataInfoManager.Instance.SetStageId(0, 0);
									DataInfoManager.Instance.IsNewUser = false;
									TransitionManager.Instance.mode = TransitionManager.Mode.Tutorial;
									TransitionManager.Instance.Connect(false);
									TransitionManager.Instance.SceneTransition(SceneData.Tutorial, false);
								}
							}, true);
						}, () => {
							// The second callback passed to Login restores the logo tap target,
							// the same as cancelling.
							TitleManager.Instance.tapLogo.SetActive(true);
						});
					}, true, ScrollType.None);
			}
			else {
				AppDebug.LogError("Null:ModalController");
			}
		});
		cancelButton.onClick.AddListener(() => {
			TitleManager.Instance.tapLogo.SetActive(true);
			OnPushOK();
		});
		StartCoroutine(SetLayout());
	}

	private System.Collections.IEnumerator SetLayout() {
		// The rebuild happens after a fixed two-second delay, so the text rect is recalculated on
		// a later layout pass.
		yield return new WaitForSeconds(2f);
		LayoutRebuilder.MarkLayoutForRebuild(contractText.transform as RectTransform);
	}

	/// <summary>
	/// The text object is activated only after its content is assigned.
	/// </summary>
	public void SetText(string text) {
		contractText.text = text;
		contractText.gameObject.SetActive(true);
	}

}
