/*
 * Wraps one loaded AssetBundle and indexes its assets by name: SetCache loads every Material and
 * Sprite in the bundle into two dictionaries, GetMaterial and GetSprtie then look them up by asset
 * name, and ClearCache unloads the bundle.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleCache
{
    AssetBundle cache;

    public Dictionary<string, Material> MaterialsDic = new Dictionary<string, Material>();
    public Dictionary<string, Sprite> SpritesDic = new Dictionary<string, Sprite>();

    public AssetBundleCache(AssetBundle bundle)
    {
        cache = bundle;
    }

    public void SetCache()
    {
        SetMaterials();
        SetSprite();
    }

    /// <summary>
    /// Unload(true) also destroys assets already loaded from the bundle, including those held in
    /// the dictionaries.
    /// </summary>
    public void ClearCache()
    {
        cache.Unload(true);
    }

    private void SetMaterials()
    {
        Material[] getMaterials = cache.LoadAllAssets<Material>();
        foreach(var material in getMaterials)
        {
            // Dictionary.Add throws on a duplicate name, so two materials with the same name in
            // one bundle, or a second SetCache call, raise an exception.
            MaterialsDic.Add(material.name, material);
        }
    }

    public Material GetMaterial(string key)
    {
        // The indexer throws KeyNotFoundException when no loaded asset has that name.
        return MaterialsDic[key];
    }

    private void SetSprite()
    {
        Sprite[] getSprites = cache.LoadAllAssets<Sprite>();
        foreach (var sprite in getSprites)
        {
            SpritesDic.Add(sprite.name, sprite);
        }
    }

    public Sprite GetSprtie(string key)
    {
        return SpritesDic[key];
    }
}
