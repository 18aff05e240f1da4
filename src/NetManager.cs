/*
 * Keeps a queue of server, asset-bundle, texture and local data requests and runs them one at a
 * time. AccessRequest wraps a ConnectContainer in an AccessContainer and enqueues it, and Update
 * starts the next request only while none is in flight. A request stays in flight until its
 * container's SuccessResponse returns true, Cancel marks it done, an asset bundle loads, or an
 * error calls Exit, which also drops everything queued. Connection failures and non-200 replies
 * show one error modal and send the player to the title scene after they confirm.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Text;
using UnityEngine.SceneManagement;

/// <summary>
/// ネットワークマネージャクラス
/// </summary>
public class NetManager : SingletonBehaviour<NetManager>
{
	public UserData userdata;
	public UserMarathonData userMarathonData;
	public UserItemsData userItem;

	public string authToken;

	public string gameToken;

	/// <summary>
	/// First in, first out; each request is started by Update.
	/// </summary>
	protected Queue<AccessContainer> requestList = new Queue<AccessContainer>();

	/// <summary>
	/// null means idle; cleared when a response accepts moving on, or on Cancel, Exit, an asset
	/// bundle success or a failed offline read.
	/// </summary>
	protected AccessContainer request = null;

	/// <summary>
	/// Handed to each new request as accessOrder. It is reset to 0 when Update's dequeue empties
	/// the queue, so three queued requests get 0, 1 and 2 and the next batch starts at 0 again.
	/// </summary>
	public int downloadCounter = 0;

	public const string UUID_KEY = "uuid";

	/// <summary>
	/// Parent for the error modal; OpenErrorModal opens nothing while it already has a child, so
	/// only one error modal shows at a time.
	/// </summary>
	[SerializeField] Transform uiParent;

	/// <summary>
	/// AssetbundleData
	/// </summary>
	public AssetBundle assetBundle;

	/// <summary>
	/// アクセスリクエストをキューに追加(キューに入ったらアクセスする)
	/// </summary>
	public void AccessRequest(
		ConnectContainer container,
		Action<object, object> successedCallBack = null,
		Func<object, object, bool> errorCallBack = null
		)
	{
		// Callbacks replace the container's own only when given, so null arguments keep callbacks
		// already set on it.
		if (successedCallBack != null) {
			container.successedCallBack = successedCallBack;
		}

		if (errorCallBack != null) {
			container.errorCallBack = errorCallBack;
		}

		var accessContainer = new AccessContainer(container);
		// Nothing is sent here; the request waits in the queue for Update.
		RequestJsonData(accessContainer);

	}

	/// <summary>
	/// キューに入ったら順次アクセスする
	/// - currentContainerが空(ほかアクセスしてない)
	/// - requestList(キュー)ある
	/// </summary>
	private void Update()
	{
		if (requestList != null) {
			if (request == null) {
				if (requestList.Count > 0) {
					// The dequeued request starts in the same frame.
					request = requestList.Dequeue();
					Access(request);
					if (requestList.Count == 0) {
						downloadCounter = 0;
					}
				}
			} else if (request.isNextStart) {
				request = null;
			}
		}
	}

	/// <summary>
	/// リクエストの数
	/// </summary>
	public int RequestCount()
	{
		return requestList.Count;
	}

	public void RequestJsonData(AccessContainer container)
	{
		container.accessOrder = downloadCounter;
		requestList.Enqueue(container);

		downloadCounter++;
	}

	/// <summary>
	/// サーバー通信を行う
	/// </summary>
	private void Access(AccessContainer container)
	{
		try {
			AppDebug.Log("HTTP通信(Access):" + container.GetUrl());
			// API calls are POSTed, textures fetched with GET, asset bundles downloaded, and
			// offline data read from Resources in the same call.
			switch (container.container.category) {
				case ConnectContainer.Category.API:
					StartCoroutine(PostCrountine(container, false));
					break;

				case ConnectContainer.Category.ASSETBUNDLE:
					StartCoroutine(GetAssetBundleCoroutine(container));
					break;

				case ConnectContainer.Category.OFFLINE:
					GetLocalData(container);
					break;

				case ConnectContainer.Category.TEXTURE:
					StartCoroutine(GetCroutine(container));
					break;
			}

		} catch (Exception e) {
			Debug.LogErrorFormat("source:{0} ,Message:{1}", e.Source, e.Message);
		}
	}


	/// <summary>
	/// POSTコルーチン
	/// </summary>
	IEnumerator PostCrountine(AccessContainer container, bool isCache = true)
	{
		string url = container.GetUrl();
		string param = container.GetRequestFormat();
		// The using block disposes www, and with the two dispose flags its handlers, after
		// HttpCode or FailureResponse has run.
		using (UnityWebRequest www = UnityWebRequest.Post(url, param)) {
			container.CreateHeaderInfo(www, container, param);

			//UNity2017から.NETでJSONをやりとりするには
			byte[] bodyRaw = Encoding.UTF8.GetBytes(param);
			// Replaces the form body from Post with the raw UTF-8 bytes of param, so the body is
			// exactly the formatted request string.
			www.uploadHandler = new UploadHandlerRaw(bodyRaw);

			//タイムアウト設定
			www.timeout = container.container.timeout;
			//新規ダウンロードハンドラのメモリ使用量軽減
			www.disposeUploadHandlerOnDispose = true;
			//前の要求に基づいたダウンロードハンドラのメモリ使用量を軽減
			www.disposeDownloadHandlerOnDispose = true;

			www.SendWebRequest();
			while (!www.isDone) {
				// container.isError lets the container stop a request early; Abort marks the
				// request done, which ends the loop.
				if (www.isNetworkError || container.isError) {
					www.Abort();
				}

				yield return null;
			}

			// Only connection errors fail here; any reply, including an HTTP error code, goes to
			// HttpCode.
			if (www.isNetworkError) {
				FailureResponse(www, container);
			} else {
				HttpCode(www, container);
			}
		}
	}

	/// <summary>
	/// GETコルーチン
	/// </summary>
	IEnumerator GetCroutine(AccessContainer container, bool isCache = true)
	{
		string url = container.GetUrl();

		switch (container.container.category) {
			case ConnectContainer.Category.API:
			default:
				UnityWebRequest www = UnityWebRequest.Get(url);
				//新規ダウンロードハンドラのメモリ使用量軽減
				www.disposeDownloadHandlerOnDispose = true;

				www.timeout = container.container.timeout;

				www.SendWebRequest();
				while (!www.isDone) {
					if (www.isNetworkError || container.isError) {
						www.Abort();
						break;
					}

					yield return null;
				}

				// The GET path also treats container.isError as a failure.
				if(www.isNetworkError || container.isError) {
					FailureResponse(www, container);
				} else {
					HttpCode(www, container);
				}
				www.Dispose();
				break;
		}
		yield return null;
	}

	/// <summary>
	/// Assetbundleコルーチン
	/// </summary>
	IEnumerator GetAssetBundleCoroutine(AccessContainer container, bool isCache = true)
	{
		UnityWebRequest www = UnityWebRequest.GetAssetBundle(container.GetUrl());

		//タイムアウト設定
		www.timeout = container.container.timeout;

		www.SendWebRequest();
		while (!www.isDone) {
			if (www.isNetworkError || container.isError) {
				www.Abort();
				break;
			}

			yield return null;
		}

		// A success frees the queue here whatever SuccessResponse would say; an HTTP error or data
		// that is no bundle gives no bundle and fails as a network error does.
		AssetBundle bundle = null;
		if (!www.isNetworkError) {
			try {
				bundle = ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
			} catch (Exception) {
			}
		}
		if (bundle != null) {
			assetBundle = bundle;
			request = null;

			AppDebug.Log("HTTP通信(response)assetbundle load");
			container.container.successedCallBack(assetBundle, null);
		} else {
			FailureResponse(www, container);
			Debug.LogError(www.error);
		}
		www.Dispose();
	}

	/// <summary>
	/// ローカルからゲットする
	/// </summary>
	private void GetLocalData(AccessContainer container)
	{
		// A missing resource makes Resources.Load return null, so json.text throws and the catch
		// frees the queue.
		bool isNext = false;
		try {
			var json = Resources.Load<TextAsset>(container.GetUrl());
			string s = json.text;
			Debug.Log("<color=green>ローカルゲット(SuccessResponse):" + s + "</color>");

			// The queue moves on only when the container accepts the data.
			isNext = container.SuccessResponse(s);

			if (isNext) {
				request = null;
			}

		} catch (Exception e) {
			Debug.LogErrorFormat("source:{0},message:{1}", e.Source, e.Message);
			request = null;
		}
	}

	/// <summary>
	/// http状態判定
	/// </summary>
	/// <param name="error"></param>
	/// <returns></returns>
	public bool HttpCode(UnityWebRequest www, AccessContainer container)
	{
		// Only 200 counts as success; 201, 204 or any other code goes to ErrorResponse. The return
		// value is true on error.
		if (www.responseCode == 200) {
			SuccessResponse(www, container);
			return false;
		} else {
			Debug.LogError("ErrorCode:" + www.responseCode);
			ErrorResponse(www, container);
			return true;
		}
	}

	/// <summary>
	/// サーバーからの応答成功
	/// </summary>
	/// <param name="www"></param>
	private void SuccessResponse(UnityWebRequest www, AccessContainer container)
	{
		bool isNext = false;
		// Textures receive the raw bytes; every other category receives the text.
		if (container.container.category == ConnectContainer.Category.TEXTURE) {
			var bytes = www.downloadHandler.data;
			AppDebug.Log("<color=green>HTTP通信(SuccessResponse):" + www.downloadHandler.data + "</color>");

			isNext = container.SuccessResponse(bytes);

		} else {
			var text = www.downloadHandler.text;
			AppDebug.Log("<color=green>HTTP通信(SuccessResponse):" + www.downloadHandler.text + "</color>");

			isNext = container.SuccessResponse(text);
		}

		// On false, request stays set and the queue waits until Cancel, Exit or another path
		// clears it.
		if (isNext) {
			request = null;
		}
	}

	/// <summary>
	/// サーバーからの応答エラー(通信失敗、タイムアウトエラーなど)
	/// </summary>
	/// <param name="www"></param>
	private void ErrorResponse(UnityWebRequest www, AccessContainer container)
	{
		// The queue is emptied first, so no queued request starts while the modal is up.
		this.Exit();
		Debug.LogError("HTTP通信(ErrorResponse):" + www.downloadHandler.text);

		var responseText = www.downloadHandler.text;
		// The container's ErrorResponse runs only after the player presses OK.
		OpenErrorModal("通信エラー", www.downloadHandler.text, () => {
			 SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Title);
			 container.ErrorResponse(responseText);
		});
	}

	/// <summary>
	/// サーバーからの応答失敗
	/// </summary>
	/// <param name="www"></param>
	private void FailureResponse(UnityWebRequest www, AccessContainer container)
	{
		this.Exit();
		// A failure also unloads the loaded asset bundle.
		StartCoroutine(UnloadAssetbundle());

		Debug.LogError("HTTP通信(FailureResponse):" + www.error);
		OpenErrorModal("通信エラー", "サーバーに接続できません \n タイトルに戻ります", () => {
			SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Title);
		});
	}

	/// <summary>
	/// Does not stop a running coroutine; its reply can still reach the container.
	/// </summary>
	public void Cancel()
	{
		if (request != null) {
			request.isNextStart = true;
		}
	}

	/// <summary>
	/// Clears queued and current requests, but coroutines already running carry on and still
	/// report.
	/// </summary>
	public void Exit(string sceneName = null)
	{
		requestList.Clear();
		request = null;
	}

	public void OpenErrorModal(string code = "通信エラー", string message = "通信失敗しました。\n タイトルに戻ります。", Action errorCB = null, bool autoLoad = true)
	{
		// Removes the loading cover and fades the screen in, so the modal can be seen and pressed.
		SingletonBehaviour<TransitionManager>.Instance.Connect(false);
		SingletonBehaviour<TransitionManager>.Instance.FadeOut();
		if (uiParent.childCount == 0) {
			var modalObj = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
			if (null != modalObj) {
				var modal = Instantiate(modalObj, uiParent);
				modal.OpenModal(code, null, () => {
					Exit();
					// With autoLoad on, the title scene is requested before errorCB runs.
					if (autoLoad) {
						SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Title);
					}

					if (errorCB != null) {
						errorCB();
					}
				});
				modal.SetData(message);
			}
		}
	}

	//アンロードしてないリソースをアンロードする
	public IEnumerator UnloadAssetbundle()
	{
		// isUnload stays true for the whole unload, including the two-second wait.
		SingletonBehaviour<TransitionManager>.Instance.isUnload = true;

		// With no bundle, the flag is cleared here, but the two-second wait and the final reset
		// still follow.
		if (assetBundle == null) {
			SingletonBehaviour<TransitionManager>.Instance.isUnload = false;
			yield return null;
		} else {
			//アセットバンドルじゃないリソースも一緒にアンロードされてしまう
			assetBundle.Unload(true);
		}

		yield return new WaitForSeconds(2);

		//念のため
		assetBundle = null;
		SingletonBehaviour<TransitionManager>.Instance.isUnload = false;
	}
}
