/*
 * Loads character sprites and the terms text. It reads from a disk cache under
 * persistentDataPath/Cache/Resource/ when the file exists there, and otherwise downloads through
 * NetManager. The cache path is the cache root plus the same resource subpath and file name used
 * for the request, so the cache layout mirrors the server paths. Sprites are decoded from PNG
 * bytes whose header supplies the initial texture size. AllResourceCacheDelete removes the whole
 * cache tree recursively.
 */
using System;
using System.IO;
using UnityEngine;

public class ResourceType
{
    public const string TEXTURE = "Texture/";
    public const string CHARACTOR = "Texture/Character/";
    /// <summary>
    /// Prefixes build on each other; for example, ALBUM is "Texture/Character/Album/".
    /// </summary>
    public const string STAGECHARACTER = CHARACTOR + "Stage/";
    public const string ALBUM = CHARACTOR + "Album/";
	public const string ICON = CHARACTOR + "Icon/";
    public const string ALBUMMODAL = CHARACTOR + "AlbumModal/";
    public const string ITEM = TEXTURE + "Item/";
	public const string CONTRACT = "Text/";         // サーバ:termsOfService.txt
	public const string TUTORIAL = TEXTURE + "Tutorial/";
}

public class ResourceContainer
{
    private static readonly string[] pathArray = new string[]
    {
		ResourceType.STAGECHARACTER,
		ResourceType.ALBUM,
		ResourceType.ALBUMMODAL,
		ResourceType.ICON,
    };

    /// <summary>
    /// Offset and byte count of the big-endian width and height fields, which in a PNG file sit at
    /// bytes 16–19 and 20–23 of the IHDR header.
    /// </summary>
    const int BYTEPOS = 16;
    const int BYTELENGTH = 4;
    const string BASEPATHFORMAT = "{0}/Cache/Resource/";
    const string CACHEFORMAT = "{0}/Cache/Resource/{1}";
	const string EXTENSION = ".png";

	public const string CONTRACTFILE = "termsOfService.txt";

	public static void GetSprite(string path, string fileName, Action<Sprite> callback = null, bool isCache = true, bool loadOnly = false)
	{
        // Callers pass the name without extension; ".png" is added here for both the cache path
        // and the request.
        fileName = fileName + EXTENSION;
		
        // A cache hit calls back synchronously; a download calls back later from the request
        // callback.
        if (File.Exists(string.Format(CACHEFORMAT, Application.persistentDataPath, path) + fileName))
        {
            AppDebug.Log("Cache　Get" + string.Format(CACHEFORMAT, Application.persistentDataPath, path) + fileName);
            byte[] fileData = File.ReadAllBytes(string.Format(CACHEFORMAT, Application.persistentDataPath, path) + fileName);
            Texture2D tex = ByteToTexture(fileData);
            
            // The sprite covers the whole texture, with its pivot at the centre.
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height),new Vector2(0.5f,0.5f));

            if(callback != null)
            {
                callback(sprite);
            }

