/*
 * Gives each AreaName a short Japanese display word; AllArea means the whole museum, and any
 * unlisted value, None included, yields an empty string.
 */
using Master;

public static class EnumExtension
{
    /// <summary>
    /// AreaNameを日本語文字列にして返す拡張メソッド.
    /// </summary>
    public static string ToJpString(this AreaName value)
    {
        switch (value)
        {
            case AreaName.Art: return "芸術";
            case AreaName.Japan: return "日本";
            case AreaName.Western: return "西洋";
            case AreaName.Nature: return "自然";
            case AreaName.Lobby: return "ロビー";
            case AreaName.Egypt: return "エジプト";
            case AreaName.AllArea: return "博物館";
            case AreaName.Corridor: return "廊下";
            default: return string.Empty;
        }
    }
}
