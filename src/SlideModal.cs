/*
 * A paged slide viewer. CreateData has to run first: it creates one image and one toggle for each
 * TutorialData entry, stores their messages and hooks up the close button. PageUp and PageDown,
 * called from buttons or from a swipe detected in CheckDrag, only set nextPage and isMove. Update
 * then moves the parent strip by speed each frame until it reaches the target offset, and only
 * then updates the text and toggles and commits nowPage. Page requests are ignored while isMove is
 * true, so nowPage and nextPage never differ by more than one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlideModal : MonoBehaviour
{
	[SerializeField]
	RectTransform parent;
	[SerializeField]
	Button nextButton;
	[SerializeField]
	Button beforeButton;
	[SerializeField]
	Text text;
	[SerializeField]
	Transform imageParent;
	[SerializeField]
	Transform toggleParent;
	List<Image> imageList;
	[SerializeField]
	List<Toggle> toggleList;
	[SerializeField]
	HorizontalLayoutGroup horizontalLayoutGroup;
	/// <summary>
	/// Read from the layout group in Start and added to width, which gives the distance between the
	/// origins of neighbouring pages.
	/// </summary>
	float spacing;
	[SerializeField]
	float width=850f;
	[SerializeField]
	float speed=100f;
	[SerializeField]
	float deadZone=500f;
	/// <summary>
	/// Stays at 1 until CreateData sets it to the number of entries.
	/// </summary>
	int maxPage = 1;
	int nowPage;
	int nextPage;

	bool isMove;
	List<string> textList;

	[SerializeField]
	Button closeButton;

	Vector2 touchBeginPos;
	Vector2 touchNowPos;

	bool isTouch;

	private void Start()
	{
		spacing = horizontalLayoutGroup.spacing;
		touchBeginPos = new Vector2(0,0);
		touchNowPos = new Vector2(0,0);
	}

	private void Update()
	{
		CheckDrag();

		//スライドしている
		if (isMove)
		{
			// The target x is the negative page offset: with a width of 850 and a spacing of 50,
			// page 2 ends at -1800.
			float endPos = nextPage * (width + spacing) * -1;
			if (nowPage < nextPage)
			{
				parent.localPosition += new Vector3(-speed,0,0);
				// Snapping to endPos on overshoot keeps the strip exactly aligned even when speed
				// does not divide the page pitch. SetText runs before nowPage changes because it
				// turns off the toggle of the page being left.
				if (parent.localPosition.x <= endPos)
				{
					SetText(nextPage);
					parent.localPosition = new Vector3(endPos, parent.localPosition.y,parent.localPosition.z);
					nowPage++;
					isMove = false;
				}
			}
			if (nowPage > nextPage)
			{
				parent.localPosition += new Vector3(speed, 0, 0);
				if (parent.localPosition.x >= endPos)
				{
					SetText(nextPage);
					parent.localPosition = new Vector3(endPos, parent.localPosition.y, parent.localPosition.z);
					nowPage--;
					isMove = false;
				}
			}
		}
	}

	void CheckDrag()
	{
		if (Input.touchCount > 0)
		{
			// Only the first touch is tracked, and its start position is captured on the frame
			// contact begins.
			touchNowPos = Input.touches[0].position;
			if (!isTouch)
			{
				touchBeginPos = touchNowPos;
				isTouch = true;
			}
		}
		else
		{
			if (isTouch)
			{
				// This runs on the first frame with no touches. m.x is the start minus the end, so
				// it is positive when the finger moved left. With deadZone 500, a swipe from x=900
				// to x=300 gives 600 and turns to the next page.
				var m = touchBeginPos - touchNowPos;

				//右側に動かしたとき
				if (deadZone < m.x)
				{
					PageUp();
				}
				//左側に動かしたとき
				else if (-deadZone > m.x)
				{
					PageDown();
				}

				isTouch = false;
			}
		}
	}

	public void PageUp()
	{
		if (!isMove)
		{
			
			// With 3 pages, the last forward move allowed is from page 1 to page 2.
			if (nowPage < maxPage-1)
			{
				nextPage++;
				isMove = true;
				SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");
				// The next button hides once the target is the last image index. The before button
				// is shown again whenever a forward move starts.
				if (nextButton.gameObject.activeSelf && nextPage >= imageList.Count - 1)
				{
					nextButton.gameObject.SetActive(false);
				}
				if (!beforeButton.gameObject.activeSelf && nextPage <= imageList.Count)
				{
					beforeButton.gameObject.SetActive(true);
				}
			}
		}
	}

	public void PageDown()
	{
		if (!isMove)
		{

			if (nowPage > 0)
			{
				nextPage--;
				isMove = true;
				SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");
				if (!nextButton.gameObject.activeSelf && nextPage < imageList.Count)
				{
					nextButton.gameObject.SetActive(true);
				}
				if (beforeButton.gameObject.activeSelf && nextPage <= 0)
				{
					beforeButton.gameObject.SetActive(false);
				}
			}
		}
	}

	void SetText(int id)
	{
        text.text = textList[id];
		// Uses the fields, not id. It relies on being called before nowPage changes. In CreateData
		// both fields are 0, so this line switches off the toggle the line above just turned on,
		// which is why CreateData sets toggleList[0] on again afterwards.
		toggleList[nextPage].isOn = true;
		toggleList[nowPage].isOn = false;
	}

	public void CreateData(List<TutorialData> list,System.Action callback=null)
	{
		// An empty list leaves no entry for SetText(0) below, and the List indexer then throws
		// ArgumentOutOfRangeException.
		maxPage = list.Count;

		//画像
		var imagePrefab = Resources.Load<Image>(ResourceList.Ui.Modal.SLIDE_IMAGE);
		if (null == imagePrefab)
		{
			AppDebug.LogError("[Null]:SlideImage");
			// Returning here leaves the lists unbuilt and the close button without a listener.
			return;
		}
		//トグル
		var togglePrefab = Resources.Load<Toggle>(ResourceList.Ui.Modal.SLIDE_TOGGLE);
		if (null == togglePrefab)
		{
			AppDebug.LogError("[Null]:SlideToggle");
			return;
		}

		imageList = new List<Image>();
		toggleList = new List<Toggle>();
        textList = new List<string>();

        //作る
        for (int i = 0; i < list.Count; i++)
        {
			Image im=Instantiate(imagePrefab, imageParent);
			imageList.Add(im);
			//imageの代入
			im.sprite = list[i].GetSprite();
			Toggle tg = Instantiate(togglePrefab, toggleParent);
			toggleList.Add(tg);
            //テキストこれだけ違うからここで！
            textList.Add(list[i].message);
		}
        SetText(0);
		toggleList[0].isOn = true;

		beforeButton.gameObject.SetActive(false);

		//最後のページを参照してるなら両方なし
		if (maxPage == 1)
		{
			nextButton.gameObject.SetActive(false);
		}

		// The caller's callback runs before EndProc destroys the modal.
		closeButton.onClick.AddListener(() => {
			callback?.Invoke();
			EndProc();
		});

	}

	void EndProc()
	{
		SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_6");
		Destroy(this.gameObject);
	}

}
