using UnityEngine;

public class SpawnData
{
    /// <summary>マップチップ</summary>
    public MapChip mapChip;
    /// <summary>座標</summary>
    public Vector3 position;
    /// <summary>使用中 かどうか</summary>
    public bool useFlg;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SpawnData()
    {
        mapChip = null;
        position = Vector3.zero;
        useFlg = false;
    }

    /// <summary>
    /// データをセットする
    /// </summary>
    /// <param name="chip"></param>
    public void SetData(MapChip chip)
    {
        mapChip = chip;
        // Position is captured when set, so later moves of the chip are not reflected here.
        position = chip.gameObject.transform.position;
    }

}
