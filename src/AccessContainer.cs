/*
 * Wraps one ConnectContainer request and handles both ends of its HTTP exchange. Outgoing, GetUrl
 * joins a base address by category, GetRequestFormat builds the JSON body and CreateHeaderInfo
 * marks POST bodies as JSON. Incoming, API and MASTER replies are parsed and vetted by
 * ResponseCommon before the success callback receives their "action" part. Failures reach the
 * error callback or a shared error modal.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// サーバー接続時情報
/// </summary>
public class AccessContainer
{
    public ConnectContainer container { get; protected set; }

    const string ASSETBUNDLEURL = "https://cdn.museum-game.example/resource/AssetBundle/Android/";
    public bool isNextStart = false;

    public bool isError = false;
    public int errorCode = 0;
    public string errorTitle = string.Empty;
    public string errorMsg = string.Empty;

    public int accessOrder = 0;

    /// <summary>URL.APIURL 本番環境</summary>
    private string APIURL = "https://api.museum-game.example/";

    /// <summary>URL.RESOURCESURL 本番環境</summary>
    private string RESOURCESEURL = "https://cdn.museum-game.example/resource/";

    const string OFFLINE_PATH = "Debug/";

    public AccessContainer(ConnectContainer container)
    {
        this.container = container;
    }

    public virtual string GetRequestFormat()
    {
        // The body always has two keys: "action" holds argParams as given, and "common" holds a
        // copy of every commonParams entry.
        var json = string.Empty;

        //action
        var requestData = new Dictionary<string, object>();
        //共通情報用
        var common = new Dictionary<string, object>();

        /////共通情報
        //パラメータをAPI名にまとめる
        requestData.Add("action", container.argParams);
        foreach (var item in container.commonParams)
        {
            common.Add(item.Key, item.Value);
        }
        requestData.Add("common", common);

        //シリアライズ
        json = Json.Serialize(requestData);

        AppDebug.Log("HTTP通信(RequestFormat):" + json);

        return json;
    }

    /// <summary>
    /// サーバー応答時成功部分
    /// </summary>
    /// <param name="response">送信後帰って来たデータ</param>
    public virtual bool SuccessResponse(object response)
    {

        // Returning false means the reply failed the common check and nothing further should run;
        // true covers success and the categories that need no parsing.
        switch (container.category)
        {
            case ConnectContainer.Category.API:
            case ConnectContainer.Category.MASTER:

                var text = (string)response;

                //デシリアライズ
                var deserialize = Json.Deserialize(text);
                //ディクショナリ用にキャスト
                var dicApi = deserialize as Dictionary<string, object>;

                //エラー判定
                if (!ResponseCommon(dicApi))
                {
                    //成功 or 失敗に関わらずこれより後の処理に移行しない
                    return false;
                }

                //設定したコールバック実行
                container.successedCallBack?.Invoke(dicApi["action"], container.args);

                break;
            case ConnectContainer.Category.TEXTURE:
                // Texture replies are passed to the success callback as received, with no JSON or
                // common-code check.
                container.successedCallBack(response, container.args);
                break;
            // Asset bundle replies and any category not listed, such as OFFLINE, do nothing here
            // and still return true.
            case ConnectContainer.Category.ASSETBUNDLE:
                break;
        }

        return true;
    }

    /// <summary>
    /// Reads the protocol from the container argument's own ConnectContainer, not from this
    /// instance; only POST gets a header, which marks the body as JSON.
    /// </summary>
    public virtual void CreateHeaderInfo(UnityWebRequest www, AccessContainer container, string param)
    {
        //通信種別で処理
        switch (container.container.protocol)
        {
            // POST
            case ConnectContainer.Protocol.POST:
                {
                    //ヘッダー情報（コンテンツタイプ）
                    www.SetRequestHeader("Content-Type", "application/json");
                }
                break;
        }
    }

    public virtual string GetUrl()
    {
        // Joins a base address with container.url by category, e.g. API with url "login" gives
        // APIURL followed by "login"; OFFLINE uses the relative Debug/ prefix. Any other category,
        // MASTER included, returns null.
        switch (container.category)
        {
            case ConnectContainer.Category.API:
                return APIURL + container.url;
            case ConnectContainer.Category.ASSETBUNDLE:
                return ASSETBUNDLEURL + container.url;
            case ConnectContainer.Category.OFFLINE:
                return OFFLINE_PATH + container.url;
            case ConnectContainer.Category.TEXTURE:
                return RESOURCESEURL + container.url;

            default: return null;
        }
    }

    /// <summary>
    /// サーバー応答時エラー部分
    /// </summary>
    /// <param name="response">送信後帰って来たデータ</param>
    public virtual void ErrorResponse(object response)
    {
        //設定したコールバック実行
        container.errorCallBack?.Invoke(response, container.args);
    }

    /// <summary>
    /// 共通レスポンス
    /// </summary>
    /// <param name="dic"></param>
    /// <returns></returns>
    public virtual bool ResponseCommon(Dictionary<string, object> dic)
    {
        // Returns true only for code 200; a reply without a "common" object counts as a failure
        // too.
        if (dic.ContainsKey("common"))
        {
            Dictionary<string, object> responseCommon = dic["common"] as Dictionary<string, object>;
            // The parsed dictionary is serialized back to JSON so Unity's JsonUtility can fill the
            // Common class's fields.
            string json = Json.Serialize(responseCommon);
            Common comdata = JsonUtility.FromJson<Common>(json);

            // Any non-200 code picks a message: 603 the NG-word text, 510 the token-expired text,
            // else the code itself, e.g. 404 gives "エラーコード：404".
            if (int.Parse(comdata.code) != 200)
            {
                // The error callback gets first say: one returning true suppresses the shared
                // modal, but either way the method returns false.
                string erorLog = string.Empty;

                if (int.Parse(comdata.code) == 603)
                {
                    erorLog = ErrorMessage.NGWORD;
                }
                else if (int.Parse(comdata.code) == 510)
                {
                    erorLog = ErrorMessage.AUTHFAILD;
                }
                else
                {
                    erorLog = "エラーコード：" + comdata.code;

                }

                //共通エラーを処理してthenに入らない場合
                if (container.errorCallBack == null || !container.errorCallBack(dic["common"], null))
                {
                    //共通のエラーモーダルウィンドウ
                    SingletonBehaviour<NetManager>.Instance.OpenErrorModal("通信エラー", erorLog, null, true);
                }
                return false;
            }
            else
            {
                // The login-bonus flag only moves from false to true here; once IsLoginBounus is
                // set, later replies don't clear it.
                if (responseCommon.ContainsKey("is_login_bounus"))
                {
                    //タイトル用
                    if (!SingletonBehaviour<DataInfoManager>.Instance.IsLoginBounus)
                    {
                        SingletonBehaviour<DataInfoManager>.Instance.IsLoginBounus = System.Convert.ToBoolean(responseCommon["is_login_bounus"]);
                        AppDebug.Log(responseCommon["is_login_bounus"]);
                    }
                }
            }

            return true;
        }

        return false;
    }
}
