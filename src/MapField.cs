/*
 * Builds the playfield for the current stage and difficulty from master data. Each map value
 * becomes a floor tile, a tile with wall faces or a raised wall chip, stored in chipList by row
 * and column. While cells are made it places the player and the overhead map camera, adds
 * area-name boards and gathers enemy spawn cells. Afterwards it places reserve batteries, bakes
 * every NavMesh surface, activates enemies on free spawn cells, reports the stage time through the
 * callback and drops its material and spawn lists. Later steps read what earlier ones built.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections.Generic;
using System.Linq;
using Master;

public class MapField : MonoBehaviour
{
    /// <summary>
    /// Indexed [row, column] like stageData.map; cells whose map value is -1, or whose prefab
    /// failed to load, stay null.
    /// </summary>
    MapChip[,] chipList;
    public MapChip[,] ChipList => chipList;
    /// <summary>
    /// Enemy spawn cells collected while building; exists only during CreateField and is nulled at
    /// its end.
    /// </summary>
    List<SpawnData> spawnList;
    private int[,] mapData;

    [SerializeField] Transform parent;
    /// <summary>
    /// Tile, wall and minimap materials are indexed by chip_id / 1000, e.g. chip 2040 uses entry 2.
    /// </summary>
    [SerializeField] Material[] tileMatList;
    [SerializeField] Material[] wallMatList;
    [SerializeField] Material[] miniMapMatList;
    /// <summary>
    /// Indexed by area id minus one, so area 1 uses entry 0.
    /// </summary>
    [SerializeField] Material[] areaNameMatList;
    [SerializeField] NavMeshSurface[] surfaces;
    [SerializeField] Camera mapCamera;
    
    
    /// <summary>
    /// Both ids are overwritten from DataInfoManager by CreateField; these serialized values are
    /// only defaults.
    /// </summary>
    [SerializeField] int stageId = 1;
    [SerializeField] int difficultyId = 1;

    /// <summary>
    /// Cell size: the scale given to every chip and the unit for wall offsets and raised-wall
    /// height.
    /// </summary>
    [SerializeField] public float chipLength = 2;

    public void CreateField(Action<int> callback)
    {
        // A fresh spawn list is made for each build, since the previous one is nulled at the end.
        spawnList = new List<SpawnData>();
         difficultyId = SingletonBehaviour<DataInfoManager>.Instance.DifficultyId;
        AppDebug.LogError("DifficultyId:" + difficultyId);
        stageId = SingletonBehaviour<DataInfoManager>.Instance.StageId;
        AppDebug.LogError("StageId:" + stageId);

        // On stage 6 any difficulty above 50 is clamped to 50, e.g. 73 becomes 50, and SelectEnemy
        // later looks up the same clamped pair.
        if (stageId == 6 && difficultyId > 50)
        {
            difficultyId = 50;
        }
        
        // Stage data is looked up once here and reused for the map, batteries and time.
        StageData stageData = StagesData.Instance.GetStageData(stageId, difficultyId);

        MapChip chipTile = null;
        MapChip chipWall = null;

        // The array is sized from the stage's height and width, matching the [y, x] order of
        // stageData.map.
        chipList = new MapChip[stageData.map_height, stageData.map_width];

        for (int y = 0; y < stageData.map_height; y++)
        {
            for (int x = 0; x < stageData.map_width; x++)
            {
                // -1 marks an empty cell: no chip is made and chipList keeps null there.
                if (stageData.map[y, x] != -1)
                {
                    StagePieceData pieceData = StagePiecesData.Instance.GetPieceFromId(stageData.map[y, x]);

                    // floor_id picks the build: above 0 a floor tile, exactly 0 a tile with two
                    // wall faces, below 0 a standalone raised wall.
                    if (0 < pieceData.floor_id)
                    {
                        //Tile生成
                        if (null == chipTile)
                        {
                            // Prefabs are loaded once on first need and reused for every later
                            // cell.
                            chipTile = Resources.Load<MapChip>("Prefabs/Item/Map/MapChipTile");
                        }

                        if (null != chipTile)
                        {
                            chipList[y, x] = Instantiate(chipTile, parent);
                            chipList[y, x].chipId = pieceData.chip_id;
                            // CreateChip runs this lambda before it returns, so the captured x, y
                            // and pieceData still belong to this cell.
                            chipList[y, x].CreateChip(new Vector2(x, y),
                                                    chipLength,
                                                    item =>
                                                    {
                                                        // Every floor cell gets its tile and minimap
                                                        // materials by chip_id / 1000 before any special
                                                        // handling.
                                                        item.SetMaterial(tileMatList[pieceData.chip_id / 1000]);
                                                        item.SetMiniMapMagerial(miniMapMatList[pieceData.chip_id / 1000]);

                                                        // Last two digits 40 mark a special cell; a tens
                                                        // digit of 3 (30 to 39) marks a spawn cell; anything
                                                        // else whose chip_id differs from floor_id gets a
                                                        // dynamic object.
                                                        if (pieceData.chip_id % 100 == 40)
                                                        {
                                                            //特殊な箇所（スポーン、未使用中ミニマップ表示マス
                                                            //プレイヤースポーン
                                                            int areaId = pieceData.chip_id / 1000;

                                                            // Only area 1's special cell spawns the player and
                                                            // centres the map camera above it at height 100.
                                                            if (areaId == 1)
                                                            {
                                                                AppDebug.LogError("PlayerSpawnPoint");
                                                                SingletonBehaviour<PlayerManager>.Instance.Create(item.gameObject.transform.position);

                                                                //マップ見下ろしカメラの位置をずらす
                                                                Vector3 cameraPos = new Vector3(chipList[y, x].transform.position.x, 100, chipList[y, x].transform.position.z);
                                                                mapCamera.transform.position = cameraPos;

                                                                // Camera size: tutorial mode uses -700; the default
                                                                // mode uses -1000 for Easy and Normal and -1300 for
                                                                // Hard and Expert, leaving other difficulties as
                                                                // they are; any other mode uses -1300.
                                                                if(SingletonBehaviour<TransitionManager>.Instance.mode != TransitionManager.Mode.Tutorial)
                                                                {
                                                                    if (SingletonBehaviour<TransitionManager>.Instance.mode == default(TransitionManager.Mode))
                                                                    {
                                                                        switch ((Difficulty)difficultyId)
                                                                        {
                                                                            // ギミックなし
                                                                            case Difficulty.Easy:
                                                                            case Difficulty.Normal:
                                                                                mapCamera.GetComponent<Camera>().orthographicSize = -1000;
                                                                                break;
                                                                            // ギミックあり
                                                                            case Difficulty.Hard:
                                                                            case Difficulty.Expert:
                                                                                mapCamera.GetComponent<Camera>().orthographicSize = -1300;
                                                                                break;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        mapCamera.GetComponent<Camera>().orthographicSize = -1300;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    mapCamera.GetComponent<Camera>().orthographicSize = -700;
                                                                }

                                                            }

                                                            // Every special cell, in any area, gets an area-name
                                                            // board using the material for its area id.
                                                            MeshRenderer areaNamePrefab = Resources.Load<MeshRenderer>("Prefabs/Item/Map/MiniMapAreaName");

                                                            if(null != areaNamePrefab)
                                                            {
                                                                MeshRenderer areaNameRenderer = Instantiate(areaNamePrefab, chipList[y,x].transform);
                                                                // areaId comes from chip_id / 1000 and must be at
                                                                // least 1 here to index the board materials.
                                                                areaNameRenderer.material = areaNameMatList[areaId - 1];

                                                                //ステージによって掲示物を拡大
                                                                if (TransitionManager.Mode.Marathon != SingletonBehaviour<TransitionManager>.Instance.mode)
                                                                {
                                                                    switch ((Difficulty)stageData.difficulty_id)
                                                                    {
                                                                        //1×2　エリア
                                                                        case Difficulty.Tutorial:
                                                                            areaNameRenderer.gameObject.transform.localScale = new Vector3(3.0f, 1.0f, 1.5f);
                                                                            break;
                                                                        
                                                                        //2×3　エリア
                                                                        case Difficulty.Easy:
                                                                        case Difficulty.Normal:
                                                                            areaNameRenderer.gameObject.transform.localScale = new Vector3(5.0f, 1.0f, 2.5f);
                                                                            break;
                                                                    }
                                                                }

                                                            }
                                                        }
                                                        else if (pieceData.chip_id  % 100 / 10 == 3)
                                                        {
                                                            // スポーンポイントセット
                                                            SpawnData spawnPoint = new SpawnData();
                                                            // Records the chip and its current world position;
                                                            // SelectEnemy later draws from these.
                                                            spawnPoint.SetData(chipList[y, x]);
                                                            SetSpawnList(spawnPoint);
                                                        }
                                                        else if (pieceData.chip_id != pieceData.floor_id)
                                                        {
                                                            //DynamicChip
                                                            item.SetChipData(pieceData,
                                                                        obj =>
                                                                        {
                                                                        },
                                                                        () =>
                                                                        {
                                                                        });
                                                        }
                                                    });
                        }
                        else
                        {
                            AppDebug.LogError("Error:CreateMapChipTile");
                        }

                    }
                    else
                    {
                        //StaticChip_WALL
                        if (pieceData.floor_id == 0)
                        {
                            if (null == chipTile)
                            {
                                chipTile = Resources.Load<MapChip>("Prefabs/Item/Map/MapChipTile");
                            }

                            if (null != chipTile)
                            {
                                chipList[y, x] = Instantiate(chipTile, parent);
                                chipList[y, x].chipId = pieceData.chip_id;
                                chipList[y, x].CreateChip(new Vector2(x, y),
                                                        chipLength,
                                                        item =>
                                                        {
                                                            //Tile表示
                                                            item.SetMaterial(tileMatList[pieceData.chip_id / 1000]);

                                                            if (null == chipWall)
                                                            {
                                                                chipWall = Resources.Load<MapChip>("Prefabs/Item/Map/MapChipWall");
                                                            }

                                                            if (null != chipWall)
                                                            {
                                                                // Two passes make the two wall faces: pass 0 is
                                                                // flipped 180 degrees about x and shifted by (0,
                                                                // chipLength / 2, -chipLength), e.g. (0, 1, -2) with
                                                                // chipLength 2; pass 1 is shifted the same way
                                                                // toward +z.
                                                                for (int i = 0; i < 2; i++)
                                                                {
                                                                    item.SetChipData(pieceData,
                                                                        wall =>
                                                                        {
                                                                            // Wall material comes from the raw map value / 1000;
                                                                            // the spawned object needs a MapChip component for
                                                                            // this call.
                                                                            wall.GetComponent<MapChip>().SetMaterial(wallMatList[stageData.map[y, x] / 1000]);

                                                                            // The callback runs inside SetChipData, so i here is
                                                                            // still the current pass.
                                                                            if (0 == i)
                                                                            {
                                                                                wall.gameObject.transform.Rotate(180.0f, 0.0f, 0.0f);
                                                                                wall.gameObject.transform.localPosition += new Vector3(0, chipLength / 2, -chipLength);
                                                                            }
                                                                            else
                                                                            {
                                                                                wall.gameObject.transform.localPosition += new Vector3(0, chipLength / 2, chipLength);
                                                                            }
                                                                        },
                                                                        () =>
                                                                        {
                                                                        });
                                                                }
                                                            }

                                                            // The last digit of chipId sets the tile's turn in
                                                            // 90-degree steps, e.g. 1002 turns it, with both
                                                            // wall faces, by 180 degrees.
                                                            item.gameObject.transform.Rotate(0.0f, 90.0f * (item.chipId % 10), 0.0f);
                                                        });

                            }
                            else
                            {
                                AppDebug.LogError("Error:CreateMapChipTile");
                            }
                        }
                        else
                        {
                            // Negative floor_id: the wall prefab itself is the chip, with chipId
                            // taken from the raw map value.
                            if (null == chipWall)
                            {
                                chipWall = Resources.Load<MapChip>("Prefabs/Item/Map/MapChipWall");
                            }

                            if (null != chipWall)
                            {
                                chipList[y, x] = Instantiate(chipWall, parent);
                                chipList[y, x].chipId = stageData.map[y, x];
                                chipList[y, x].CreateChip(new Vector2(x, y),
                                                        chipLength,
                                                        item =>
                                                        {
                                                            item.SetMaterial(wallMatList[stageData.map[y, x] / 1000]);

                                                            // Raised by five cell lengths, e.g. 10 units with
                                                            // chipLength 2, then turned by the last digit of
                                                            // chipId in 90-degree steps.
                                                            item.gameObject.transform.localPosition += new Vector3(0, 5*chipLength, 0);

                                                            item.gameObject.transform.Rotate(0.0f, 90.0f * (item.chipId % 10), 0.0f);
                                                        });
                            }
                            else
                            {
                                AppDebug.LogError("Null:ChipWall");
                            }
                        }
                    }
                }
            }
        }

        //予備電池配置
        SetReserveBattery(stageData);

        // The NavMesh is baked only after all chips, walls and batteries exist, so the bake sees
        // the finished layout before enemies are activated.
        foreach (NavMeshSurface surface in surfaces)
        {
            surface.BuildNavMesh();
        }

        //敵出現確率調整
        SelectEnemy();
        

        //経過時間        
        callback?.Invoke(stageData.time);

        //メモリ開放
        spawnList.Clear();

        // Material lists and spawnList are dropped once building ends, so a second CreateField on
        // this instance has no materials to index.
        tileMatList = null;
        wallMatList = null;
        miniMapMatList = null;
        areaNameMatList = null;
        spawnList = null;
    }

    /// <summary>
    /// スポーンリストに追加
    /// </summary>
    /// <param name="spawnData">追加情報</param>
    private void SetSpawnList(SpawnData spawnData)
    {
        spawnList.Add(spawnData);
    }

    /// <summary>
    /// 予備電池をマップに設置
    /// </summary>
    /// <param name="stageData">ステージ情報</param>
    void SetReserveBattery(StageData stageData)
    {
        int randomWidth = 0, randomHeight = 0;
        int count = 0;

        GameObject battery = Resources.Load<GameObject>("Prefabs/Item/Map/ReserveBattery");

        // Without the battery prefab no batteries are placed, in any mode.
        if (null == battery)
        {
            AppDebug.LogError("Null:ReserveBatteryPath");
            return;
        }

        if (SingletonBehaviour<TransitionManager>.Instance.mode != TransitionManager.Mode.Tutorial)
        {
            // Draws random cells until battery_count batteries are placed and ends only then, so
            // the map needs at least that many qualifying cells. The count is checked after each
            // draw, so with battery_count 0 the first draw can still place one.
            while (true)
            {
                //予備電池設置
                //指定した回数分なければ登録しない

                //マップ上のランダムなマスに置く
                randomWidth = UnityEngine.Random.Range(0, stageData.map_width);
                randomHeight = UnityEngine.Random.Range(0, stageData.map_height);

                // A cell qualifies if it is not empty, has no battery yet and its chipId is a
                // non-zero multiple of 1000, e.g. 2000 passes while 0, 2040 and 2135 fail.
                if ((-1 != stageData.map[randomHeight, randomWidth])
                    && (false == chipList[randomHeight, randomWidth].battarySet)
                    && (0 == chipList[randomHeight, randomWidth].chipId % 1000)
                    && (0 != chipList[randomHeight, randomWidth].chipId))
                {
                    //置く処理
                    Instantiate(battery, chipList[randomHeight, randomWidth].transform);
                    chipList[randomHeight, randomWidth].battarySet = true;
                    count++;
                }

                if (count >= stageData.battery_count) break;
            }
        }
        else
        {
            //チュートリアルだけ特別に3/2に設置する

            randomWidth = 3;
            // The tutorial uses the fixed cell at row 2, column 3 and places a battery there only
            // if that cell passes the same test.
            randomHeight = 2;

            if ((-1 != stageData.map[randomHeight, randomWidth])
                && (false == chipList[randomHeight, randomWidth].battarySet)
                && (0 == chipList[randomHeight, randomWidth].chipId % 1000)
                && (0 != chipList[randomHeight, randomWidth].chipId))
            {
                //置く処理
                Instantiate(battery, chipList[randomHeight, randomWidth].transform);
                chipList[randomHeight, randomWidth].battarySet = true;
                count++;
            }
        }
    }

    /// <summary>
    /// 敵出現の率を調整
    /// </summary>
    void SelectEnemy()
    {
        int randomEnemy = 0;
        int randomPosition = 0;

        // Candidates come from EnemyManager; with none, no enemies are activated.
        List<EnemyPair> pairs = SingletonBehaviour<EnemyManager>.Instance.candidateEnemyPairs;
        
        int enemySpawnNum = 0;
        // The enemy count is looked up with the stage and clamped difficulty set by CreateField,
        // so this must run after it.
        enemySpawnNum = StagesData.Instance.GetStageData(stageId, difficultyId).enemy_count;
        
        if (pairs.Count > 0)
        {
            // Only logs pairs that are already active; it does not change them.
            foreach (var ep in pairs)
            {
                if (ep.Enemy.IsActive)
                {
                    AppDebug.LogError("IsActiveError:" + ep.Enemy.Data.enemy_id);
                }
            }
            
            for (int i = 0; i < enemySpawnNum; i++)
            {
                // A pair counts only if its enemy_id is odd and it is inactive; otherwise i is
                // stepped back and another pair is drawn, so the loop ends only after
                // enemySpawnNum successful picks.
                randomEnemy = UnityEngine.Random.Range(0, pairs.Count);
                // 出現させる敵を指定
                if (pairs[randomEnemy].Enemy.Data.enemy_id % 2 == 1 && !pairs[randomEnemy].Enemy.IsActive)
                {
                    //恐怖マスの判定
                    while (true)
                    {
                        // Spawn cells are drawn at random until an unused one turns up; the enemy
                        // is activated 20 units above it and the cell is marked used, so each cell
                        // hosts at most one enemy. This loop ends only if a free cell remains.
                        randomPosition = UnityEngine.Random.Range(0, spawnList.Count);

                        if (spawnList[randomPosition].useFlg == false)
                        {
                            Vector3 pos = spawnList[randomPosition].mapChip.gameObject.transform.position;

                            pairs[randomEnemy].SetEnemyActive(true, new Vector3(pos.x, pos.y + 20, pos.z));
                            spawnList[randomPosition].useFlg = true;                            
                            break;
                        }
                    }
                }
                else
                {
                    i--;
                    continue;
                }
            }
        }
    }
}
