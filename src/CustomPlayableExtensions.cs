/*
 * Adds a ResetTime extension that sets a Playable's time to the given value, doing so twice in a
 * row.
 */
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Playableの拡張クラス
/// </summary>
public static class CustomPlayableExtensions
{
    /// <summary>
    /// Playableの再生時間をリセット(time0.0fを渡すと戻る？)
    /// </summary>
    public static void ResetTime(this Playable playable, float time)
    {
        playable.SetTime(time);
        playable.SetTime(time); // なぜか設定が間に合わない時があるので2回やる
    }
}
