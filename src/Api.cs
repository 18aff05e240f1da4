/*
 * Wraps each server endpoint the game calls in a static method that builds a ConnectContainer with
 * a path and parameters, then hands it to NetManager.AccessRequest with a success lambda and a
 * failure lambda. Response values arrive as nested dictionaries. Each one is turned back into JSON
 * with MiniJSON and parsed with JsonUtility into a typed object, which is then stored on the
 * NetManager or DataInfoManager singletons or passed to the caller's callback. Shared state runs
 * through the statics here and the singletons. HaveUserPrefs or CreateUserData fills uuid, and
 * Login sends it and stores authToken, which the later requests send. GameStart stores gameToken,
 * which GameEnd and GameOver read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Master;

/// <summary>
/// WebApi
/// </summary>
public class Api
{
    /// <summary>
    /// Device id sent by Login. It stays null until HaveUserPrefs restores it from PlayerPrefs or
    /// CreateUserData generates a new one, and Login sends whatever value it holds at that moment.
    /// </summary>
    static string uuid = null;
    /// <summary>
    /// Username sent by Login. Only CreateUserData changes it, and HaveUserPrefs does not restore
    /// it. After a restart with an existing uuid, Login therefore sends the default "Clone" rather
    /// than the name chosen at creation.
    /// </summary>
    private static string name = "Clone";
    /// <summary>
    /// Used three ways: as the PlayerPrefs key holding the master-data version as a JSON string, as
    /// the request parameter name in GetMaster, and as the response field read back after a
    /// successful fetch.
    /// </summary>
    public const string VERSIONKEY = "version";

    /// <summary>Batteries bought along with items: a normal purchase buys none.</summary>
    public class BOOK_TYPE
    {
        public const int NOMALBUY = 0;
    }
    public Api()
    {
    }

    /// <summary>
    /// マスターデータ取得
    /// </summary>
    /// <param name="isOnline"> falseならそのままcallback</param>
    public static void GetMaster(Action successCB = null, bool isOnline = false)
    {
        // The request starts in the API category. The isOnline flag, false by default, is the only
        // thing that changes the category, so callers that want the API category must pass true.
        var cont = new ConnectContainer("master/getmaster", ConnectContainer.Category.API);
        if (!isOnline)
        {
            cont.category = ConnectContainer.Category.OFFLINE;
        }

        // 取得
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);

        // The stored value is a JSON string. Deserializing it first means the request carries the
        // version as a nested object rather than as a quoted string.
        AppDebug.Log(PlayerPrefs.HasKey(VERSIONKEY));
        if (PlayerPrefs.HasKey(VERSIONKEY))
        {
            AppDebug.Log(VERSIONKEY + PlayerPrefs.GetString(VERSIONKEY));
            var versionDic = MiniJSON.Json.Deserialize(PlayerPrefs.GetString(VERSIONKEY));
            AppDebug.Log(versionDic == null);
            cont.argParams.Add(VERSIONKEY, versionDic);
            // The stored version is removed as soon as it is copied into the request. Until a
            // success response writes it back below, no version is kept, so the next call goes
            // out without one.
            PlayerPrefs.DeleteKey(VERSIONKEY);
        }

        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont,
        (act, args) =>
        {
            // Each known m_* key holds one master table. The table is re-serialized, loaded into
            // its own data class and saved at once. Unknown keys are logged and skipped. The cases
            // don't depend on each other, so the order in which the server lists tables doesn't
            // matter, and a response with fewer tables leaves the other saved tables untouched.
            var dic = act as Dictionary<string, object>;
            string dataJson;
            foreach (var item in dic)
            {
                AppDebug.Log(item.Key);
                switch (item.Key)
                {
                    case "m_stage":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        StagesData.LoadFromJSON(dataJson);
                        StagesData.Instance.Save();
                        break;
                    case "m_item":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        ItemsData.LoadFromJSON(dataJson);
                        ItemsData.Instance.Save();
                        break;
                    case "m_stagepiece":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        StagePiecesData.LoadFromJSON(dataJson);
                        StagePiecesData.Instance.Save();
                        break;
                    case "m_enemydata":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        EnemiesData.LoadFromJSON(dataJson);
                        EnemiesData.Instance.Save();
                        break;
                    case "m_stageweather":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        StagesWeather.LoadFromJSON(dataJson);
                        StagesWeather.Instance.Save();
                        break;
                    case "m_enemyalbum":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        EnemysAlbum.LoadFromJSON(dataJson);
                        EnemysAlbum.Instance.Save();
                        break;
                    case "m_enemyrecipe":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        EnemysRecipe.LoadFromJSON(dataJson);
                        EnemysRecipe.Instance.Save();
                        break;
                    case "m_recipe":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        Recipes.LoadFromJSON(dataJson);
                        Recipes.Instance.Save();
                        break;
                    case "m_tutorial":
                        dataJson = MiniJSON.Json.Serialize(item.Value);
                        TutotialDataList.LoadFromJSON(dataJson);
                        TutotialDataList.Instance.Save();
                        break;
                }
            }

            AppDebug.Log(dic.ContainsKey("resourceUpdate"));
            // Convert.ToBoolean accepts a bool or a number from MiniJSON, where 0 gives false and
            // any other number gives true. A missing key leaves the resource cache alone.
            if (dic.ContainsKey("resourceUpdate") && Convert.ToBoolean(dic["resourceUpdate"]))
            {
                AppDebug.Log("resource all delete");
                ResourceContainer.AllResourceCacheDelete();

            }
            // The version is written back only after every table above has been loaded and saved.
            // If a step throws first, PlayerPrefs keeps no version, because GetMaster deleted it
            // before sending. The response must carry a version entry: the indexer throws on a
            // missing key, and then neither the version nor the callback happens.
            dataJson = MiniJSON.Json.Serialize(dic[VERSIONKEY]);
            AppDebug.Log(dataJson);
            PlayerPrefs.SetString(VERSIONKEY, dataJson);
            AppDebug.Log("set key:" + dataJson);
            if (successCB != null)
            {
                successCB();
            }

        },
        (action, args) =>
        {
            // Failure only logs and returns false. The success callback is not called, and the
            // version deleted before sending is not restored.
            Debug.LogError("失敗しました。");
            return false;
        });
    }

    /// <summary>
    /// ログイン
    /// </summary>
    public static void Login(Action<bool> successCB = null, Action errorCB = null)
    {
        // Login sends the static uuid and name as they stand, so HaveUserPrefs or CreateUserData
        // has to have run first for uuid to be set.
        var cont = new ConnectContainer("login", ConnectContainer.Category.API);
        cont.argParams.Add("uuid", uuid);
        cont.argParams.Add("username", name);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont,
        (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            // The user block is read from "Userdata" with a capital U here, while the other
            // endpoints use "user_data". The callback fires only when both this key and "tutorial"
            // are present. Without "tutorial", the user data and token are still stored, but the
            // caller hears nothing.
            if (dic.ContainsKey("Userdata"))
            {
                string dataJson = MiniJSON.Json.Serialize(dic["Userdata"]);
                SingletonBehaviour<NetManager>.Instance.userdata = JsonUtility.FromJson<UserData>(dataJson);
                AppDebug.Log(SingletonBehaviour<NetManager>.Instance.userdata.ToString());
                // The "as" cast leaves authToken null if the field is missing from the cast's
                // point of view or not a string, and every later request then sends that null.
                SingletonBehaviour<NetManager>.Instance.authToken = dic["auth_token"] as string;

                if (dic.ContainsKey("tutorial"))
                {
                    AppDebug.Log(dic["tutorial"]);
                    // The flag arrives as a number. Converting to int and then to bool maps 0 to
                    // false and any other value to true: for example 1 becomes true and 0 becomes
                    // false.
                    var tInt = Convert.ToInt32(dic["tutorial"]);
                    var tutorial = Convert.ToBoolean(tInt);
                    if (successCB != null)
                    {
                        successCB(tutorial);
                    }
                }
            }

        },
        (act, arg) =>
        {

            Dictionary<string, object> dic = act as Dictionary<string, object>;
            string json = MiniJSON.Json.Serialize(dic);
            // The whole error dictionary is parsed as Common so that its message field can be
            // shown in the modal below.
            Common comdata = JsonUtility.FromJson<Common>(json);
            AppDebug.LogError("ログインに失敗しました。");
            // When the server refuses the login, the stored device id is deleted and userdata is
            // cleared. HaveUserPrefs then returns false, so the next launch has to go through
            // CreateUserData again. A server that fails to answer (no common block) keeps both.
            if (dic != null)
            {
                PlayerPrefs.DeleteKey("uuid");
                SingletonBehaviour<NetManager>.Instance.userdata = null;
            }

            // errorCB is handed to the modal rather than called here, so it runs in whatever way
            // OpenErrorModal uses it.
            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("エラー", comdata.message, errorCB);

            return true;
        });
    }


    /// <summary>
    /// アイテムリストの入手
    /// </summary>
    public static void GetUserItemList(Action<bool, Dictionary<int, Dictionary<int, int>>> successCB = null, bool gameType = false)
    {
        // gameType is sent as a bool under "game_type", while GameStart sends the mode as an int
        // under the same name.
        var cont = new ConnectContainer("shop/getitem", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        cont.argParams.Add("game_type", gameType);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont,
        (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            string json;
            UserStageRanks data = null;
            // This check and the "stage_rank" check below are separate ifs, not if/else, so one
            // response can fill both. Both parse the whole response dictionary, not just the
            // matched entry, so the typed classes read their fields from the top level.
            if (dic.ContainsKey("userItemList"))
            {
                json = MiniJSON.Json.Serialize(dic);
                UserItemsData itemData = JsonUtility.FromJson<UserItemsData>(json);
                // CompList runs on the parsed object before it is stored on NetManager, so
                // whatever it prepares is in place for any code reading userItem afterwards.
                itemData.CompList();
                SingletonBehaviour<NetManager>.Instance.userItem = itemData;
            } if (dic.ContainsKey("stage_rank"))
            {
                json = MiniJSON.Json.Serialize(dic);
                AppDebug.LogError(json);
                data = JsonUtility.FromJson<UserStageRanks>(json);
            }
            if (dic.ContainsKey("tutorial"))
            {
                var tInt = Convert.ToInt32(dic["tutorial"]);
                var tutorial = Convert.ToBoolean(tInt);
                AppDebug.Log(dic["tutorial"]);
                AppDebug.Log(data == null);
                // If the response had no stage_rank, an empty UserStageRanks stands in, so GetDic
                // always has an object to work on. The callback itself still fires only when
                // "tutorial" is present.
                if (data == null)
                {
                    data = new UserStageRanks();
                }
                AppDebug.Log("sdelkafj");
                AppDebug.Log(data.ToString());

                if (successCB != null)
                {
                    successCB(tutorial, data.GetDic());
                }
            }


        },
        (act, arg) =>
        {
            // On failure, userItem keeps its previous value and the callback is not called.
            Debug.LogError("アイテムリスト取得に失敗しました");
            return false;
        });
    }

    /// <summary>
    /// アルバムの取得
    /// </summary>
    public static void GetUserAlbum(Action<Dictionary<int, List<UserAlbumData>>, Dictionary<int, List<UserAlbumData>>, bool> successCB = null)
    {
        var cont = new ConnectContainer("album/getalbum", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont,
        (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            if (dic.ContainsKey("album"))
            {
                // Only the "album" entry is parsed. CompList runs before the two Get...AlbumDic
                // calls, which split the list into the exhibition and union dictionaries passed to
                // the caller.
                string dataJson = MiniJSON.Json.Serialize(dic["album"]);
                UserAlbumList sendData = JsonUtility.FromJson<UserAlbumList>(dataJson);

                sendData.CompList();
                // As in Login, a response without "tutorial" parses the album but never calls
                // back.
                if (dic.ContainsKey("tutorial"))
                {
                    AppDebug.Log(dic["tutorial"]);
                    var tInt = Convert.ToInt32(dic["tutorial"]);
                    var tutorial = Convert.ToBoolean(tInt);
                    if (successCB != null)
                    {
                        successCB(sendData.GetExhibitionAlbumDic(),sendData.GetUnionAlbumDic(), tutorial);
                    }
                }
            }

        },
        (act, arg) =>
        {
            Debug.LogError("アルバムデータ取得に失敗しました");
            return false;
        });
    }


    /// <summary>
    /// Opens one hint of an enemy's album entry. hintNumber defaults to 1.
    /// </summary>
    public static void SetUserAlbum( int enemyID ,int hintNumber = 1,Action<UserAlbumData> successCB = null)
    {
        var cont = new ConnectContainer("album/openhint", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        cont.argParams.Add("enemy_id", enemyID);
        cont.argParams.Add("hint_number", hintNumber);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont,
        (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            // sendData stays null when the response has no "album_data". The callback is still
            // called, so callers get null in that case.
            UserAlbumData sendData = null;
            if (dic.ContainsKey("user_data"))
            {
                string dataJson = MiniJSON.Json.Serialize(dic["user_data"]);
                // The refreshed user data replaces NetManager.userdata whole, not field by field.
                SingletonBehaviour<NetManager>.Instance.userdata = JsonUtility.FromJson<UserData>(dataJson);
            }
            if (dic.ContainsKey("album_data"))
            {
                string dataJson = MiniJSON.Json.Serialize(dic["album_data"]);
                sendData = JsonUtility.FromJson<UserAlbumData>(dataJson);
            }
            AppDebug.Log("success");
            if (successCB != null)
            {
                successCB(sendData);
            }
        },
        (act, arg) =>
        {
            return false;
        });
    }

    /// <summary>
    /// ゲーム開始
    /// </summary>
    public static void GameStart(Dictionary<int, int> useItemList, Action successCB, Action errorCB)
    {

        var cont = new ConnectContainer("game/start", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        // The transition mode is sent as its int value, and the double-score flag comes from
        // DataInfoManager at the time of the call.
        cont.argParams.Add("game_type", (int)SingletonBehaviour<TransitionManager>.Instance.mode);
        cont.argParams.Add("use_item", useItemList);
        cont.argParams.Add("double_reward", SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont,
        (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            AppDebug.Log(dic["game_token"]);
            // The game token saved here is what GameEnd and GameOver send as "game_token".
            // Starting a new game overwrites it, so results must be sent for the game that was
            // started last.
            SingletonBehaviour<NetManager>.Instance.gameToken = dic["game_token"] as string;
            string dataJson = MiniJSON.Json.Serialize(dic["light_data"]);
            // The token and light values are stored before isSuccess is checked, so they change
            // even when errorCB is the branch taken.
            SingletonBehaviour<DataInfoManager>.Instance.SetLightValue(JsonUtility.FromJson<UserLightValue>(dataJson));
            // A missing "isSuccess" counts as failure and calls errorCB. Both callbacks are
            // required here, not optional as in the other methods.
            if (dic.ContainsKey("isSuccess") && Convert.ToBoolean(dic["isSuccess"]))
            {
                successCB();
            }
            else
            {
                errorCB();
            }
        },
        (act, arg) =>
        {
            // On failure, neither successCB nor errorCB is called. The request only logs and
            // returns false.
            Debug.LogError("アイテム消費に失敗しました");
            return false;
        });
    }

    /// <summary>
    /// ゲーム終了
    /// </summary>
    public static void GameEnd(int stageId, int difficultyId, int battery, int time, List<int> enemyList,
     Action<Dictionary<string, object>, int, int> successCB)
    {

        var cont = new ConnectContainer("game/end", ConnectContainer.Category.API);
        cont.argParams.Add("stage_id", stageId);
        cont.argParams.Add("difficulty_id", difficultyId);
        cont.argParams.Add("battery", battery);
        cont.argParams.Add("time", time);
        cont.argParams.Add("enemyList", enemyList);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        cont.argParams.Add("game_token", SingletonBehaviour<NetManager>.Instance.gameToken);
        // score_list is added only in Marathon mode. In other modes the server gets no such key at
        // all, rather than an empty list.
        if (SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Marathon)
        {
            cont.argParams.Add("score_list", SingletonBehaviour<DataInfoManager>.Instance.ScoreList);
        }
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont,
        (act, arg) =>
        {


            Dictionary<string, object> dic = act as Dictionary<string, object>;

            string dataJson = MiniJSON.Json.Serialize(dic["user_data"]);

            // The returned user data replaces NetManager.userdata whole before any other field is
            // read.
            UserData userdata = JsonUtility.FromJson<UserData>(dataJson);
            SingletonBehaviour<NetManager>.Instance.userdata = userdata;
            if (dic.ContainsKey("open_item"))
            {
                int id = Convert.ToInt32(dic["open_item"]);
                AppDebug.Log("open_item_id" + id);
                // OpenItem is set only when the response names an unlocked item. Otherwise it
                // keeps whatever value it had before.
                SingletonBehaviour<DataInfoManager>.Instance.OpenItem = id;
            }
            var score = Convert.ToInt32(dic["score"]);
            var rank = Convert.ToInt32(dic["rank"]);
            // is_double arrives as a number and is mapped through ToInt32 and ToBoolean, so 0 is
            // false and any other value is true. The result overwrites the IsDoubleScore that
            // GameStart sent.
            int dint = Convert.ToInt32(dic["is_double"]);
            bool db = Convert.ToBoolean(dint);
            SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore = db;
            if (SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Marathon)
            {
                dint = Convert.ToInt32(dic["is_highscore"]);
                db = Convert.ToBoolean(dint);
                SingletonBehaviour<DataInfoManager>.Instance.IsHighScore = db;
                AppDebug.Log(SingletonBehaviour<DataInfoManager>.Instance.IsHighScore);
                dint = Convert.ToInt32(dic["is_rank_up"]);
                // The integer is cast straight to RANK_UPDATE, with no check that it matches a
                // defined member.
                SingletonBehaviour<DataInfoManager>.Instance.IsRankUpdate = (DataInfoManager.RANK_UPDATE)dint;
                AppDebug.Log(SingletonBehaviour<DataInfoManager>.Instance.IsRankUpdate);
            }
            // The "as" cast gives null if albumList is not a dictionary, and that null is passed
            // on to the caller.
            Dictionary<string, object> albumJson = dic["albumList"] as Dictionary<string, object>;
            if (successCB != null)
            {
                successCB(albumJson, score,rank);
            }

        },
        (act, arg) =>
        {
            return false;
        });
    }
    /// <summary>
    /// ゲーム演出中の処理
    /// </summary>
    public static void GameOver(int battery, Action successCB = null)
    {
        // Sends the battery together with the current game token from GameStart.
        var cont = new ConnectContainer("game/over", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        cont.argParams.Add("game_token", SingletonBehaviour<NetManager>.Instance.gameToken);
        cont.argParams.Add("battery", battery);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {


            var dic = act as Dictionary<string, object>;
            // NetManager.userdata and the callback are both updated only when "user_data" is
            // present. Otherwise the call completes silently.
            if (dic.ContainsKey("user_data"))
            {
                string dataJson = MiniJSON.Json.Serialize(dic["user_data"]);

                UserData userdata = JsonUtility.FromJson<UserData>(dataJson);

                SingletonBehaviour<NetManager>.Instance.userdata = userdata;
                if (successCB != null)
                {
                    successCB();
                }
            }

        },
        (act, arg) =>
        {
            return false;
        }
        );
    }



    public static void ShopOpen(Action<LightGrowUpList, UserLightData, bool> successCB = null)
    {
        var cont = new ConnectContainer("shop/getlightdata", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {


            Dictionary<string, object> dic = act as Dictionary<string, object>;

            // Both "lightGrowup" and "userLightData" are read with the indexer, so the response
            // must contain both entries.
            string dataJson = MiniJSON.Json.Serialize(dic["lightGrowup"]);

            LightGrowUpList luList = JsonUtility.FromJson<LightGrowUpList>(dataJson);
            AppDebug.Log(dataJson);
            dataJson = MiniJSON.Json.Serialize(dic["userLightData"]);
            AppDebug.Log(dataJson);
            UserLightData userLightData = JsonUtility.FromJson<UserLightData>(dataJson);

            AppDebug.Log(userLightData.ToString());
            // The tutorial flag defaults to true when the key is absent. MarathonRanking
            // defaults to false instead.
            var tutorial = true;
            if (dic.ContainsKey("tutorial"))
            {
                AppDebug.Log(dic["tutorial"]);
                var tInt = Convert.ToInt32(dic["tutorial"]);
                tutorial = Convert.ToBoolean(tInt);
            }
            if (successCB != null)
            {

                successCB(luList, userLightData, tutorial);
            }
        },
        (act, arg) =>
        {
            return false;
        }
        );

    }


    public static void BuyItem(Dictionary<int, int> itemList, int battery, int cost, Action successCB = null, Action errorCB = null, bool gameType = false)
    {
        var cont = new ConnectContainer("shop/buyitem", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        cont.argParams.Add("item", itemList);
        cont.argParams.Add("cost", cost);
        cont.argParams.Add("battery", battery);
        cont.argParams.Add("game_type", gameType);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {

            // coin and battery are written into the existing NetManager.userdata object rather
            // than replacing it, so userdata must already be set, as Login does. battery is only
            // updated when the response includes it.
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            AppDebug.Log(dic["coin"]);
            SingletonBehaviour<NetManager>.Instance.userdata.coin = Convert.ToInt32(dic["coin"]);
            if (dic.ContainsKey("battery"))
            {
                SingletonBehaviour<NetManager>.Instance.userdata.battery = Convert.ToInt32(dic["battery"]);
            }
            string dataJson = MiniJSON.Json.Serialize(dic["userItems"]);
            AppDebug.Log(dataJson);
            // The item list is replaced with the parsed "userItems" entry alone, while
            // GetUserItemList parses the whole response.
            SingletonBehaviour<NetManager>.Instance.userItem = JsonUtility.FromJson<UserItemsData>(dataJson);
            if (successCB != null)
            {

                successCB();
            }
        },
        (act, arg) =>
        {
            // errorCB runs before false is returned, so the caller can react to the failed
            // purchase.
            if (errorCB != null)
            {
                errorCB();
            }
            return false;
        }
        );
    }

    public static void LightStrenghing(Dictionary<int, int> lightData, int cost, Action<UserLightData> successCB, bool gameType = false)
    {
        var cont = new ConnectContainer("shop/updatelight", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        cont.argParams.Add("game_type", gameType);
        cont.argParams.Add("cost", cost);
        cont.argParams.Add("light_data", lightData);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {

            var dic = act as Dictionary<string, object>;
            AppDebug.Log(dic["coin"]);
            // Only coin on NetManager.userdata is updated. The new light data is handed to the
            // callback and not stored here.
            SingletonBehaviour<NetManager>.Instance.userdata.coin = Convert.ToInt32(dic["coin"]);
            var dataJson = MiniJSON.Json.Serialize(dic["userLightData"]);
            AppDebug.Log(dataJson);
            var ulData = JsonUtility.FromJson<UserLightData>(dataJson);

            if (successCB != null)
            {
                successCB(ulData);
            }
        },
      (act, arg) =>
      {
          return false;
      }
      );
    }

    public static void MarathonLogin(Action<UserMarathonSave, bool> successCB)
    {
        var cont = new ConnectContainer("marathon/login", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {

            var dic = act as Dictionary<string, object>;

            // Without "marathon_data", no callback is made. With it, save_exist decides the
            // outcome. If true, "marathon_save" is parsed and passed with true. If false, the
            // caller gets null and false.
            if (dic.ContainsKey("marathon_data"))
            {
                var dataJson = MiniJSON.Json.Serialize(dic["marathon_data"]);
                SingletonBehaviour<NetManager>.Instance.userMarathonData = JsonUtility.FromJson<UserMarathonData>(dataJson);
                if (SingletonBehaviour<NetManager>.Instance.userMarathonData.save_exist)
                {
                    dataJson = MiniJSON.Json.Serialize(dic["marathon_save"]);
                    var userMarathon = JsonUtility.FromJson<UserMarathonSave>(dataJson);
                    AppDebug.Log(userMarathon.ToString());
                    if (successCB != null)
                    {
                        successCB(userMarathon, true);

                    }
                }
                else
                {
                    if (successCB != null)
                    {
                        successCB(null, false);
                    }
                }
            }
        },
       (act, arg) =>
       {
           return false;
       }
       );
    }

    public static void MarathonRanking(Action<MarathonRankingData, bool> successCB = null)
    {
        var cont = new ConnectContainer("marathon/ranking", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            var dic = act as Dictionary<string, object>;
            // The ranking data is parsed from the whole response, so its fields are read from the
            // top level.
            var dataJson = MiniJSON.Json.Serialize(dic);
            var rd = JsonUtility.FromJson<MarathonRankingData>(dataJson);
            // Unlike ShopOpen, the flag falls back to false when "tutorial" is absent.
            var tutorial = false;
            if (dic.ContainsKey("tutorial"))
            {
                AppDebug.Log(dic["tutorial"]);
                var tInt = Convert.ToInt32(dic["tutorial"]);
                tutorial = Convert.ToBoolean(tInt);
            }
            if (successCB != null)
            {
                successCB(rd,tutorial);
            }
        },
      (act, arg) =>
      {
          return false;
      }
      );
    }

    public static void MarathonResult(List<int> scoreList, int reachFloor, Action<int, bool, bool> successCB = null)
    {
        var cont = new ConnectContainer("marathon/end", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        cont.argParams.Add("scoreList", scoreList);
        cont.argParams.Add("reach_floor", reachFloor);

        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            var dic = act as Dictionary<string, object>;
            var score = Convert.ToInt32(dic["score"]);
            // is_highscore and reach_higher go straight through Convert.ToBoolean. That accepts
            // either a bool or a number, where any non-zero number counts as true.
            var ishigh = Convert.ToBoolean(dic["is_highscore"]);
            SingletonBehaviour<DataInfoManager>.Instance.IsHighScore = ishigh;
            var reach = Convert.ToBoolean(dic["reach_higher"]);

            var updateRank = Convert.ToInt32(dic["is_rank_up"]);
            SingletonBehaviour<DataInfoManager>.Instance.IsRankUpdate = (DataInfoManager.RANK_UPDATE)updateRank;
            if (successCB != null)
            {
                successCB(score, ishigh, reach);
            }

        },
       (act, arg) =>
       {
           // On failure, DataInfoManager.MarathonRest runs before true is returned. The success
           // callback does not run.
           SingletonBehaviour<DataInfoManager>.Instance.MarathonRest();
           return true;
       });
    }

    public static void MarathonSave(UserMarathonSave savedata, Action<int> successCB = null)
    {
        var cont = new ConnectContainer("marathon/setsavedata", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        // The save object is sent in dictionary form under "user_data", through its own
        // ToDictionary.
        cont.argParams.Add("user_data", savedata.ToDictionary());
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            var dic = act as Dictionary<string, object>;
            // The success flag is passed on as a raw int, so the callers decide what counts as
            // success.
            var isSuccess = Convert.ToInt32(dic["is_success"]);
            if (successCB != null)
            {
                successCB(isSuccess);
            }
        },
(act, arg) =>
{

    // As with MarathonResult, a failed save calls MarathonRest and returns true.
    SingletonBehaviour<DataInfoManager>.Instance.MarathonRest();
    return true;
});
    }

    public static void MarathonSaveDelete(Action<int> successCB = null)
    {
        var cont = new ConnectContainer("marathon/deletesave", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            var dic = act as Dictionary<string, object>;
            // As in MarathonSave, the raw int flag is passed through. A failed request returns
            // false without calling back.
            var isSuccess = Convert.ToInt32(dic["is_success"]);
            if (successCB != null)
            {
                successCB(isSuccess);
            }
        },
(act, arg) =>
{

    return false;
});
    }

    public static void TutorialDone(Tutorial_Type type, Action successCB = null)
    {
        var cont = new ConnectContainer("tutorial/end", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        // The tutorial type is sent as its int value under "column".
        cont.argParams.Add("column", (int)type);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            var dic = act as Dictionary<string, object>;
            if (dic.ContainsKey("isSuccess"))
            {
                var intBool = Convert.ToInt32(dic["isSuccess"]);
                // Only an exact 1 calls successCB. Any other value, or a missing key, ends the
                // request with no callback.
                if (intBool == 1)
                {
                    if (successCB != null)
                    {
                        successCB();
                    }
                }
            }

        },
       (act, arg) =>
       {
           return false;
       }
       );
    }
    public static void Rename(string newName, Action successCB = null, Action errorCB = null)
    {
        var cont = new ConnectContainer("other/rename", ConnectContainer.Category.API);
        cont.argParams.Add("new_name", newName);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            // The server's user data, carrying the new name, replaces NetManager.userdata whole.
            string dataJson = MiniJSON.Json.Serialize(dic["user_data"]);

            UserData userdata = JsonUtility.FromJson<UserData>(dataJson);
            SingletonBehaviour<NetManager>.Instance.userdata = userdata;
            if (successCB != null)
            {
                successCB();
            }
        },
        (act, arg) =>
        {
            var dic = act as Dictionary<string, object>;
            var json = MiniJSON.Json.Serialize(dic);
            var comdata = JsonUtility.FromJson<Common>(json);
            // On failure, the server's message is shown in a modal with no callback passed to it.
            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("エラー", comdata.message);
            return true;

        });
    }

    public static void StageOpen(Action successCB = null)
    {
        // StageOpen, StageClose and AllOpen call the debug endpoints. The first two replace
        // userdata from "user_data". AllOpen ignores the response body and only calls back.
        var cont = new ConnectContainer("debug/stage/open", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            string dataJson = MiniJSON.Json.Serialize(dic["user_data"]);

            UserData userdata = JsonUtility.FromJson<UserData>(dataJson);

            SingletonBehaviour<NetManager>.Instance.userdata = userdata;
            if (successCB != null)
            {
                successCB();
            }

        },
        (act, arg) =>
        {
            return true;
        });

    }

    public static void StageClose(Action successCB = null)
    {
        var cont = new ConnectContainer("debug/stage/close", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {
            Dictionary<string, object> dic = act as Dictionary<string, object>;
            string dataJson = MiniJSON.Json.Serialize(dic["user_data"]);

            UserData userdata = JsonUtility.FromJson<UserData>(dataJson);

            SingletonBehaviour<NetManager>.Instance.userdata = userdata;
            if (successCB != null)
            {
                successCB();
            }

        },
        (act, arg) =>
        {
            return true;
        });
    }

    public static void AllOpen(Action successCB = null)
    {
        var cont = new ConnectContainer("debug/allopen", ConnectContainer.Category.API);
        cont.argParams.Add("auth_token", SingletonBehaviour<NetManager>.Instance.authToken);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(cont, (act, arg) =>
        {

            // The response is not read at all. Reaching this lambda is treated as completion.
            if (successCB != null)
            {
                successCB();
            }

        },
        (act, arg) =>
        {
            return true;
        });
    }

    private static string GenerateUUID()
    {
        // A new random GUID in its default hyphenated string form, for example 36 characters such
        // as "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx".
        return System.Guid.NewGuid().ToString();
    }

    public static bool HaveUserPrefs()
    {
        // Returning true also loads uuid into the static field as a side effect. Calling this
        // before Login is what gives a returning device its id.
        if (PlayerPrefs.HasKey("uuid"))
        {
            // The stored string goes through Aes.Decryption, which undoes the Aes.Encryption
            // applied in CreateUserData. The key name "uuid" must match the one written there and
            // deleted by Login's failure handler.
            uuid = Aes.Decryption(PlayerPrefs.GetString("uuid"));
            return true;
        }
        return false;
    }

    public static void CreateUserData(string userName)
    {
        // Any existing id is overwritten, so calling this for a device that already has a uuid
        // gives it a new identity. The name is kept only in memory, while the id is saved
        // encrypted.
        uuid = GenerateUUID();
        name = userName;
        PlayerPrefs.SetString("uuid", Aes.Encryption(uuid));
    }
}
