/*
 * Collects the server's API endpoint paths as string constants, grouped by feature: each group has
 * a bare segment such as "shop" or "marathon" and action paths beneath it such as "shop/buyitem".
 */
using UnityEngine;

public class ApiUrl
{
	//TOKEN取得
    public const string LOGIN = "login";

	/// <summary>
	/// MASTER is the only master-data path; it has no bare group constant.
	/// </summary>
	public const string MASTER = "master/getmaster";

    public const string SHOP = "shop";
	public const string GETITEM = "shop/getitem";
    public const string SHOPOPEN = "shop/getlightdata";
    public const string BUYITEM = "shop/buyitem";
	public const string STRENGHING = "shop/updatelight";

    //アルバム
    public const string ALBUM = "album";
    public const string GETALBUM = "album/getalbum";
    public const string SETALBUM = "album/openhint";
    public const string GAME = "game";
    public const string GAMESTART = "game/start";
    public const string GAMEOVER = "game/over";
    public const string GAMEEND = "game/end";
    public const string Other = "other";
    public const string RENAME = "other/rename"; //名前変更
    /// <summary>
    /// The marathon group has its own login, ranking, save, delete and end paths, separate from
    /// LOGIN and the game group.
    /// </summary>
    public const string MARATHON = "marathon";
    public const string MARATHON_LOGIN = "marathon/login"; // マラソン用ログインAPI
    public const string MARATHON_RANKING = "marathon/ranking"; //マラソンランキングAPI
    public const string MARATHON_DELETE_SAVE = "marathon/deletesave"; //マラソンセーブデータ削除
    public const string MARATHON_END = "marathon/end";      // マラソンゲーム終了API保存不可
    public const string MARATHON_SAVE = "marathon/setsavedata";     // マラソンセーブ
    public const string TUTORIAL = "tutorial"; //チュートリアル
    public const string TUTORIALDONE = "tutorial/end";
    public const string TUTORIALGET = "tutorial/gettutorial";
    /// <summary>
    /// Paths under "debug" sit alongside the others; stage open and close nest one level deeper
    /// under "debug/stage".
    /// </summary>
    public const string DEBUG = "debug";
    public const string STAGE = "debug/stage";
    public const string OPEN = "debug/stage/open";
    public const string CLOSE = "debug/stage/close"; //未登録ステージにデバッグ
    public const string COIN = "debug/coin";
    public const string ALLOPEN = "debug/allopen";
}
