using System;
using System.Collections.Generic;

public class ConnectContainer
{
    // タイムアウト(秒数)
    private const int TIME_OUT_API = 30;

    /// <summary>
    /// 通信カテゴリ
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// API
        /// </summary>
        API = 0,

        /// <summary>
        /// Master
        /// </summary>
        MASTER,

        /// <summary>
        /// AssetBundle
        /// </summary>
        ASSETBUNDLE,

        /// <summary>
        /// Texture
        /// </summary>
        TEXTURE,

        /// <summary>
        /// Sounds
        /// </summary>
        SOUNDS,

        /// <summary>
        /// Offline
        /// </summary>
        OFFLINE,
    }

    /// <summary>
    /// 通信プロトコル
    /// </summary>
    public enum Protocol
    {
        GET,
        POST
    }


    // 通信カテゴリ
    public Category category;

    // 通信プロトコル
    public Protocol protocol;

    // URL
    private string _url;

    // タイムアウト
    public int timeout;
    
    // 引数パラメタ
    public Dictionary<string, object> argParams;
    
    // 共通引数パラメタ
    public Dictionary<string, object> commonParams;

    // Http Header オプション追加分
    public Dictionary<string, string> wwwHeaders;
    
    // コンストラクタ
    public ConnectContainer()
    {
        // Both constructors go through InitBase so that argParams and commonParams are never null
        // and the protocol is POST with a 30 second timeout unless the caller changes them.
        this.InitBase();
    }

    // コンストラクタ
    public ConnectContainer(string url , Category category = Category.API)
    {
        // InitBase runs first, so the url and category passed here are not overwritten by the
        // defaults.
        this.InitBase();
        this.url = url;
        this.category = category;
    }

    // URL プロパティ
    public string url
    {
        get
        {
            return this._url;
        }

        set
        {
            this._url = value;
        }
    }
    
    // 成功コールバック
    public Action<object, object> successedCallBack;
    
    // 失敗コールバック
    public Func<object, object, bool> errorCallBack;

    // 任意の引数を格納しておきたいときに使用する場合があります。
    public object args;
    
    /// コネクトプロパティの初期化
    private void InitBase()
    {
        this.argParams = new Dictionary<string, object>();
        this.commonParams = new Dictionary<string, object>();

        this.successedCallBack = null;
        this.errorCallBack = null;
        
        this.protocol = Protocol.POST;
        this.timeout = TIME_OUT_API;
        this.args = null;
    }
}
