/*
 * Debug menu whose public methods are button handlers. Two handlers open nested panels inside a
 * generic ModalController shell: the system debug panel and the log viewer. Each panel's end
 * callback destroys that shell. Other handlers delete stored user, master or resource data and
 * report the result in a ConfirmationModal. Two forward success or failure to GameManager. The
 * rest call server debug APIs behind the connection indicator and confirm once the call returns.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary> デバック機能モーダル </summary>
public class DebugMenuModal : ModalController {
	[SerializeField] private Button debugButton_01;
	[SerializeField] private Button debugButton_02;
	[SerializeField] private Button debugButton_03;
	[SerializeField] private Button debugButton_04;
	[SerializeField] private Button debugButton_05;
	[SerializeField] private Button debugButton_06;
	[SerializeField] private Button debugButton_07;
	[SerializeField] private Button debugButton_08;

	/// <summary>
	/// Container for every modal this menu opens; it is also passed to the log viewer so its rows
	/// open detail modals there.
	/// </summary>
	[HideInInspector]
	public Transform parent;

	public void OnPushDebug01() {
		ModalController prefabModal = Resources.Load<ModalController>("Prefabs/UI/Modal/ModalController");
		if (null != prefabModal) {
			ModalController modal = Instantiate(prefabModal, this.parent);
			// Inside this lambda, parent is the shell's content transform, which shadows the
			// menu's parent field used to place the shell itself.
			modal.OpenModal("システムデバッグモード", (Transform parent) => {
				DebugOtherModal prefab = Resources.Load<DebugOtherModal>("Prefabs/UI/Modal/DebugOtherModal");
				if (null != prefab) {
					DebugOtherModal item = Instantiate(prefab, parent);
					// Destroying the shell in the end callback removes both the shell and the
					// panel inside it.
					item.OpenModal(null, null, () => {
						Destroy(modal.gameObject);
					});
				}
				else {
					AppDebug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_OTHER_MODAL");
				}
			});
		}
		else {
			AppDebug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_MODAL_CONTROLLER");
		}
	}

	public void OnPushDebug02() {
		ModalController prefabModal = Resources.Load<ModalController>("Prefabs/UI/Modal/ModalController");
		if (null != prefabModal) {
			ModalController modal = Instantiate(prefabModal, this.parent);
			modal.OpenModal("デバッグログの表示", (Transform parent) => {
				DebugLogModal prefab = Resources.Load<DebugLogModal>("Prefabs/UI/Modal/DebugLogModal");
				if (null != prefab) {
					DebugLogModal item = Instantiate(prefab, parent);
					// The menu's own container is passed here, not the shell's content transform,
					// so log details open beside the shell rather than inside it.
					item.parent = this.parent;
					item.OpenModal("ログ", null, () => {
						Destroy(modal.gameObject);
					});
				}
				else {
					AppDebug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_LOG_MODALMODAL");
				}
			});
		}
		else {
			AppDebug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_MODAL_CONTROLLER");
		}
	}

	/// <summary> デバック用 </summary>
	public void ClearUser() {
		// The stored uuid key and the in-memory user data are both removed.
		PlayerPrefs.DeleteKey("uuid");
		NetManager.Instance.userdata = null;

		ConfirmationModal prefabModal = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
		if (null != prefabModal) {
			ConfirmationModal item = Instantiate(prefabModal, parent);
			item.OpenModal("デバッグ", null, null, true, ScrollType.None);
			item.SetData("ユーザーデータを削除しました", null, null, false);
		}
	}
	/// <summary> デバック用 </summary>
	public void MasterReset() {
		Master.EnemiesData.MasterCacheDelete();
		// The saved version key is deleted along with the enemy master cache.
		PlayerPrefs.DeleteKey("version");

		ConfirmationModal prefabModal = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
		if (null != prefabModal) {
			ConfirmationModal item = Instantiate(prefabModal, parent);
			item.OpenModal("デバッグ", null, null, true, ScrollType.None);
			item.SetData("マスターデータを削除しました", null, null, false);
		}
	}
	/// <summary> デバック用 </summary>
	public void ResourceReset() {
		ResourceContainer.AllResourceCacheDelete();

		ConfirmationModal prefabModal = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
		if (null != prefabModal) {
			ConfirmationModal item = Instantiate(prefabModal, parent);
			item.OpenModal("デバッグ", null, null, true, ScrollType.None);
			item.SetData("リソースデータを削除しました", null, null, false);
		}
	}

	/// <summary> デバック用 </summary>
	public void OnPushDebug07() {
		// Handlers 07 and 08 only forward to GameManager's success and failure actions.
		GameManager.Instance.SuccessAction();
	}

	/// <summary> デバック用 </summary>
	public void OnPushDebug08() {
		GameManager.Instance.FaildAction();
	}

	public void AlbumAllOpen() {
		// Inside the callback the indicator is switched off only when the confirmation prefab
		// loads; if it fails to load, the indicator stays on.
		TransitionManager.Instance.Connect(true);
		Api.AllOpen(() => {
			TransitionManager.Instance.Connect(true);
			ConfirmationModal prefabModal = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
			if (null != prefabModal) {
				ConfirmationModal item = Instantiate(prefabModal, parent);
				item.OpenModal("デバッグ機能", null, null);
				item.SetData("図鑑全開放", null, null, false);
				TransitionManager.Instance.Connect(false);
			}
		}
		);
	}

	public void StageOpen() {
		TransitionManager.Instance.Connect(true);
		Api.StageOpen(() => {
			// Unlike AlbumAllOpen, the indicator stays on until the confirmation's end callback,
			// which switches it off and reloads Home.
			TransitionManager.Instance.Connect(true);
			ConfirmationModal prefabModal = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
			if (null != prefabModal) {
				ConfirmationModal item = Instantiate(prefabModal, parent);
				item.OpenModal("デバッグ機能", null, () => {
					TransitionManager.Instance.Connect(false);
					TransitionManager.Instance.SceneTransition(SceneData.Home, true);
				});
				item.SetData("ステージ全開放", null, null, false);
			}
		}
		);
	}

	public void StageClose() {
		TransitionManager.Instance.Connect(true);
		Api.StageClose(() => {
			// Same flow as StageOpen, with the lock call and its message.
			TransitionManager.Instance.Connect(true);
			ConfirmationModal prefabModal = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
			if (null != prefabModal) {
				ConfirmationModal item = Instantiate(prefabModal, parent);
				item.OpenModal("デバッグ機能", null, () => {
					TransitionManager.Instance.Connect(false);
					TransitionManager.Instance.SceneTransition(SceneData.Home, true);
				});
				item.SetData("ステージロック", null, null, false);
			}
		}
		);
	}

}
