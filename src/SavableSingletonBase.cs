/*
 * A generic singleton for master data stored as JSON under persistentDataPath/Cache/Master/. Each
 * type gets one file, named from a SHA-1 hash of its full name. The first access to Instance loads
 * that file. LoadFromJSON marks the result as loaded and calls the PostLoad hook, and Save writes
 * only instances that were loaded this way. Reset and Clear drop the cached instance so the next
 * access reads the file again, and Clear also deletes the file.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Json保存できるシングルトン.
/// </summary>
public abstract class SavableSingletonBase<T> where T : SavableSingletonBase<T>, new()
{
	protected static T instance;

    /// <summary>
    /// インスタンスへアクセスするプロパティ.
    /// インスタンスがない場合はロードの処理を走らせる.
    /// </summary>
    public static T Instance
    {
        get
        {
            // A missing, empty or unreadable file leaves instance null and opens the error modal.
            // Deleting the "version" key makes the next start download master data again.
            if (instance == null)
            {
				string data = File.Exists(GetSavePath()) ? File.ReadAllText(GetSavePath()) : null;
                if (!string.IsNullOrEmpty(data))
                {
                    LoadFromJSON(data);
                }
                if (instance == null)
                {
                    SingletonBehaviour<NetManager>.Instance.OpenErrorModal("0", "マスター取得失敗\nタイトルに戻ります", null, true);

                    // バージョンキーをデリートして、マスター取得し直せるように
                    UnityEngine.PlayerPrefs.DeleteKey("version");                    
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Hook for subclasses, called right after a successful JSON load.
    /// </summary>
    public virtual void PostLoad()
	{
    }

	/// <summary>
	/// Private and without SerializeField, so JsonUtility neither saves nor restores it; only
	/// LoadFromJSON sets it.
	/// </summary>
	private bool isLoaded = false;		// シリアライズした全てのデータを読み込めたかどうか
	protected bool isSaving = false;	// 保存中かどうか


	private const string CHAHEFORMAT = "{0}/Cache/Master/";


	protected SavableSingletonBase(){
	}

    /// <summary>
    /// ストレージに保存.
    /// </summary>
    public void Save()
    {	
		if(isLoaded)
		{
			// セーブ中のフラグ立てる
			isSaving = true;
			string path = GetSavePath();
			// Writes the serializable fields of the concrete T, replacing any earlier file.
			File.WriteAllText(path, JsonUtility.ToJson(this));

			// セーブ中のフラグ降ろす
			isSaving = false;
			AppDebug.Log("SaveComplete at " + GetSavePath());
		}
    }

    /// <summary>
    /// インスタンスをリセットする.
    /// </summary>
    public void Reset()
    {
        // The instance is static, so calling this on any object clears it for the whole type.
        instance = null;
    }


    /// <summary>
    /// データをクリアする.
    /// </summary>
    public static void Clear()
	{
		if(File.Exists(GetSavePath()))
		{
			File.Delete(GetSavePath());
		}
        instance = null;
    }


    /// <summary>
    /// JSON文字列からロード.
    /// </summary>
    public static void LoadFromJSON(string json)
    {
        try
        {
            // If parsing throws, the error is logged and instance keeps its earlier value, which
            // is null when called from Instance.
            instance = JsonUtility.FromJson<T>(json);
			instance.isLoaded = true;
            instance.PostLoad();
        }
        catch (Exception e)
        {
            AppDebug.LogError(e.ToString());
        }
    }


    /// <summary>
    /// セーブデータのパスを返す.
    /// </summary>
    private static string GetSavePath()
    {
		// Creates the folder on every call, including calls from Clear and from Instance.
		string savePath =  string.Format(CHAHEFORMAT, Application.persistentDataPath);

		if (!Directory.Exists(savePath))
		{
			Directory.CreateDirectory(savePath);
		}	
		
        return savePath + GetSaveKey();
    }


    /// <summary>
    /// セーブ用のキーを返す.
    /// </summary>
    private static string GetSaveKey()
    {
        using var cryptoServiceProvider = new SHA1CryptoServiceProvider();
        byte[] bytes = cryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(typeof(T).FullName));
        // The 20 hash bytes become 40 uppercase hex digits joined by 19 hyphens, 59 characters in
        // all.
        return BitConverter.ToString(bytes);
    }


	public static void MasterCacheDelete()
	{

		int i = 0;

		// Deletes only files directly in the folder, then the folder itself without recursion;
		// instances already in memory stay loaded.
		if(Directory.Exists(string.Format(CHAHEFORMAT, Application.persistentDataPath)))
		{
			string[] files = Directory.GetFiles(string.Format(CHAHEFORMAT, Application.persistentDataPath), "*.*");
			for (i = 0; i < files.Length; i++)
			{
				File.SetAttributes(files[i], FileAttributes.Normal);
				AppDebug.Log(string.Format("{0} is deleted", files[i]));
				File.Delete(files[i]);
			}

			Directory.Delete(string.Format(CHAHEFORMAT, Application.persistentDataPath), false);
			AppDebug.Log("Master CaChe Delete");
		}

	}
}
