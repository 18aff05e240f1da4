/*
 * Shows confirmation text in a scroll view with optional OK and cancel buttons that forward to
 * caller-supplied callbacks. SetData fills the text and either wires both buttons or hides them.
 * It then resets the scroll to the top and starts a layout rebuild two seconds later. Awake and
 * Start also reset the scroll to the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContractOtherModal : ModalController {
	[SerializeField] private Button yesButton;
	[SerializeField] private Button cancelButton;
	[SerializeField] private Text confirmationText;
	[SerializeField] private ScrollRect rect;

	void Awake() {
		rect.verticalNormalizedPosition = 1f;
	}

	private void Start() {
		rect.verticalNormalizedPosition = 1f;
	}

	/// <summary> モーダル設定 </summary>
	public void SetData(string text, System.Action okCallback, System.Action cancelCallback, bool useButton = true) {
		confirmationText.text = text;
		rect.verticalNormalizedPosition = 1f;

		// Listeners are added on every call, so calling SetData twice makes each button run its
		// callback twice.
		if (useButton) {
			if (okCallback != null) {
				//okボタン
				yesButton.onClick.AddListener(() => {
					okCallback();
				});
			}
			else {
				Debug.LogError("Null:SetButton.okCallback");
			}

			// Only the button reference is checked here; cancelCallback itself is invoked as given
			// when the button is pressed.
			if (null != cancelButton) {
				//Cancelボタン
				cancelButton.onClick.AddListener(() => {
					cancelCallback();
				});
			}
			else {
				Debug.LogError("Null:SetButton.cancelButton");
			}
		}
		else {
			// With useButton false no listeners are attached and both buttons are hidden.
			yesButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
		}
		rect.verticalNormalizedPosition = 1f;
		StartCoroutine(SetLayout());
	}

	System.Collections.IEnumerator SetLayout() {
		yield return new WaitForSeconds(2f);		
		LayoutRebuilder.MarkLayoutForRebuild(confirmationText.transform as RectTransform);
	}
}
