/*
 * Opens an in-game pause dialog and offers a jump to the home scene. Pausing sets Time.timeScale
 * to zero inside the dialog's open callback, which halts time-scaled updates. The close callback
 * sets the time scale back to one, clears the pause flag and re-enables multi-touch.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseManager : MonoBehaviour
{
    private bool pauseNowFlg;
    [SerializeField] Transform transParent;

    public void Pause()
    {
        // Pausing is refused once the stage is cleared or failed.
        if (SingletonBehaviour<GameManager>.Instance.IsClear || SingletonBehaviour<GameManager>.Instance.IsFaild)
        {
            return;
        }

        // Multi-touch stays off for the whole pause and is restored only by the close callback
        // further down.
        Input.multiTouchEnabled = false;
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");

        var modalControllerObj = Resources.Load<ModalController>(ResourceList.Ui.Modal.MODAL_CONTROLLER);
        if (null != modalControllerObj)
        {
            var modal = Instantiate(modalControllerObj, transParent);
            modal.OpenModal("ポーズ中", (parent) =>
            {
                Time.timeScale = 0.0f;
                pauseNowFlg = true;

                var prefabObj = Resources.Load<PauseModal>(ResourceList.Ui.Modal.PAUSE_MODAL);
                if (null != prefabObj)
                {
                    PauseModal result = Instantiate<PauseModal>(prefabObj, parent);
                    // Continue calls the controller's OnPushOK rather than closing the pause modal
                    // itself; the second callback passed to the controller's OpenModal is the one
                    // that undoes the pause.
                    result.SetCountinue(() =>
                    {
                        modal.OnPushOK();
                    });
                    result.UiTransParent(transParent);
                    result.OpenModal(null, null, null, false, ScrollType.None);

                    Time.timeScale = 0.0f;
                    pauseNowFlg = true;
                }
                else
                {
                    AppDebug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.PAUSE_MODAL");
                }
            },
            () =>
            {
                Time.timeScale = 1.0f;
                pauseNowFlg = false;
                Input.multiTouchEnabled = true;
            }, false, ScrollType.None);
        }
        else
        {
            AppDebug.LogError("ERROR : Resources.Load -> ResourceList.Ui.Modal.DEBUG_MODAL_CONTROLLER");
        }
    }

    public void HomeTransition()
    {
        SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Home);
    }
}
