/*
 * Drives the album screen. On start it wires the back button to leave the scene and shows only the
 * first list. When NetManager holds no bundle, it first downloads the "album" asset bundle. Either
 * path then asks the server for the exhibition and union albums and hands them to the two page
 * lists. It opens the album tutorial if the server reports it unseen, then starts the album BGM
 * before fading in. The bundle stays in the public bundle field so GetSprite can load enemy images
 * by id, and it is unloaded when the back button leaves the scene.
 */
using Master;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// アルバム管理
/// </summary>
public class AlbumManager : SingletonBehaviour<AlbumManager>
{

    // 戻るボタン
    [SerializeField]
    private Button backButton;

    // リスト
    [SerializeField]
    private List<GameObject> albumLists;
    /// <summary>
    /// Index 0 receives the exhibition album and index 1 the union album, so at least two entries
    /// must be assigned.
    /// </summary>
    [SerializeField]
    private List<PageList> pageLists;

    // 詳細画面
    [SerializeField]
    private ObjectDetailModal detailModal;

    // 発見済みならやる
    [SerializeField]
    public Dictionary<int, List<UserAlbumData>> exhibitionAlbum;
    /// <summary>
    /// Both dictionaries stay null until the server reply arrives, and are then replaced wholesale
    /// rather than merged.
    /// </summary>
    [SerializeField]
    public Dictionary<int, List<UserAlbumData>> unionAlbum;

    // チケットの個数
    [SerializeField]
    private Ticket ticket;

    /// <summary>プロパティ：ゲッター</summary>
    public Ticket GetTicket
    {
        get { return ticket; }
    }

    public AssetBundle bundle;
    /// <summary>
    /// Filled by SetDic from every sprite in the album bundle, then cleared and set to null once
    /// the album data has been shown.
    /// </summary>
    private Dictionary<string, Sprite> enemySpriteDic = new Dictionary<string, Sprite>();
    void Start()
    {
        SingletonBehaviour<TerminalManager>.Instance.SetFps(30);
        // 戻るボタンにシーン遷移処理を追加
        backButton.onClick.AddListener(() =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            // Stage mode returns to the Home scene and any other mode returns to Marathon. In both
            // cases the bundle is unloaded only after the transition finishes, and passing true
            // also destroys the assets loaded from it.
            if (SingletonBehaviour<TransitionManager>.Instance.mode == TransitionManager.Mode.Stage)
            {
                SingletonBehaviour<TransitionManager>.Instance.SceneTransition(
                SceneData.Home, false, () =>
                {
                    bundle.Unload(true);
                });
            }
            else
            {
                SingletonBehaviour<TransitionManager>.Instance.SceneTransition(
                SceneData.Marathon, false, () =>
                {
                    bundle.Unload(true);
                });
            }
        });

        // 表示するリストの設定
        for (int i = 0; i < albumLists.Count; i++)
        {
            // Only the first list starts visible and every other list is hidden, so the first
            // entry acts as the default tab.
            if (0 == i)
            {
                albumLists[i].gameObject.SetActive(true);
            }
            else
            {
                albumLists[i].gameObject.SetActive(false);
            }
        }

