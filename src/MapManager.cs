/*
 * Builds the area layout that enemies wander through on the stage map. Start waits until the
 * screen transition reaches FadeOut, picks a layout from the stage and difficulty ids, and fills
 * wanderingRoutePoints with 24 corner points. It then rebuilds six AreaData entries from those
 * points and shifts routePointOffset so the named area lines up with a map chip. CheckAreaEnabled
 * switches areas on by stage, and SetAreaCollider places a sized collider over each enabled area.
 * GetCurrentAreaName and GetNextAreaDestinationInRandom read the same areas array, which is
 * indexed by AreaName value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LordaTix.Util;

public class MapManager : SingletonBehaviour<MapManager>
{
    /// <summary>
    /// Parent of the area colliders; Initialize shifts its position, and RoutePointOffset exposes
    /// it.
    /// </summary>
    [SerializeField]
    Transform routePointOffset;

    [SerializeField]
    public AreaData[] areas;

    /// <summary>
    /// Corner points in map units times 100, four per area in the order the areas are built;
    /// SetWanderingRoutePointsToAreaData reads indices 0 to 23.
    /// </summary>
    [SerializeField]
    public List<Vector3Int> wanderingRoutePoints;

    [SerializeField]
    AreaCollider areaColliderPrefab;

    /// <summary>
    /// Points at one of the three serialized corner arrays after SetRoutePoint; areaWidth and
    /// areaHeight come from the matching properties and are reused by SetAreaCollider.
    /// </summary>
    Vector3Int[] chipPosition;
    int areaWidth;
    int areaHeight;

    /// <summary>
    /// Each corner array needs at least four entries: width uses elements 0 and 1 on x, and height
    /// uses elements 0 and 3 on z.
    /// </summary>
    [SerializeField]
    Vector3Int[] tutorialChipPosition;
    int tutorialWidth;
    int tutorialHeight;

    public int TutorialWidth
    {
        get
        {
            // Example: corners at x 0 and 8 give width 8. The result is negative if element 1 lies
            // at a lower x, and SetAreaCollider takes the absolute value.
            return tutorialChipPosition[1].x - tutorialChipPosition[0].x;
        }
    }

    public int TutorialHeight
    {
        get
        {
            return tutorialChipPosition[3].z - tutorialChipPosition[0].z;
        }
    }

    [SerializeField]
    Vector3Int[] easyChipPosition;
    int easyWidth;
    int easyHeight;

    public int EasyWidth
    {
        get
        {
            return easyChipPosition[1].x - easyChipPosition[0].x;
        }
    }

    public int EasyHeight
    {
        get
        {
            return easyChipPosition[3].z - easyChipPosition[0].z;
        }
    }

    [SerializeField]
    Vector3Int[] hardChipPosition;
    int hardWidth;
    int hardHeight;

    public int HardWidth
    {
        get
        {
            return hardChipPosition[1].x - hardChipPosition[0].x;
        }
    }

    public int HardHeight
    {
        get
        {
            return hardChipPosition[3].z - hardChipPosition[0].z;
        }
    }

    public Vector3 RoutePointOffset
	{
		get
		{
			return routePointOffset.position;
		}
	}

	protected override void Awake()
	{
		base.Awake();

        // A list left null by serialization gets capacity 24, the number of points SetRoutePoint
        // appends.
        if (wanderingRoutePoints == null)
        {
            wanderingRoutePoints = new List<Vector3Int>(24);
        }
    }

    IEnumerator Start()
    {
        // Unity stops Update calls on a disabled behaviour while this coroutine keeps running, so
        // the component stays idle until the areas exist; the loop polls once per frame for
        // FadeOut.
        this.enabled = false;

        while(true)
        {
            if (SingletonBehaviour<TransitionManager>.Instance.GetState() == TransitionManager.TransitionState.FadeOut)
            {
                break;
            }
            yield return null;
        }

        DataInfoManager dataInfoManager = SingletonBehaviour<DataInfoManager>.Instance;
        string stageId = dataInfoManager.StageId.ToString();
        string difficultyId = dataInfoManager.DifficultyId.ToString();

        // The ids are joined as text: stage 2 on difficulty 3 gives "23" and a large Japan layout.
        // Any pair not listed, such as stage 5 on difficulty 3, falls through to the large Art
        // layout.
        switch (stageId + difficultyId)
        {
            case "00":
                Initialize(AreaScaleType.Tutorial, AreaName.Lobby);
                break;

            case "11":
            case "12":
                Initialize(AreaScaleType.Smale, AreaName.Lobby);
                break;

            case "13":
            case "14":
                Initialize(AreaScaleType.Large, AreaName.Lobby);
                break;

            case "21":
            case "22":
            case "31":
            case "32":
                Initialize(AreaScaleType.Smale, AreaName.Japan);
                break;

            case "23":
            case "24":
            case "33":
            case "34":
                Initialize(AreaScaleType.Large, AreaName.Japan);
                break;

            case "41":
            case "42":
            case "51":
            case "52":
                Initialize(AreaScaleType.Smale, AreaName.Art);
                break;

            default:
                Initialize(AreaScaleType.Large, AreaName.Art);
                break;
        }

        // Initialize replaces the areas array, so CheckAreaEnabled must run after it, and
        // SetAreaCollider reads the enabled flags CheckAreaEnabled sets.
        CheckAreaEnabled();
        SetAreaCollider();
        this.enabled = true;
	}

    /// <summary>
    /// Generates the points and packs them into areas. It then adds the gap between a chip's world
    /// position and the named area's first point to routePointOffset; because of +=, a second call
    /// adds the gap again.
    /// </summary>
    public void Initialize(AreaScaleType mapScaleType, AreaName leftTopAreaName)
    {
        Vector3 leftTopAreaPosion = Vector3.zero;

        SetRoutePoint(mapScaleType);
        SetWanderingRoutePointsToAreaData();

        leftTopAreaPosion = GetAreaDataWithAreaName(leftTopAreaName).Point(0);

        Vector3 offsetPosition = Vector3.zero;
        // Stage 4 aligns x to chip [10,1] and z to chip [1,10]; every other stage aligns both axes
        // to chip [1,1].
        if (SingletonBehaviour<DataInfoManager>.Instance.StageId == 4)
        {
            float posX = SingletonBehaviour<GameManager>.Instance.Map.ChipList[10, 1].transform.position.x;
            float posZ = SingletonBehaviour<GameManager>.Instance.Map.ChipList[1, 10].transform.position.z;
            offsetPosition = new Vector3(posX, 0f, posZ) - leftTopAreaPosion;
        }
        else
        {
            offsetPosition = SingletonBehaviour<GameManager>.Instance.Map.ChipList[1, 1].transform.position - leftTopAreaPosion;
        }
        routePointOffset.position += offsetPosition;
    }

	/// <summary>
	/// Lays out six areas in two rows of three. Columns step right by areaWidth + 3, and the second
	/// row starts at z = areaHeight - 3 with x back at 0. With width 8, the column origins are x 0,
	/// 11 and 22. Points are only appended, never cleared. A scale value outside the three cases
	/// leaves four zero corners and zero sizes.
	/// </summary>
	public void SetRoutePoint(AreaScaleType mapScaleType)
	{
		Vector3Int leftTopPosition = Vector3Int.zero;
 
		chipPosition = new Vector3Int[4];
		areaWidth = 0;
		areaHeight = 0;

		switch (mapScaleType)
		{
			case AreaScaleType.Tutorial:
				chipPosition = tutorialChipPosition;
				areaWidth = TutorialWidth;
				areaHeight = TutorialHeight;
				break;
			case AreaScaleType.Smale:
				chipPosition = easyChipPosition;
				areaWidth = EasyWidth;
				areaHeight = EasyHeight;
				break;
			case AreaScaleType.Large:
				chipPosition = hardChipPosition;
				areaWidth = HardWidth;
				areaHeight = HardHeight;
				break;
		}

		// 2列　
		for (int z = 0; z < 2; z++)
		{
			// 3列
			for (int i = 0; i < 3; i++)
			{
				// ルートポイントエリア生成
				for (int j = 0; j < 4; j++)
				{
					// The origin is added to the corner before scaling by 100: origin (11,0,0)
					// with corner (8,0,0) gives (1900,0,0).
					Vector3Int area = (leftTopPosition + chipPosition[j]) * 100;
					wanderingRoutePoints.Add(area);
				}
				// 基準位置をずらす
				leftTopPosition += new Vector3Int(areaWidth + 3, 0, 0);
			}
			// 基準位置をずらす
			leftTopPosition = Vector3Int.zero;
			leftTopPosition += new Vector3Int(0, 0, (areaHeight - 3));
		}
	}

    /// <summary>
    /// The collider sits at the midpoint of corners 0 and 2. Index i is cast to AreaName, so array
    /// position and enum value must agree. Size is (|width| + 1) by (|height| + 1) times 100; width
    /// 8 gives 900 on x, with 100 on y.
    /// </summary>
    public void SetAreaCollider()
    {
        for (int i = 0; i < 6; i++)
        {
            if (areas[i].enabled)
            {
                Vector3 center = Vector3.Lerp(areas[i].Point(0), areas[i].Point(2), 0.5f);
                AreaCollider areaCollider = Instantiate<AreaCollider>(areaColliderPrefab);
                areaCollider.transform.SetParent(routePointOffset);
                areaCollider.transform.position = center;
                areaCollider.SetAreaName((AreaName)i);

                float sizeX = System.Math.Abs(areaWidth) + 1;
                float sizeZ = System.Math.Abs(areaHeight) + 1;
                Vector3 size = new Vector3(sizeX, 1f, sizeZ) * 100f;

                areaCollider.SetSize(size);
            }
        }
    }

    // ルート名を指定してルートポイント取得
    public AreaData GetAreaDataWithAreaName(AreaName name)
    {
        // The first match wins; returns null when no area has the name.
        foreach (AreaData data in areas)
        {
            if (data.areaName == name)
            {
                return data;
            }
        }
        return null;
    }

    //　エリアにルートポイント情報を入力
    public void SetWanderingRoutePointsToAreaData()
    {
        // Consecutive blocks of four points go to Art, Japan, Western, Nature, Lobby and Egypt,
        // matching the first row left to right and then the second row. Any enabled flags set on
        // the old array are lost with it.
        areas = new AreaData[]{ new AreaData(AreaName.Art,
                                wanderingRoutePoints[0],
                                wanderingRoutePoints[1],
                                wanderingRoutePoints[2],
                                wanderingRoutePoints[3]),

                                new AreaData(AreaName.Japan,
                                wanderingRoutePoints[4],
                                wanderingRoutePoints[5],
                                wanderingRoutePoints[6],
                                wanderingRoutePoints[7]),

                                new AreaData(AreaName.Western,
                                wanderingRoutePoints[8],
                                wanderingRoutePoints[9],
                                wanderingRoutePoints[10],
                                wanderingRoutePoints[11]),

                                new AreaData(AreaName.Nature,
                                wanderingRoutePoints[12],
                                wanderingRoutePoints[13],
                                wanderingRoutePoints[14],
                                wanderingRoutePoints[15]),

                                new AreaData(AreaName.Lobby,
                                wanderingRoutePoints[16],
                                wanderingRoutePoints[17],
                                wanderingRoutePoints[18],
                                wanderingRoutePoints[19]),

                                new AreaData(AreaName.Egypt,
                                wanderingRoutePoints[20],
                                wanderingRoutePoints[21],
                                wanderingRoutePoints[22],
                                wanderingRoutePoints[23])  };
    }

    // ランダムで進めるエリアを選出して、初めて行くポイントをランダム抽出
    public Vector3 GetNextAreaDestinationInRandom(EnemyBase enemy, AreaName currentAreaName)
    {
        // 現在いるエリアの情報を取得
        AreaData currentArea = GetAreaDataWithAreaName(currentAreaName);

        // Random.Range with int bounds excludes the upper bound, so every index of movableAreas
        // can be drawn; the chosen area is stored on the enemy before a point in it is picked.
        AreaName nextAreaName = currentArea.movableAreas[Random.Range(0, currentArea.movableAreas.Length)];

        // 次のエリア名を伝えておく
        enemy.DestinationAreaName = nextAreaName;

        // 抽選したエリアにルートポイントの配列情報をセット
        AreaData nextArea = GetAreaDataWithAreaName(nextAreaName);

        // 抽選したエリアのルートポイント配列からランダムで一つ選ぶ
        return nextArea.Point(UnityEngine.Random.Range(0, nextArea.PointLength));
    }

    // データストアのステージナンバーによってエリアを解除
    public void CheckAreaEnabled()
    {
        // Each stage enables the areas of the stage before it plus one more. Stage 6 enables the
        // same six areas as stage 5, and any other id leaves the flags unchanged.
        switch (SingletonBehaviour<DataInfoManager>.Instance.StageId)
        {
            case 0:
            case 1:
                SetAreasEnabled(lobby: true, egypt: true);
                break;
            case 2:
                SetAreasEnabled(lobby: true, japan: true, egypt: true);
                break;
            case 3:
                SetAreasEnabled(lobby: true, japan: true, egypt: true, western: true);
                break;
            case 4:
                SetAreasEnabled(lobby: true, japan: true, egypt: true, western: true, nature: true);
                break;
            case 5:
                SetAreasEnabled(lobby: true, japan: true, egypt: true, western: true, nature: true, art: true);
                break;
            case 6://マラソン
                SetAreasEnabled(lobby: true, japan: true, egypt: true, western: true, nature: true, art: true);
                break;
        }
    }

    /// <summary>
    /// Writes by AreaName value, relying on the same array order that
    /// SetWanderingRoutePointsToAreaData builds.
    /// </summary>
    void SetAreasEnabled(bool lobby = false, bool egypt = false, bool japan = false, bool western = false, bool nature = false, bool art = false)
    {
        areas[(int)AreaName.Lobby].enabled = lobby;
        areas[(int)AreaName.Egypt].enabled = egypt;
        areas[(int)AreaName.Japan].enabled = japan;
        areas[(int)AreaName.Western].enabled = western;
        areas[(int)AreaName.Nature].enabled = nature;
        areas[(int)AreaName.Art].enabled = art;
    }

    /// <summary>
    /// Returns the enabled area that owns the corner point nearest to position by squared distance.
    /// On a tie the earlier area is kept, and with no enabled area the result stays Lobby.
    /// </summary>
    public AreaName GetCurrentAreaName(Vector3 position)
    {
        AreaName nearestAreaName = AreaName.Lobby;
        float minSqrMagnitude = float.MaxValue;

        for (int i = 0; i < areas.Length; i++)
        {
            if (!areas[i].enabled)
            {
                continue;
            }

            for (int j = 0; j < 4; j++)
            {
                float currentMinSqrMagnitude = (areas[i].Point(j) - position).sqrMagnitude;

                if (currentMinSqrMagnitude < minSqrMagnitude)
                {
                    nearestAreaName = (AreaName)i;
                    minSqrMagnitude = currentMinSqrMagnitude;
                }
            }
        }

        return nearestAreaName;
    }

	/// <summary>
	/// In SetRoutePoint, Smale selects the easy corner set and Large the hard one.
	/// </summary>
	public enum AreaScaleType
	{
		Tutorial,
		Smale,
		Large
	}

}
