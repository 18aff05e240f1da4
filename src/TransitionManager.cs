/*
 * Scene-change state machine that fades a screen cover, waits for downloads and loads the next
 * scene. SceneTransition records the target and sets FadeIn, and Update then lowers the material's
 * _FadeTime to 0. Load shows progress until downloads settle, runs the stay callback and sets
 * SceneLoad. The scene coroutine unloads asset bundles, loads the scene, then either fades out by
 * itself (AutoLoad) or waits for FadeOut. The fade-out raises _FadeTime back to 1, runs the end
 * callback and returns to None, while Connect separately toggles a connecting overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TransitionManager : SingletonBehaviour<TransitionManager>
{
    // 遷移状態
    public enum TransitionState
    {
        None,
        FadeIn,
        FadeStay,
        Loading,
        SceneLoad,
        FadeOut,
    }

    /// <summary>
    /// Degrees per percent of progress: 100% gives -720, which is two full turns of the handle.
    /// </summary>
    const float ROTATEPERPROGRESS = -7.2f;    

    [SerializeField] TransitionState state;
    public enum Mode
    {
        Stage,
        Marathon,
        Tutorial,
    }

    int nextSceneNum;

    //fade
    [SerializeField] Image fadeImage;
    Material fadeMat;
	readonly string fadeTimeKey = "_FadeTime";
	[SerializeField] float fadeTime = 0f;

    [SerializeField] GameObject tips;
    [SerializeField] GameObject nextButton;
    [SerializeField] GameObject layer;

    System.Action stayCallback;
    System.Action endCallback;

    AsyncOperation operater;
    [SerializeField]
    Slider slider;
    [SerializeField]
    GameObject handle;
    [SerializeField]
    Text num;
    public Mode mode;
    int MaxRequest;

    [SerializeField]
    GameObject connectBg;

    public bool isUnload = false;

    bool isAutoLoad = true;

    

    public TransitionState GetState()
    {
        return state;
    }

    // Use this for initialization
    void Awake()
    {
        
        base.Awake();

        // Starting in FadeOut makes the first scene fade from _FadeTime 0 up to 1.
        state = TransitionState.FadeOut;
        fadeMat = fadeImage.material;
		fadeMat.EnableKeyword(fadeTimeKey);
        fadeMat.SetFloat(fadeTimeKey, 0);

        if (null == fadeMat)
        {
            AppDebug.LogError("Error:TransitionManager");
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case TransitionState.None:
                break;
            // _FadeTime goes down by fadeTime each frame and is held at 0; the frame after it
            // reaches 0 the else branch starts Loading.
            case TransitionState.FadeIn:
				fadeMat.EnableKeyword(fadeTimeKey);
                if (fadeMat.GetFloat(fadeTimeKey) > 0)
                {
					var nowFadeTime = fadeMat.GetFloat(fadeTimeKey);
					// The step is per frame, not per second: with fadeTime 0.05 a fade from 1
					// takes 20 frames, and fadeTime must be above zero for a fade to finish.
					var calc = nowFadeTime - this.fadeTime;
					if (calc <= 0f)
					{
						fadeMat.SetFloat(fadeTimeKey, 0);
						break;
					}
					fadeMat.SetFloat(fadeTimeKey, calc); 
                }
                else
                {
                    AppDebug.Log("fade in end");
                    state = TransitionState.Loading;
                    Time.timeScale = 1f;
                }

                break;
            case TransitionState.FadeStay:
                break;
            // フェード表示終了
            case TransitionState.Loading:
                // Moving to FadeStay first starts the Load coroutine only once; it sets SceneLoad
                // when the downloads are done.
                state = TransitionState.FadeStay;
                StartCoroutine(Load());
                break;
            case TransitionState.SceneLoad:

                // Setting FadeStay right after starting the coroutine keeps later frames from
                // starting it again.
                StartCoroutine(SceneLoadCroutine());
                state = TransitionState.FadeStay;
                break;
            case TransitionState.FadeOut:
				fadeMat.EnableKeyword(fadeTimeKey);
				if (fadeMat.GetFloat(fadeTimeKey) < 1.0f)
				{
					var nowFadeTime = fadeMat.GetFloat(fadeTimeKey);
                        var calc = nowFadeTime + this.fadeTime;
					if (calc >= 1.0f)
					{
						fadeMat.SetFloat(fadeTimeKey, 1f);
						break;
					}
					// Loading UI is hidden once _FadeTime passes 0.1, early in the fade.
					if (nowFadeTime > 0.1f)
					{
						tips.SetActive(false);
						nextButton.SetActive(false);
					}
						fadeMat.SetFloat(fadeTimeKey, calc); 
                }
                else
                {
                    AppDebug.Log("end fade out");
                    if (endCallback != null)
                    {
                        endCallback();
                    }
                    // Hiding the layer ends the transition; the end callback has already run by
                    // this point.
                    state = TransitionState.None;
                    layer.SetActive(false);
                }

                break;
        }
	}

	IEnumerator Load()	
    {
        AppDebug.Log("api loading");
        tips.SetActive(true);
        nextButton.SetActive(true);
        slider.gameObject.SetActive(true);
        // MaxRequest is the count taken in SceneTransition. The loop runs only while the download
        // counter is nonzero and the count stays below MaxRequest, so it is skipped when
        // MaxRequest is 0.
        var request = NetManager.Instance.RequestCount();
		while (NetManager.Instance.downloadCounter != 0 && request < MaxRequest)
        {
			request = NetManager.Instance.RequestCount();

			// Example: MaxRequest 10 and request 4 give progress 0.6, the text "6/10" and a handle
			// turned -432 degrees.
			var progress = Mathf.Clamp01(1f - ((float)request / (float)MaxRequest));
            slider.value = progress;

			num.text = string.Format("{0}/{1}", MaxRequest - request, MaxRequest);
            
			handle.transform.rotation = Quaternion.Euler(0,0,ROTATEPERPROGRESS * ( progress * 100f ));

            yield return null;
        }
        // The stay callback runs between the download wait and the scene load.
        if (stayCallback != null)
        {
            stayCallback();
        }

        state = TransitionState.SceneLoad;
    }

    IEnumerator SceneLoadCroutine()
    {
        StartCoroutine(NetManager.Instance.UnloadAssetbundle());
        // Scene loading waits until isUnload becomes false.
        yield return new WaitWhile(() => isUnload);

        AppDebug.Log("scene loading");

        //読み込みが終わるまで移行を許可しない  
        operater = SceneManager.LoadSceneAsync(this.nextSceneNum);
        // Async progress tops out at 0.9 before the scene activates, so scaling by 1/0.9 maps it
        // to 0..1; for example, 0.45 becomes 0.5.
        float progressFix = 1.0f / 0.9f;

        while (!this.operater.isDone)
        {
            //0.0 ~ 0.9 
            var progress = Mathf.Clamp01(this.operater.progress * progressFix);
            slider.value = progress;
            AppDebug.Log("Progress" + progress);

            num.text = slider.value * 100f + "%";
            handle.transform.rotation = Quaternion.Euler(0f, 0f, ROTATEPERPROGRESS * (progress * 100f));

            yield return null;
        }
        //終了処理 
        Time.timeScale = 1f;
        slider.value = 1.0f;
        num.text = "100%";
        this.handle.transform.rotation = Quaternion.Euler(Vector3.zero);

        // Full progress stays on screen for one second before the cover starts fading or is left
        // for FadeOut.
        yield return new WaitForSeconds(1f);
        if (isAutoLoad)
        {
            slider.gameObject.SetActive(false);
            tips.SetActive(false);
            nextButton.SetActive(false);
            if (isAutoLoad)
            {
                state = TransitionState.FadeOut;
            }
        }
        Resources.UnloadUnusedAssets();
        yield return this.operater;


    }

    public void FadeOut(System.Action endcall = null)
    {
            slider.gameObject.SetActive(false);
            tips.SetActive(false);
            nextButton.SetActive(false);

        endCallback = endcall;
        // With AutoLoad, the coroutine starts the fade itself, so this only stores the callback,
        // replacing the one given to SceneTransition.
        if (!isAutoLoad)
        {
            state = TransitionState.FadeOut;
        }
    }

    public void SceneTransition(int sceneNum, bool AutoLoad = false, System.Action staycall = null, System.Action endcall = null)
    {
        // The current request count becomes the 100% mark for the loading bar.
        MaxRequest = NetManager.Instance.RequestCount();
        state = TransitionState.FadeIn;
        nextSceneNum = sceneNum;
        isAutoLoad = AutoLoad;
        AppDebug.Log("transition number:" + nextSceneNum);
        layer.SetActive(true);
        stayCallback = staycall;
        endCallback = endcall;
    }

    public void Connect(bool active = true)
    {
        connectBg.SetActive(active);
    }
}