        // Asset Bundleから敵の画像スプライトを読み込む
        if (null == SingletonBehaviour<NetManager>.Instance.assetBundle)
        {


            // Asset Bundleから敵の画像スプライトを読み込む
            ConnectContainer connectedContainer = new ConnectContainer("album", ConnectContainer.Category.ASSETBUNDLE);
            SingletonBehaviour<NetManager>.Instance.AccessRequest(
            connectedContainer, (loadedBundle, arg) =>
            {
                // A bundle already assigned to the field is kept, and the newly loaded one is not
                // stored.
                if (null == bundle)
                {
                    // ロードしたアセットバンドルを取得する
                    bundle = (AssetBundle)loadedBundle;
                }
                SetDic(bundle.LoadAllAssets<Sprite>());
                AppDebug.Log("bundle load");

                SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_album", AudioManager.BGM_FADE_SPEED_RATE_HIGH, null, true);
                // Each Connect(true) in this flow is paired with a Connect(false) in the callback
                // that follows it.
                SingletonBehaviour<TransitionManager>.Instance.Connect(true);

                // サーバーに現在のアルバムデータを問い合わせる
                Api.GetUserAlbum((exhibition, union, tutorialDone) =>
                {
                    SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                    this.exhibitionAlbum = exhibition;
                    this.unionAlbum = union;
                    // 反映
                    pageLists[0].SetData(exhibitionAlbum);
                    pageLists[1].SetData(unionAlbum);

                    // 今までチュートリアル済み説明をしてなければここでする
                    if (tutorialDone)
                    {

                    }
                    else
                    {
                        // The server is told the tutorial is done only from the modal's callback,
                        // so the flag is not saved unless that callback runs.
                        SingletonBehaviour<TutorialManager>.Instance.CreateModal(Tutorial_Type.ALBUM, TutorialStep.Default, () =>
                        {
                            // dbを更新
                            Api.TutorialDone(Tutorial_Type.ALBUM, null);
                        });
                    }

                    // The BGM is requested a second time so its completion callback can close this
                    // Connect(true) and fade the transition out. With the same clip already
                    // playing, PlayBGM changes nothing and goes straight to the callback.
                    SingletonBehaviour<TransitionManager>.Instance.Connect(true);
                    SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_album", AudioManager.BGM_FADE_SPEED_RATE_HIGH, () =>
                    {
                        SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                        SingletonBehaviour<TransitionManager>.Instance.FadeOut(null);
                    });

                    // 使った辞書を破棄する
                    enemySpriteDic.Clear();
                    enemySpriteDic = null;
                });

            });
        }
        else
        {
            // In this branch the album bundle is not downloaded, so the bundle field keeps
            // whatever was assigned to it.
            SingletonBehaviour<TransitionManager>.Instance.Connect(true);
            // サーバーに現在のアルバムデータを問い合わせる
            Api.GetUserAlbum((exhibition, union, tutorialDone) =>
            {
                SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                this.exhibitionAlbum = exhibition;
                this.unionAlbum = union;
                // 反映
                pageLists[0].SetData(exhibitionAlbum);
                pageLists[1].SetData(unionAlbum);

                // 今までチュートリアル済み説明をしてなければここでする
                if (tutorialDone)
                {

                }
                else
                {
                    SingletonBehaviour<TutorialManager>.Instance.CreateModal(Tutorial_Type.ALBUM, TutorialStep.Default, () =>
                    {
                        // dbを更新
                        Api.TutorialDone(Tutorial_Type.ALBUM, null);
                    });
                }

                SingletonBehaviour<TransitionManager>.Instance.Connect(true);
                SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_album", AudioManager.BGM_FADE_SPEED_RATE_HIGH, () =>
                {
                    SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                    SingletonBehaviour<TransitionManager>.Instance.FadeOut(null);
                }, true);

                // 使った辞書を破棄する
                enemySpriteDic.Clear();
                enemySpriteDic = null;
            });
        }
    }

    /// <summary>
    /// 見開き内容の詳細のセット
    /// </summary>
    public void OpenDetail(UserAlbumData data, Action<UserAlbumData> callback = null)
    {
        detailModal.SetData(data, callback);
    }

    /// <summary>
    /// The asset name is the id written in decimal, so enemy 12 loads the sprite named "12". The
    /// bundle must already be loaded when this is called.
    /// </summary>
    public Sprite GetSprite(int enemyId)
    {
        return bundle.LoadAsset<Sprite>(enemyId.ToString());
    }

    /// <summary>
    /// アセットバンドルから取ったSpritesをセットする
    /// </summary>
    private void SetDic(Sprite[] sprites)
    {
        // Names already in the dictionary are skipped, so the earliest sprite in the array with a
        // given name is the one kept.
        for (int i = 0; i < sprites.Length; i++)
        {
            if (!enemySpriteDic.ContainsKey(sprites[i].name))
            {
                enemySpriteDic.Add(sprites[i].name, sprites[i]);
                AppDebug.Log(sprites[i].name);
            }
        }
    }

}
