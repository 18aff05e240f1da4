/*
 * One grid cell of the map. CreateChip scales and places it from grid coordinates. SetChipData
 * reads the piece's chip_id to spawn, as a child, a box-and-enemy holder, a wall or the piece's
 * own prefab. The two material setters recolour the main and minimap meshes.
 */
using System;
using UnityEngine;
using Master;

public class MapChip : MonoBehaviour
{
    private int chipNum;
    private Vector2 posNum;
    private int areaId;

    [SerializeField] MeshRenderer meshRenderer;
    [SerializeField] MeshRenderer miniMapMeshRenderer;

    /// <summary>
    /// Set by MapField from the piece or raw map value just before CreateChip; -1 until then.
    /// </summary>
    public int chipId = -1; //マップチップナンバー
    public bool battarySet = false;

    public void CreateChip(Vector2 pos, float length, Action<MapChip> callback)
    {
        posNum = pos;
        this.gameObject.transform.localScale = new Vector3(length, length, length);
        // Cells sit length * 10 apart and grid row y runs along -z, e.g. length 2 at (3, 1) gives
        // (60, 0, -20); the callback runs before returning.
        this.gameObject.transform.localPosition = new Vector3(pos.x * length * 10, 0, -pos.y * length * 10);
        callback?.Invoke(this);
    }

    public void SetChipData(StagePieceData data, Action<GameObject> objCallback, Action callback)
    {
        // The hundreds digit of chip_id's last three digits picks the kind, e.g. 2135 gives 135,
        // then 1, so a character; last three digits of 000 mean a wall. objCallback fires only for
        // walls and path prefabs, never for characters.
        int category = data.chip_id % 1000 / 100;

        if (category == 1)
        {
            CreateCharacter(data);
        }
        else if (data.chip_id % 1000 == 0)
        {
            CreateObject("Prefabs/Item/Map/MapChipWall", objCallback);
        }
        else
        {
            CreateObject(data.path, objCallback);
        }

        callback?.Invoke();
    }

    void CreateCharacter(StagePieceData data)
    {
        BoxAndEnemyHolder holderPrefab = Resources.Load<BoxAndEnemyHolder>("Prefabs/Item/Map/Box/BoxAndEnemyHolder");

        if (null != holderPrefab)
        {
            BoxAndEnemyHolder holder = Instantiate(holderPrefab, this.gameObject.transform);

            // Odd ids become enemies; even ids are people whose paired Enemy shows the sprite of
            // the next id, e.g. 2102 uses sprite 2103.
            if ((data.chip_id % 2) == 1)
            {
                AppDebug.Log("Enemy生成 ID:"+(data.chip_id % 1000).ToString());
                // 奇数なら敵
                holder.InitFromMasterData(data.chip_id);
                holder.SetBoxMaterial(data.chip_id);
            }
            else
            {
                AppDebug.Log("Character生成 ID:" + (data.chip_id % 1000).ToString());
                // 偶数なら人間
                holder.Pair.Enemy.SetSprite(SingletonBehaviour<GameManager>.Instance.GetSprite(data.chip_id + 1));
                holder.InitFromMasterData(data.chip_id);
                holder.SetBoxMaterial(data.chip_id);
            }
        }
        else
        {
            AppDebug.LogError("Null; ResourceList.Item.Map.Obj.OBJECT_BOX_ENEMY");
        }
    }

    /// <summary>
    /// オブジェクト生成
    /// </summary>
    void CreateObject(string path, Action<GameObject> callback)
    {
        // A missing prefab is skipped silently and the callback is not called.
        GameObject stagePiecePrefab = Resources.Load<GameObject>(path);
        
        if (null != stagePiecePrefab)
        {
            GameObject stagePiece = Instantiate(stagePiecePrefab, this.gameObject.transform);
            callback?.Invoke(stagePiece);
        }
    }

    /// <summary>
    /// MeshRendererのMaterialを差し替える
    /// </summary>
    public void SetMaterial(Material tileMat)
    {
        if (null != tileMat)
        {
            meshRenderer.material = tileMat;
        }
    }

    /// <summary>
    /// ミニマップ更新用のMaterialを差し替える
    /// </summary>
    /// <param name="miniMapMat"></param>
    public void SetMiniMapMagerial(Material miniMapMat)
    {
        if (null == miniMapMeshRenderer)
        {
            return;
        }

        if (null != miniMapMat)
        {
            miniMapMeshRenderer.material = miniMapMat;
        }
    }
}
