/*
 * Speech bubble that types out random lines from a fixed list. Start keeps the component disabled
 * and scaled to zero until the transition screen begins its fade-out, then grows it in, picks a
 * line and enables per-step updates. FixedUpdate reveals the line character by character, flaps
 * the mouth image and shows the waiting indicator once the line is complete. A fully shown line is
 * replaced 7 to 15 seconds after it began, and a click either completes the current line or skips
 * to the next.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TweetManager : MonoBehaviour
{
	float time;

	[SerializeField]
	Image backgroud;

	[SerializeField]
	private Text tweetText;		// テキスト表示UIパーツ

	[SerializeField]
	private Button button;
	[SerializeField]
	private ClickWaitingIndicator clickWaitingIndicator;
	[SerializeField] private Image openMouth;

	private string[] tweetTexts = new string[]
	{
		"よっしゃ～！\n今月ボーナス！！",
			"博物館ってなんか落ち着く...",
			"みんな、夜の博物館は怖いって言うけど、\n俺にとってはすごく魅力的なんだよな～",
			"はぁ～...\n後輩に教えることが山積みだ...",
			"今日も警備、頑張ろう！",
			"あの先輩、また有給使ってるよ...",
			"この博物館、少し変なんだよな...",
		"ライトの強化をすれば、\n警備が楽になるのかな？" , 
		"ステージによって、\n電池の減る量が違う気がする...",
		"新しいアイテムは、\nステージを進めると貰えるのかな？",
		"展示物を捕まえないと、\n図鑑には登録されないのか...",
		"動いてる展示物に近づくと、\n音がするから分かりやすいんだよな！",
		"博物館にいると、\n色々な所に行きたくなるな～",
		"毎日チケットが貰えるから、\nヒントを見ることが出来るね！",
		"展示物って何で動いてるんだろう？",
		"館内アナウンスがあるから、\n展示物の場所が分かりやすい！"
	};

	[SerializeField, Range(0.001f, 0.3f)]
	float intervalForCharDisplay = 0.05f;

	private string currentSentence = string.Empty;
	private int currentSentenceNum = 0;
	private float timeUntilDisplay = 0;       // 文字送り演出にかかっている時間
	private float timeBeganDisplay = 1.0f;    // 文字送り演出開始時間
	private int lastUpdateCharCount = -1;
	//セリフの表示間隔調整用
	float nextSetTime = 10f;

	// Use this for initialization
	System.Collections.IEnumerator Start()
	{
		//ツイート非表示
		this.enabled = false;
		this.transform.localScale = Vector3.zero;
		// Coroutines keep running on a disabled component, so this wait continues while
		// FixedUpdate is held off.
		while (true)
		{
			if (TransitionManager.Instance.GetState() == TransitionManager.TransitionState.FadeOut)
			{
				break;
			}
			yield return null;

		}
		yield return new WaitForSeconds (0.5f);

        this.transform.DOScale(1f, 1f);

		yield return new WaitForSeconds (1f);
        this.currentSentenceNum = UnityEngine.Random.Range(0, this.tweetTexts.Length);
		SetSentence (true);

		this.enabled = true;
	}

	void FixedUpdate()
    {

        //時間計測
        time += Time.deltaTime;

        if (IsDisplayComplete() && time > nextSetTime)
        {
            SetSentence(true);

        }

        // The mouth is hidden every step and only reopened on a step where the shown count changes
        // to an even number.
        openMouth.gameObject.SetActive(false);

        // Example: a 20-character line at 0.05 s per character takes 1 s; after 0.5 s progress is
        // 0.5, so 10 characters show.
        float displayProgress = timeUntilDisplay > 0f ? (Time.time - timeBeganDisplay) / timeUntilDisplay : 1f;
        int displayCharCount = (int)(Mathf.Clamp01(displayProgress) * currentSentence.Length);
        if (displayCharCount != lastUpdateCharCount)
        {
            switch (displayCharCount % 2)
            {
                case 0:
                    openMouth.gameObject.SetActive(true);
                    break;
                case 1:
                    openMouth.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }

            tweetText.text = currentSentence.Substring(0, displayCharCount);

            lastUpdateCharCount = displayCharCount;
        }

        if (currentSentence.Length != displayCharCount)
        {
            clickWaitingIndicator.gameObject.SetActive(false);
        }
        else
        {
            clickWaitingIndicator.gameObject.SetActive(true);
        }
    }


	/// <summary>
	/// 発言をセットします
	/// </summary>
	/// <param name="random">trueを設定すると次の発言をランダムに選ぶ</param>
	void SetSentence(bool random =false)
	{
		// The line at the current index is shown first, then the index moves on for the next call.
		currentSentence = this.tweetTexts[this.currentSentenceNum];

		timeUntilDisplay = currentSentence.Length * intervalForCharDisplay;
		timeBeganDisplay = Time.time;


		if(random){
            int next = UnityEngine.Random.Range(0, tweetTexts.Length);

            // A repeat is avoided by stepping one back: 5 becomes 4, and 0 becomes 1.
            if(currentSentenceNum == next){
                //重複した場合
                currentSentenceNum = Mathf.Abs(next - 1);
            }else{
                //重複してない場合
                currentSentenceNum = next;
            }
		}else{
            //連続で来た場合
			if (currentSentenceNum >= tweetTexts.Length)
			{
				currentSentenceNum = 0;
			}
			else
			{
				currentSentenceNum++;
			}
		}
        
		lastUpdateCharCount = 0;
		// time restarts with each line, so the next automatic line needs both the full display and
		// the new random delay.
		time = 0;

		nextSetTime = UnityEngine.Random.Range(7.0f, 15.0f);
	}


	/// <summary>
	/// 文字送りが完了しているかを返す
	/// </summary>
	/// <returns>文字送りが完了しているか</returns>
	private bool IsDisplayComplete()
	{
		return Time.time > (timeBeganDisplay + timeUntilDisplay);
	}

	public void OnClick()
	{
		if (IsDisplayComplete())
		{
			SetSentence(true);
		}
		else
		{
			// A zero duration makes progress 1, so the whole line appears on the next step and the
			// line counts as complete.
			timeUntilDisplay = 0;
		}
	}
}
