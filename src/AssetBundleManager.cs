/*
 * Holds a single public AssetBundleCache field and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleManager 
{
    public AssetBundleCache assetBundleCache;
}
