/*
 * Shows the current area's label sprite and name, updating only on a change of area.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// エリア名前とロゴを表示するクラス
/// </summary>
public class AreaInfo : MonoBehaviour
{
    [SerializeField] Image areaLabel;
    [SerializeField] Text areaText;
    public Sprite[] areaLabelList;
    AreaName areaInfoId = AreaName.None;//判断用のID
    string[] areaTextList = new string[6] { "美術エリア", "日本エリア", "西洋エリア", "自然エリア", "ロビー", "エジプトエリア" };

    public void SetAreaInfo(AreaName nowAreaId)
    {
        AppDebug.LogError(nowAreaId);
        AppDebug.LogError((int)nowAreaId);
        // The enum's integer value indexes both lists, so areaLabelList needs six sprites ordered
        // like areaTextList; values of 6 or more are ignored.
        if (6 > (int)nowAreaId && areaInfoId != nowAreaId)
        {
            areaLabel.sprite = areaLabelList[(int)nowAreaId];
            areaText.text = areaTextList[(int)nowAreaId];
            areaInfoId = nowAreaId;
        }
    }
}
