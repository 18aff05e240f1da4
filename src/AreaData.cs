/*
 * Describes one map area for route movement: whether it is on, its name, four corner points and
 * the areas a unit there may move to. Both constructors store the corners and then fill
 * movableAreas from the stage id held by DataInfoManager. The list therefore reflects the stage
 * active when the object is built. Point adds the map manager's route offset, keeping stored
 * corners relative to the map origin.
 */
using Master;
using System;
using UnityEngine;

/// <summary>
/// AreaData 情報
/// </summary>
[Serializable]
public class AreaData
{
    /// <summary>エリア有効フラグ </summary>
    public bool enabled = false;
    /// <summary>エリア名</summary>
    public AreaName areaName = AreaName.None;
    /// <summary>移動できるエリア</summary>
    public AreaName[] movableAreas;

    /// <summary>座標配列左上から時計周り</summary>
    [SerializeField]
    private Vector3[] point;

    /// <summary>コンストラクタ</summary>
    public AreaData(AreaName name, Vector3 leftTop, Vector3 rightTop, Vector3 rightDown, Vector3 leftDown)
    {
        areaName = name;
        // Corners are kept in clockwise order from top left, so index 0 is leftTop and 3 is
        // leftDown.
        point = new Vector3[]
        {
            leftTop,rightTop,rightDown,leftDown,
        };
        // Must run after areaName is set, because the neighbour list is chosen by it; a later
        // change of StageId does not rebuild the list.
        SetNextArias();
    }

    public AreaData(AreaName name)
    {
        areaName = name;
        // With only a name, all four corners are zero, so every Point call returns just the route
        // offset.
        point = new Vector3[]
        {
            Vector3.zero,Vector3.zero,Vector3.zero,Vector3.zero,
        };
        SetNextArias();
    }


    /// <summary>
    /// num indexes the clockwise corner array, 0 to PointLength - 1; the result is in map space,
    /// e.g. corner (2,0,3) with offset (10,0,10) gives (12,0,13).
    /// </summary>
    public Vector3 Point(int num)
    {
        // マップの始点から座標
        return point[num] + SingletonBehaviour<MapManager>.Instance.RoutePointOffset;
    }

    /// <summary>
    /// Always 4 when built by either constructor.
    /// </summary>
    public int PointLength => point.Length;

    /// <summary>
    /// 移動できるエリアのリストを設定する。
    /// 引数ステージ番号で分岐していた関数を変更
    /// </summary>
    void SetNextArias()
    {
        // Each stage id maps to its own adjacency table, and every list includes the area itself;
        // stage ids above 4 or below 0 all use the default table.
        switch (SingletonBehaviour<DataInfoManager>.Instance.StageId)
        {
            // 3エリア
            case 0: //Tuto
            // Stages 0 and 1 share one table: only Lobby and Egypt, each linked to the other.
            case 1: //ErEa
                // An areaName with no case for the current stage leaves movableAreas null, e.g.
                // Japan on stage 1.
                switch (areaName)
                {
                    case AreaName.Lobby:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby, AreaName.Egypt,
                        };
                        break;
                    case AreaName.Egypt:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby, AreaName.Egypt,
                        };
                        break;
                }

                break;
            // Stage 2 adds Japan, reachable only from Lobby; Egypt and Japan do not link to each
            // other.
            case 2: //JpEa
                switch (areaName)
                {
                    case AreaName.Lobby:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,AreaName.Japan,
                        };
                        break;
                    case AreaName.Egypt:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,
                        };
                        break;
                    case AreaName.Japan:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Japan,
                        };
                        break;
                }

                break;
            // Stage 3 adds Western, entered from Egypt or Japan but not from Lobby, and Lobby's
            // list stays as in stage 2.
            case 3: //WtEa
                switch (areaName)
                {
                    case AreaName.Lobby:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,AreaName.Japan,
                        };
                        break;
                    case AreaName.Egypt:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,AreaName.Western,
                        };
                        break;
                    case AreaName.Japan:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Japan,AreaName.Western,
                        };
                        break;
                    case AreaName.Western:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Egypt,AreaName.Japan,AreaName.Western,
                        };
                        break;
                }

                break;
            // Stage 4 adds Nature, linked only with Lobby; Lobby gains Nature and the other areas
            // keep their stage 3 lists.
            case 4: //NtEa
                switch (areaName)
                {
                    case AreaName.Lobby:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,AreaName.Japan, AreaName.Nature,
                        };
                        break;
                    case AreaName.Egypt:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,AreaName.Western,
                        };
                        break;
                    case AreaName.Japan:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Japan,AreaName.Western,
                        };
                        break;
                    case AreaName.Western:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Egypt,AreaName.Japan,AreaName.Western,
                        };
                        break;
                    case AreaName.Nature:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Nature,
                        };
                        break;
                }

                break;
            // 5エリア
            default:
                // The default adds Art, linked with Japan and Nature, so Japan and Nature gain Art
                // in their lists; Lobby still reaches only Egypt, Japan and Nature.
                switch (areaName)
                {
                    case AreaName.Lobby:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,AreaName.Japan, AreaName.Nature,
                        };
                        break;
                    case AreaName.Egypt:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Egypt,AreaName.Western,
                        };
                        break;
                    case AreaName.Japan:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Japan,AreaName.Western,AreaName.Art,
                        };
                        break;
                    case AreaName.Western:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Egypt,AreaName.Japan,AreaName.Western,
                        };
                        break;
                    case AreaName.Nature:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Lobby,AreaName.Nature,AreaName.Art,
                        };
                        break;
                    case AreaName.Art:
                        movableAreas = new AreaName[]
                        {
                            AreaName.Japan,AreaName.Nature,AreaName.Art,
                        };
                        break;
                }
                break;
        }
    }
}
