/*
 * Shows a confirmation message with yes and cancel buttons whose click handlers come through
 * SetData, or a message alone with both buttons hidden.
 */
using UnityEngine;
using UnityEngine.UI;



public class ConfirmationModal : ModalController
{
    [SerializeField]
    private Button yesButton;

    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Text confirmationText;


	private void Start()
	{
		// Unscaled time keeps the button animations running even while Time.timeScale is 0.
		yesButton.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        cancelButton.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	/// <summary>A message only: the yes and cancel buttons are hidden.</summary>
	public void SetData(string text)
	{
		SetData(text, null, null, false);
	}

	public void SetData(string text, System.Action okCallback, System.Action cancelCallback, bool useButton = true)
    {
        // A null text keeps whatever the label already shows.
        if(text != null)
        {
            confirmationText.text = text;
        }

        if (useButton)
        {
            if (okCallback != null)
            {
                // Handlers are added and never removed, so repeated calls stack callbacks on the
                // same buttons.
                yesButton.onClick.AddListener(() =>
                {
                    okCallback();
                });
            }
            else
            {
                Debug.LogError("Null:SetButton.okCallback");
            }

            if (null != cancelButton)
            {
                cancelButton.onClick.AddListener(() =>
                {
                    cancelCallback();
                });
            }
            else
            {
                Debug.LogError("Null:SetButton.cancelButton");
            }
        }
        else
        {
            // Hiding the buttons turns the modal into a plain message with no way to answer
            // through these buttons.
            yesButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
        }
    }
}
