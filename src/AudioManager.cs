/*
 * Owns one BGM AudioSource and one SE AudioSource, with clips held in two dictionaries keyed by
 * clip name. Awake restores the saved volumes and preloads the title BGM and every SE under
 * Resources. Extra SE clips and every non-title BGM come from asset bundles fetched through
 * NetManager. PlayBGM calls GetBgm to make sure the clip is in bgmDic, then starts it, stages it,
 * or begins a fade. During a fade, Update lowers the volume each frame; at zero it restores the
 * saved volume and plays the staged name. GetBgm drops the previous current BGM from its
 * dictionary before loading the next, so bundle BGM clips are held one at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// オーディオマネージャクラス
/// </summary>
public class AudioManager : SingletonBehaviour<AudioManager>
{


    // VolumeKey
    private const string BGM_VOLUME_KEY = "BGM_VOLUME_KEY";
    private const string SE_VOLUME_KEY = "SE_VOLUME_KEY";
    public const float BGM_VOLUME_DEFULT = 0.7f;
    public const float SE_VOLUME_DEFULT = 0.7f;

    /// <summary>
    /// Fade rates are volume units lost per second. At 0.7 a volume of 0.7 reaches zero in about
    /// one second; at 0.1 it takes about seven.
    /// </summary>
    public const float BGM_FADE_SPEED_RATE_HIGH = 0.7f;
    public const float BGM_FADE_SPEED_RATE_LOW = 0.1f;

    [SerializeField]
    private AudioSource bgmSource = null;
    [SerializeField]
    private AudioSource seSource = null;

    /// <summary>
    /// Entries are looked up by AudioClip.name, so the name passed to PlayBGM or PlaySE must match
    /// the clip asset's name.
    /// </summary>
    private Dictionary<string, AudioClip> bgmDic = null;

    private Dictionary<string, AudioClip> seDic = null;

    /// <summary>
    /// Name of the BGM to start once the current fade reaches zero, or to start later when
    /// autoStart was false; an empty value means nothing is staged.
    /// </summary>
    private string nextBgmName = null;

    private string nextSeName = null;

    /// <summary>
    /// Starts empty, so the first GetBgm call removes nothing, and the title clip added in Awake
    /// survives until it becomes current itself.
    /// </summary>
    private string nowBgmName = string.Empty;

    private bool isFadeOut = false;

    private float bgmFadeSpeedRate = BGM_FADE_SPEED_RATE_HIGH;

    /// <summary>
    /// While false, Update keeps lowering the volume but never stops the source or plays the staged
    /// BGM.
    /// </summary>
    private bool isAutoStart = true;
    private AssetBundle bgmBundle;

    /// <summary> プロパティ：自動フェードイン開始 </summary>
    public bool IsAutoStart
    {
        get
        {
            return isAutoStart;
        }

        set
        {
            isAutoStart = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        bgmSource.volume = PlayerPrefs.GetFloat(BGM_VOLUME_KEY, BGM_VOLUME_DEFULT);
        seSource.volume = PlayerPrefs.GetFloat(SE_VOLUME_KEY, SE_VOLUME_DEFULT);
        bgmDic = new Dictionary<string, AudioClip>();
        seDic = new Dictionary<string, AudioClip>();
        AudioClip bgmTitle = Resources.Load("Sounds/Bgm/bgm_outGame_title") as AudioClip;
        bgmDic.Add("bgm_outGame_title", bgmTitle);

        // The indexer is used, so if two clips share a name the later one replaces the earlier.
        UnityEngine.Object[] ses = Resources.LoadAll("Sounds/Se");
        if (ses != null)
        {
            foreach (AudioClip se in ses)
            {
                seDic[se.name] = se;
            }
        }
        else
        {
            AppDebug.LogError("Null:SeList");
        }
    }

    private void Update()
    {

        if (!isFadeOut)
        {
            return;
        }

        // Example: at rate 0.7 and 60 frames per second, each frame removes about 0.0117 of
        // volume.
        bgmSource.volume -= Time.deltaTime * bgmFadeSpeedRate;

        if (bgmSource.volume <= 0 && isAutoStart)
        {
            bgmSource.Stop();
            // The fade ends at the saved volume, not the volume from before the fade, so a value
            // set through ChangeVolume reaches this point via PlayerPrefs.
            bgmSource.volume = PlayerPrefs.GetFloat(BGM_VOLUME_KEY, BGM_VOLUME_DEFULT);
            isFadeOut = false;
            if (!string.IsNullOrEmpty(nextBgmName))
            {
                // Called with default arguments, which also sets isAutoStart back to true.
                PlayBGM(nextBgmName);
            }
        }
    }

    /// <summary>
    /// アセットバンドルから生成したBgm用のAudioClipをセットする
    /// </summary>
    /// <param name="bgm"></param>
    public void SetBGMDic(AudioClip bgm)
    {
        if (null != bgm)
        {
            // An existing entry under the same name wins over the new clip.
            if (!bgmDic.ContainsKey(bgm.name))
            {
                bgmDic[bgm.name] = bgm;
            }
        }
        else
        {
            AppDebug.LogError("Null:SeList");
        }
    }

    /// <summary>
    /// アセットバンドルから生成したse用のAudioClip全てセットする
    /// </summary>
    /// <param name="ses"></param>
    public void SetSeDic(AudioClip[] ses)
    {
        if (ses != null)
        {
            foreach (AudioClip se in ses)
            {
                // Clips already present, including those loaded from Resources in Awake, are not
                // replaced by bundle clips of the same name.
                if (!seDic.ContainsKey(se.name))
                {
                    seDic[se.name] = se;
                }
            }
        }
        else
        {
            AppDebug.LogError("Null:SeList");
        }
    }

    /// <summary>
    /// Seのアセットバンドルを取得する
    /// コールバックでアセットを受け渡して、<see cref="SetSeDic"/> 
    /// でDicにセットして使用する
    /// </summary>
    public void GetAudio(Action callback = null)
    {
        // The callback runs only after the bundle request completes, so bundle SE cannot be played
        // before then.
        ConnectContainer connectedContainer = new ConnectContainer("se", ConnectContainer.Category.ASSETBUNDLE);
        SingletonBehaviour<NetManager>.Instance.AccessRequest(
        connectedContainer, (loadedBundle, argu) =>
        {
            AssetBundle bundle = loadedBundle as AssetBundle;
            AudioClip[] clips = bundle.LoadAllAssets<AudioClip>();
            SetSeDic(clips);
            callback?.Invoke();
        });
    }

    /// <summary>
    /// BGMのアセットバンドルを取得する
    /// コールバックでアセットを受け渡して、<see cref="SetBGMDic"/> 
    /// でDicにセットして使用する
    /// </summary>
    public void GetBgm(string name, Action callback = null)
    {
        // dicのnowname切り替え
        if (bgmDic.ContainsKey(nowBgmName))
        {
            // The previous current clip is forgotten here even if bgmSource is still playing it,
            // because the source keeps its own clip reference.
            bgmDic.Remove(nowBgmName);
        }
        if (name != "bgm_outGame_title")
        {
            // After the first download the bundle is reused and the callback runs synchronously.
            // Only the first non-title request waits on the network.
            if (null != bgmBundle)
            {
                AudioClip bgmClip = bgmBundle.LoadAsset<AudioClip>(name);
                SetBGMDic(bgmClip);
                nowBgmName = name;
                callback?.Invoke();
            }
            else
            {
                ConnectContainer connectedContainer = new ConnectContainer("bgm", ConnectContainer.Category.ASSETBUNDLE);
                SingletonBehaviour<NetManager>.Instance.AccessRequest(
                connectedContainer, (loadedBundle, arg) =>
                {
                    AssetBundle bundle = loadedBundle as AssetBundle;
                    AppDebug.Log(bundle.ToString());
                    AudioClip bgmClip = bundle.LoadAsset<AudioClip>(name);
                    // A name missing from the bundle still becomes nowBgmName, and PlayBGM then
                    // finds no entry and logs an error.
                    if (null != bgmClip)
                    {
                        SetBGMDic(bgmClip);
                    }
                    bgmBundle = bundle;
                    nowBgmName = name;
                    callback?.Invoke();
                    AppDebug.Log("BundleFinishBGM : " + name);
                });
            }
        }
        else
        {
            // The title BGM always comes from Resources, never from the bundle.
            AudioClip bgmTitle = Resources.Load("Sounds/Bgm/bgm_outGame_title") as AudioClip;
            SetBGMDic(bgmTitle);
            nowBgmName = name;
            callback?.Invoke();
        }
    }

    // ----- 再生関連 -----
    /// <summary>
    /// SEの再生
    /// </summary>
    /// <param name="name"></param>
    public void PlaySE(string name)
    {
        if (seDic.ContainsKey(name))
        {
            seSource.PlayOneShot(seDic[name]);
        }
        else
        {
            AppDebug.LogError(name + "がありません");
        }
    }

    public void StopSE()
    {
        seSource.Stop();
    }

    /// <summary>
    /// BGMの再生（フェードイン）
    /// </summary>
    /// <param name="name"></param>
    public void PlayBGM(string name, float fadeSpeedRate = BGM_FADE_SPEED_RATE_HIGH, Action callback = null, bool autoStart = true)
    {
        isAutoStart = autoStart;

        GetBgm(name, () =>
        {
            // With nothing playing and autoStart set, the clip plays now. With nothing playing and
            // no autoStart, the clip is assigned and the name is staged. With a different clip
            // playing, a fade starts and Update follows it with this name. The same clip already
            // playing is left alone.
            if (bgmDic.ContainsKey(name))
            {
                if (!bgmSource.isPlaying)
                {
                    if (isAutoStart)
                    {
                        nextBgmName = string.Empty;
                        bgmSource.clip = bgmDic[name];
                        bgmSource.Play();
                    }
                    else
                    {
                        nextBgmName = name;
                        bgmSource.clip = bgmDic[name];
                    }
                }
                else
                {
                    if (bgmSource.clip.name != name)
                    {
                        nextBgmName = name;
                        FadeOutBGM(fadeSpeedRate);
                    }
                }
                AppDebug.LogWarning(bgmDic.Keys);
            }
            else
            {
                AppDebug.LogError(name + "がありません");
            }
            // Runs in every branch, including when the clip was not found.
            callback?.Invoke();
        });

    }

    /// <summary>
    /// BGMのフェードアウト
    /// （※2020/02/20曲ごとにフェードスピードを変えられるので速いBGMならBGM_FADE_SPEED_RATE_HIGH）
    /// </summary>
    /// <param name="fadeSpeedRate"></param>
    public void FadeOutBGM(float fadeSpeedRate = BGM_FADE_SPEED_RATE_LOW)
    {
        // Only sets state; the actual volume drop happens in Update. The default is the slow rate.
        bgmFadeSpeedRate = fadeSpeedRate;
        isFadeOut = true;
    }

    /// <summary>
    /// BGMの停止
    /// </summary>
    public void StopBGM()
    {
        // isFadeOut is not changed here, so a fade that is already running continues in Update.
        bgmSource.clip = null;
        bgmSource.Stop();
    }

    /// <summary>
    /// 音量調整
    /// </summary>
    /// <param name="BGMVolume"></param>
    /// <param name="SEVolume"></param>
    public void ChangeVolume(float BGMVolume, float SEVolume)
    {

        bgmSource.volume = BGMVolume;
        seSource.volume = SEVolume;

        AppDebug.LogWarning("BGM:" + bgmSource.volume);
        AppDebug.LogWarning("SE:" + seSource.volume);

        // セーブ
        PlayerPrefs.SetFloat(BGM_VOLUME_KEY, BGMVolume);
        PlayerPrefs.SetFloat(SE_VOLUME_KEY, SEVolume);
    }

    //ボリュームゲッター

    /// <summary>
    /// BGMのボリューム取得
    /// </summary>
    /// <returns></returns>
    public float GetValumeBGM()
    {
        return bgmSource.volume;
    }

    /// <summary>
    /// SEのボリューム取得
    /// </summary>
    /// <returns></returns>
    public float GetValumeSE()
    {
        return seSource.volume;
    }

    /// <summary>
    /// AudioClip取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public AudioClip GetAudioClip(string key)
    {
        // Reads the SE dictionary with the indexer, so an unknown key throws KeyNotFoundException
        // instead of logging the way PlaySE does.
        return seDic[key];
    }

}