            return;
        }


		ConnectContainer conntainer = new ConnectContainer(path + fileName, ConnectContainer.Category.TEXTURE);

		SingletonBehaviour<NetManager>.Instance.AccessRequest(conntainer, (data, arg) =>
        {
            byte[] byteData = data as byte[];

			// With isCache true and loadOnly true, the download only fills the cache and callback
			// is never called.
			if(isCache)
			{
				//Cacheに格納
				SaveCache(path, fileName, byteData);
			}

			if(!loadOnly)
            {
	            Texture2D texture = ByteToTexture(byteData);
	            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),new Vector2(0.5f,0.5f));

                if (callback != null)
                {
                    callback(sprite);
                }
			}
		});
	}

	// キャッシュがあるかどうか
	public static bool CheckCache(string path, string fileName)
	{
		return File.Exists(string.Format(CACHEFORMAT, Application.persistentDataPath, path) + fileName);
	}

    private static Texture2D ByteToTexture(byte[] data)
    {
        // Example: header bytes 00 00 01 00 give width ((0 × 256 + 0) × 256 + 1) × 256 + 0 = 256.
        int pos = BYTEPOS;

        int width = 0;
        for (int i = 0; i < BYTELENGTH; i++)
        {
            width = (width * 256) + data[pos++];
        }

        int height = 0;
        for (int i = 0; i < BYTELENGTH; i++)
        {
            height = (height * 256) + data[pos++];
        }

        Texture2D texture = new Texture2D(width, height);
        // LoadImage decodes the bytes and resizes the texture to the image's real size.
        ImageConversion.LoadImage(texture, data);

        return texture;
    }

    private static void SaveCache(string path, string fileName, byte[] data)
    {
        //リソース保存場所のパスを取得
        string savePath = string.Format(CACHEFORMAT, Application.persistentDataPath, path);

        //フォルダがなければ作る
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

		// An existing cached file with the same name is overwritten.
		File.WriteAllBytes(savePath + fileName, data);

    }

	public static void AllResourceCacheDelete()
	{
        // Only runs when the cache root exists.
        if (Directory.Exists(string.Format(BASEPATHFORMAT, Application.persistentDataPath)))
        {
            ResourceCacheDelete(string.Format(BASEPATHFORMAT, Application.persistentDataPath));
        }
	}
	
	/// <summary>
	/// キャッシュされたリソースを削除する
	/// </summary>
	static void ResourceCacheDelete(string basePath)
	{
		// ローカルに保存したファイルを抹消
        int i = 0;
        // Files are set to Normal attributes before deleting, so read-only files can also be
        // removed.
        string[] files = Directory.GetFiles(basePath, "*.*");
        for (i = 0; i < files.Length; i++)
        {
            File.SetAttributes(files[i], FileAttributes.Normal);
            AppDebug.Log(string.Format("{0} is deleted", files[i]));
            File.Delete(files[i]);
        }

        // ディレクトリを収集してその中のファイルを一つずつ処理していく
        string[] directories = Directory.GetDirectories(basePath);
        // Subfolders are emptied recursively first, so the non-recursive delete that follows finds
        // this folder empty.
        for (i = 0; i < directories.Length; i++)
        {
            ResourceCacheDelete(directories[i]);
        }

        // 空になったフォルダを抹消
        Directory.Delete(basePath, false);

		AppDebug.Log("Resource Cache Delete");
	}
	
	/// <summary>
	/// Uses the same cache-first flow as GetSprite. The text is decoded as UTF-8, and a download is
	/// always cached.
	/// </summary>
	public static void GetContract(Action<string> callback = null)
	{
        if (File.Exists(string.Format(CACHEFORMAT, Application.persistentDataPath, ResourceType.CONTRACT) + CONTRACTFILE))
        {
            AppDebug.Log("Cache　Get" + string.Format(CACHEFORMAT, Application.persistentDataPath, ResourceType.CONTRACT) + CONTRACTFILE);
            byte[] fileData = File.ReadAllBytes(string.Format(CACHEFORMAT, Application.persistentDataPath, ResourceType.CONTRACT) + CONTRACTFILE);
            string text = System.Text.Encoding.UTF8.GetString(fileData);

			if(callback != null)
            {
                callback(text);
            }

            return;
        }

		ConnectContainer conntainer = new ConnectContainer(ResourceType.CONTRACT + CONTRACTFILE, ConnectContainer.Category.TEXTURE);

		SingletonBehaviour<NetManager>.Instance.AccessRequest(conntainer, (data, arg) =>
        {
            byte[] byteData = data as byte[];

			SaveCache(ResourceType.CONTRACT, CONTRACTFILE, byteData);
            string text = System.Text.Encoding.UTF8.GetString(byteData);

            if (callback != null)
            {
                callback(text);
            }
		});
	}
}
