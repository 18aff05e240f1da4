/*
 * Drives an enemy character through a state machine built on delegates. The current state method
 * is held in currentState and invoked from FixedUpdate once the game has started. The SetState
 * overloads map enum values onto those methods and switch the navigation agent, sensor, body
 * colliders and shadow on or off. Light triggers spawn a weakening effect and lower speed on a
 * timed interval, while restraint parents the enemy to the player's carry point until a recovery
 * timer runs out. Wander states pick the next route point or area destination in delayed
 * coroutines once the agent is close to its current destination.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class EnemyBase : CharacterBase
{
    /// <summary>
    /// Counts FixedUpdate ticks between footprint effects and resets to 0 after reaching
    /// stampCount. With 150, a footprint appears every 151 active ticks, and only while searchItem
    /// is the Monocle.
    /// </summary>
    private int createCount;
    /// <summary>
    /// Seconds gathered since the walking sound last played; the clip restarts once this reaches
    /// 0.35.
    /// </summary>
    private float audioCount;
    [SerializeField] private FootStamp stampObject;
    private int stampCount = 150;
    
    /// <summary>
    /// Cached player; GetPlayer fills it from PlayerManager on first use, or SetPlayer can inject
    /// it.
    /// </summary>
    protected Player player;
    protected BoxAndEnemyHolder myHolder;
    private Light handLight;

    /// <summary>
    /// Read from DataInfoManager in Start; footprints are drawn only when it equals ItemId.Monocle.
    /// </summary>
    private ItemId searchItem = ItemId.None;

    [SerializeField] private Master.EnemyData data;
    protected EnemyGrade grade;
    [SerializeField] protected List<BasicEnemy> elementEnemies = new List<BasicEnemy>();

    /// <summary>
    /// Ceiling that light recovery climbs back toward. It is taken from Speed in Awake when an
    /// agent exists, and from the master data speed in InitFromMasterData.
    /// </summary>
    protected float maxSpeed;
    [SerializeField] private AudioSource enemyAudio;

    [SerializeField] protected bool isStatic = false;
    /// <summary>
    /// Both delegates start as empty lambdas so invoking them needs no null check; OnEnable appends
    /// OnActive and OnInactive.
    /// </summary>
    public EnemyState onInactive = () => { };
    public EnemyState onActive = () => { };
    /// <summary>
    /// The state method run each FixedUpdate, or null for no state. Checks compare it against newly
    /// built delegates, which are equal when they wrap the same method on the same instance.
    /// </summary>
    protected EnemyState currentState;
    protected bool[] passedRoute;
    /// <summary>
    /// Index into MapManager.wanderingRoutePoints; the Ascending and Descending wander states step
    /// one up or down from it.
    /// </summary>
    [SerializeField] protected int currentRoutePoint;
    /// <summary>
    /// Non-null while the enemy is inside a light. CheckLightCollision treats that as being lit and
    /// slows the enemy.
    /// </summary>
    protected PoolableObjectBase hitLightEffect;
    /// <summary>
    /// Created once and reused, so it can be removed from and re-added to a light's OnExit event
    /// without stacking copies.
    /// </summary>
    private Action onLightExit;
    /// <summary>
    /// Seconds between speed adjustments in CheckLightCollision.
    /// </summary>
    [SerializeField] protected float lightInterval = 0.5f;
    protected float currentlightInterval;
    /// <summary>
    /// Speed taken away per interval while lit. InitFromMasterData overwrites it with maxSpeed /
    /// freeze_time.
    /// </summary>
    [SerializeField] protected float slowDownRate = 0.5f;
    /// <summary>
    /// Speed added back per interval while unlit, applied only when Speed is below maxSpeed.
    /// </summary>
    [SerializeField] protected float recoveryRate = 0.1f;
    /// <summary>
    /// Seconds left before a restrained enemy breaks free; reset to data.recover_time on each
    /// restraint and on each escape.
    /// </summary>
    protected float remainRecoverTime;

    /// <summary>
    /// Handle of the running SmartGoFar coroutine. While it is non-null, State_Avoid_SmartGoFar
    /// starts no second copy, and entering Restraint stops it.
    /// </summary>
    protected IEnumerator currentCoroutine;
    [SerializeField] protected EnemySensor sensor;
    /// <summary>
    /// Seconds the player must stay out of range before a fleeing enemy returns to its default
    /// state. defaultRelaxTime keeps the starting value so each flee begins from it.
    /// </summary>
    [SerializeField] private float relaxTime = 7f;
    private float defaultRelaxTime = 0f;
    [SerializeField] protected Transform sensorPivot;

    public delegate void EnemyState();

    public enum EnemySimpleState
    {
        None,
        Inactive,
        Chase,
        SimpleAvoid,
        Avoid,
        SimpleWander,
        Vibrate,
        Slow,
        Restraint,
        Hide,
    }

    public enum EnemyWanderState
    {
        Ascending,
        Descending,
        RandomIncludePassed,
        RandomExcludePassed,
        RandomNextArea,
    }

    public enum EnemyAvoidState
    {
        ReverseDirection,
        AnywayGoFar,
        SmartGoFar,
    }
    
    public enum EnemyGrade
    {
        Basic,
        Stage1,
        Stage2
    }

    public enum EnemyPatrolMode
    {
        Wander,
        Hide
    }

    public Player GetPlayer()
    {
        if (!player)
        {
            player = PlayerManager.Instance.GetPlayer();
        }

        return player;
    }

    public void SetPlayer(Player playerInstance)
    {
        player = playerInstance;
    }

    /// <summary>
    /// The setter ignores Corridor, so the property keeps the last non-corridor area. Any other
    /// value, even one equal to the current area, stores it and raises onChangeCurrentArea.
    /// </summary>
    public override AreaName CurrentAreaName
    {
        get => currentAreaName;
        set
        {
            if (value != AreaName.Corridor)
            {
                currentAreaName = value;
                onChangeCurrentArea(currentAreaName);
            }
        }
    }

    /// <summary>
    /// Can be set only once; a second assignment logs an error and keeps the first holder.
    /// </summary>
    public BoxAndEnemyHolder MyHolder
    {
        get => myHolder;
        set
        {
            if (!myHolder)
            {
                myHolder = value;
            }
            else
            {
                Debug.LogError("ホルダーを再設定できません。");
            }
        }
    }

    /// <summary>
    /// False when there is no state, or when the state is Inactive or Restraint. A carried enemy
    /// therefore ignores triggers and sensor hits, and its wander and flee coroutines stop working.
    /// </summary>
    public bool IsActive => currentState != new EnemyState(State_Inactive) && currentState != null &&
                            currentState != new EnemyState(State_Restraint);

    public Master.EnemyData Data
    {
        get => data;
        set => data = value;
    }

    public EnemyGrade Grade
    {
        get => grade;
        set => grade = value;
    }

    public List<BasicEnemy> ElementEnemies
    {
        get => elementEnemies;
        set => elementEnemies = value;
    }

    public bool IsStatic
    {
        get => isStatic;
        set => isStatic = value;
    }

    /// <summary>
    /// Static enemies are handed to EnemyManager and skip the rest. Their recovery time, default
    /// relax time and search item then keep their field initial values.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (isStatic)
        {
            EnemyManager.Instance.ToStaticEnemy(this);
            return;
        }

        remainRecoverTime = data.recover_time;
        // Captured before any flee counts relaxTime down, so SmartGoFarCoroutine can restore the
        // starting value.
        defaultRelaxTime = relaxTime;
        
        searchItem = (ItemId)DataInfoManager.Instance.SearchItemId;
    }

    /// <summary>
    /// Picks a sprite and data for the given id. Outside combine mode an even id uses the next odd
    /// sprite, so 4 shows sprite 5 and 7 shows sprite 7.
    /// </summary>
    public void InitFromMasterData(int objectId, bool isCombine = false)
    {
        int spriteID;
        if (isCombine)
        {
            spriteID = objectId;
        }
        else
        {
            spriteID = objectId % 2 == 1 ? objectId : objectId + 1;
        }

        spriteRenderer.sprite = GameManager.Instance.GetSprite(spriteID);

        var dataInfo = DataInfoManager.Instance;

        // A non-combined even id only stamps enemy_id onto the existing Data. A combined or odd id
        // loads full data for the current stage and difficulty and resets speeds.
        if (!isCombine && objectId % 2 == 0)
        {
            //合体後エネミー以外の時(1/objectId)
            Data.enemy_id = objectId;
        }
        else
        {
            //合体後エネミーの時(2/objectId)
            Data = SavableSingletonBase<Master.EnemiesData>.Instance.GetEnemyData(objectId, dataInfo.StageId,
                dataInfo.DifficultyId);
            Speed = Data.speed;
            maxSpeed = Data.speed;
            // Set so that slowing from maxSpeed takes about freeze_time intervals. Speed 4 with
            // freeze_time 8 gives 0.5 per interval.
            slowDownRate = maxSpeed / Data.freeze_time;
        }
    }

    /// <summary>
    /// Activation registers the enemy with EnemyManager and moves it to the spawn point, or leaves
    /// it where it is, before the agent is enabled. Deactivation runs onInactive and then asks the
    /// manager to recheck for active enemies. Basic enemies refresh their box's minimap, so they
    /// need myHolder to be set.
    /// </summary>
    public void SetEnemyActive(bool value, Vector3? spawnWorldPosition = null)
    { 
        if (value)
        {
            EnemyManager.Instance.becamedEnemies.Add(this);
            //location
            var position = spawnWorldPosition ?? transform.position;
            transform.position = position;
        }
        
        agent.enabled = value;

        if (value)
        {
            onActive();
        }
        else
        {
            onInactive();
            EnemyManager.Instance.CheckExistActiveEnemy();
        }

        if (grade == EnemyGrade.Basic)
        {
            myHolder.Pair.Box.UpdateMiniMapTexture();
        }
        
    }

    /// <summary>
    /// Enters the patrol state from master data, then loads the walking clip and the current SE
    /// volume.
    /// </summary>
    protected void OnActive()
    {
        SetDefaultState();
        //set audio
        enemyAudio.clip = AudioManager.Instance.GetAudioClip("se_inGame_walkEnemy");
        enemyAudio.volume = AudioManager.Instance.GetValumeSE();
    }

    /// <summary>
    /// Parks the enemy on its holder, at the box's height above it.
    /// </summary>
    protected void OnInactive()
    {
        SetState(EnemySimpleState.Inactive);
        transform.SetParent(myHolder.transform); //不自然だからこいつはcodeで実行
        transform.localPosition = new Vector3(0, myHolder.Pair.Box.Height, 0);
    }
    
    /// <summary>
    /// Starts in Inactive, so IsActive is false until SetEnemyActive(true) runs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        SetState(EnemySimpleState.Inactive);

        if (agent)
        {
            maxSpeed = Speed;
        }
    }

    /// <summary>
    /// Paired with OnDisable so that re-enabling the component does not invoke the handlers twice.
    /// </summary>
    protected void OnEnable()
    {
        onActive += OnActive;
        onInactive += OnInactive;
    }

    protected void OnDisable()
    {
        if (onActive != null)
        {
            onActive -= OnActive;
        }

        if (onInactive != null)
        {
            onInactive -= OnInactive;
        }
    }

    /// <summary>
    /// Order per tick: run the state, move unless arrived, adjust speed for light, then aim the
    /// sensor. Footprints and audio happen only while active.
    /// </summary>
    protected void FixedUpdate()
    {
        if (!GameManager.Instance.IsStart) return;

        if(currentState != null) currentState();
        // onMove stops once a wander state sets isArrived and starts again when a coroutine or
        // SetState clears it.
        if (!isArrived) onMove();

        CheckLightCollision();

        direction = agent.velocity.normalized;
        // Looks at a point behind the enemy, so the pivot's forward axis points opposite to the
        // agent's velocity.
        sensorPivot.LookAt(sensorPivot.transform.position - direction, transform.up);

        if (!IsActive)
        {
            return;
        }

        if (searchItem == ItemId.Monocle)
        {
            if (createCount >= stampCount)
            {
                // Footprints sit at a fixed height of 0.01 and face the movement direction.
                var position = new Vector3(transform.position.x, 0.01f, transform.position.z);
                SingletonBehaviour<EffectManager>.Instance.Effect(EffectName.FootstampEffect, position: position,
                    quaternion: Quaternion.LookRotation(direction));
                createCount = 0;
            }
            else
            {
                createCount += 1;
            }
        }
        
        // Inside FixedUpdate, Time.deltaTime is the fixed step. At 0.02 the count passes 0.35
        // after 18 additions, so the clip plays every 19 ticks.
        if (audioCount >= 0.35f)
        {
            enemyAudio.Play();
            audioCount = 0f;
        }
        else
        {
            audioCount += Time.deltaTime;
        }
    }

    /// <summary>
    /// Acts once every lightInterval seconds. While lit and not restrained, speed drops only while
    /// above 1: with speed 3 and rate 0.5 it goes 3, 2.5, 2, 1.5, 1 and stops. Unlit, it rises by
    /// recoveryRate, so 1 back to 3 at 0.1 takes 20 intervals, 10 seconds at 0.5.
    /// </summary>
    protected void CheckLightCollision()
    {
        currentlightInterval -= Time.deltaTime;

        if (currentlightInterval >= 0) return;

        currentlightInterval = lightInterval;

        if (hitLightEffect != null && !CheckCurrentState(State_Restraint))
        {
            if (Speed > 1f)
            {
                Speed = Speed - slowDownRate;
            }
        }
        else
        {
            if (agent && Speed < maxSpeed)
            {
                Speed = Speed + recoveryRate;
            }
        }
    }

    /// <summary>
    /// Handles light and enemy contacts only for active enemies.
    /// </summary>
    protected void OnTriggerEnter(Collider other)
    {
        //handling enemy state
        if (!IsActive || CheckCurrentState(EnemySimpleState.Restraint) || CheckCurrentState(EnemySimpleState.Inactive))
        {
            return;
        }

        if (other.CompareTag("Light"))
        {
            // Only one weakening effect exists at a time. Width sprites get it at their origin;
            // other album patterns raise it by half of underPosition.y.
            if (null == hitLightEffect)
            {
                Vector3 pos;
                switch (SavableSingletonBase<Master.EnemysAlbum>.Instance.GetEnemyAlbumDataByEnemyID(data.enemy_id)
                    .albumCharaPattern)
                {
                    case AlbumCharaPattern.Width:
                        pos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                        break;
                    case AlbumCharaPattern.Height:
                    case AlbumCharaPattern.Default:
                    default:
                        pos = new Vector3(transform.position.x, transform.position.y + underPosition.y * 0.5f, transform.position.z);
                        break;
                }

                hitLightEffect = SingletonBehaviour<EffectManager>.Instance.Effect(EffectName.EnemyWeakenEffect,
                    position: pos,
                    parent: transform);
            }

            // One handler is kept and added at most once to each light, so it clears whatever
            // effect is current when that light reports its exit.
            onLightExit ??= () =>
            {
                if (hitLightEffect)
                {
                    hitLightEffect.ReturnToPool();
                }

                hitLightEffect = null;
            };
            other.GetComponent<SquarePyramidCollider>().OnExit -= onLightExit;
            other.GetComponent<SquarePyramidCollider>().OnExit += onLightExit;
        }

        // Touching another active enemy hands both enemies to EnemyManager.StageEnemy.
        if (other.transform.CompareTag("Enemy"))
        {
            var otherEnemy = other.transform.GetComponent<EnemyBase>();
            if (otherEnemy.IsActive)
            {
                EnemyManager.Instance.StageEnemy(this, otherEnemy);
            }
        }
    }

    /// <summary>
    /// Leaving any collider tagged Light also clears the effect, alongside the per-light OnExit
    /// handler.
    /// </summary>
    protected void OnTriggerExit(Collider other)
    {
        if (other.transform.CompareTag("Light") && hitLightEffect)
        {
            hitLightEffect.ReturnToPool();
            hitLightEffect = null;
        }
    }

    /// <summary>
    /// A light or the player entering the sensor makes the enemy flee. It is skipped while already
    /// fleeing, so repeated hits do not reset the state.
    /// </summary>
    public void OnHitSensor(Collider other)
    {
        if(!IsActive || new EnemyState(State_Restraint) == currentState || new EnemyState(State_Avoid_SmartGoFar) == currentState
        ) return;
        if (other.transform.CompareTag("Light") || other.transform.CompareTag("Player"))
        {
            SetState(EnemyAvoidState.SmartGoFar);
        }
    }

    public EnemySensor Sensor
    {
        get => sensor;
        set => sensor = value;
    }

    public Transform SensorPivot => sensorPivot;

    #region StateChanger

    /// <summary>
    /// None and Inactive turn off the agent, sensor and colliders but keep the shadow. Moving
    /// states turn on the agent and sensor. Restraint keeps the colliders, turns off the agent and
    /// sensor, and hides the shadow.
    /// </summary>
    public void SetState(EnemySimpleState newState)
    {
        switch (newState)
        {
            case EnemySimpleState.None:
                SetState(null, false, false, false, true);
                break;
            case EnemySimpleState.Inactive:
                SetState(State_Inactive, false, false, false, true);
                break;
            case EnemySimpleState.Chase:
                SetState(State_Chase, true, true);
                break;
            case EnemySimpleState.SimpleAvoid:
                SetState(State_SimpleAvoid, true, true);
                break;
            case EnemySimpleState.Avoid:
                SetState(State_Avoid, true, true);
                break;
            case EnemySimpleState.SimpleWander:
                SetState(State_SimpleWander, true, true);
                break;
            case EnemySimpleState.Vibrate:
                SetState(State_Vibrate, true, true);
                break;
            case EnemySimpleState.Slow:
                SetState(State_Slow, true, true);
                break;
            case EnemySimpleState.Restraint:
                transform.SetParent(GetPlayer().CarryPositionTransform);
                remainRecoverTime = data.recover_time;
                // A zero underPosition is treated as not yet measured, so it is computed before
                // the enemy is placed under the carry point.
                if (underPosition == Vector3.zero)
                {
                    UpdateSpriteUnderPosition();
                }

                transform.localPosition = underPosition;
                // Stopping the flee here keeps it from steering a carried enemy, and clearing the
                // handle lets a later flee start fresh.
                if (currentCoroutine != null)
                {
                    StopCoroutine(currentCoroutine);
                    currentCoroutine = null;
                }

                if (hitLightEffect)
                {
                    hitLightEffect.ReturnToPool();
                    hitLightEffect = null;
                }

                SetState(State_Restraint, false, false, true, false);
                break;
            case EnemySimpleState.Hide:
                SetState(State_Hide, true, true);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
        }
    }

    public void SetState(EnemyWanderState newWanderState)
    {
        switch (newWanderState)
        {
            case EnemyWanderState.Ascending:
                SetState(State_Wander_Ascending, true, true);
                break;
            case EnemyWanderState.Descending:
                SetState(State_Wander_Descending, true, true);
                break;
            case EnemyWanderState.RandomIncludePassed:
                SetState(State_Wander_RandomIncludePassed, true, true);
                break;
            case EnemyWanderState.RandomExcludePassed:
                SetState(State_Wander_RandomExcludePassed, true, true);
                break;
            case EnemyWanderState.RandomNextArea:
                SetState(State_Wander_RandomNextArea, true, true);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(newWanderState), newWanderState, null);
        }
    }

    public void SetState(EnemyAvoidState newAvoidState)
    {
        switch (newAvoidState)
        {
            case EnemyAvoidState.ReverseDirection:
                SetState(State_Avoid_ReverseDirection, true, true);
                break;
            case EnemyAvoidState.AnywayGoFar:
                SetState(State_Avoid_AnywayGoFar, true, true);
                break;
            case EnemyAvoidState.SmartGoFar:
                SetState(State_Avoid_SmartGoFar, true, true);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(newAvoidState), newAvoidState, null);
        }
    }

    /// <summary>
    /// initializeFunction runs before the state swap and finalizeFunction runs after all toggles.
    /// Clearing isArrived makes FixedUpdate call onMove again, and lets the wander states detect
    /// arrival anew.
    /// </summary>
    public void SetState(EnemyState state, bool useAgent, bool useSensor, bool useCollider = true,
        bool useShadow = true, Action initializeFunction = null, Action finalizeFunction = null)
    {
        if (initializeFunction != null)
        {
            initializeFunction();
        }

        currentState = null;
        isArrived = false;
        currentState = state;
        agent.enabled = useAgent;
        sensor.gameObject.SetActive(useSensor);
        foreach (var col in bodyColliders)
        {
            col.enabled = useCollider;
        }

        shadow.SetActive(useShadow);
        if (finalizeFunction != null)
        {
            finalizeFunction();
        }
    }

    /// <summary>
    /// move_type 0 wanders to random areas and 1 hides in place; any other value throws.
    /// </summary>
    public void SetDefaultState()
    {
        switch ((EnemyPatrolMode) Data.move_type)
        {
            case EnemyPatrolMode.Wander:
                SetState(EnemyWanderState.RandomNextArea);
                break;
            case EnemyPatrolMode.Hide:
                SetState(EnemySimpleState.Hide);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #region CheckState

    public bool CheckCurrentState(EnemyState state)
    {
        var prefix = "State_";
        // An error is logged for a method whose name does not start with "State_"; the comparison
        // still runs.
        if (!state.Method.Name.StartsWith(prefix))
        {
            Debug.LogError("This is not state function!!");
        }

        return currentState == state;
    }

    /// <summary>
    /// Unknown enum values fall back to testing for no state; the two overloads below do the same.
    /// </summary>
    public bool CheckCurrentState(EnemySimpleState state)
    {
        switch (state)
        {
            case EnemySimpleState.None:
                return currentState == null;
            case EnemySimpleState.Inactive:
                return currentState == new EnemyState(State_Inactive);
            case EnemySimpleState.Chase:
                return currentState == new EnemyState(State_Chase);
            case EnemySimpleState.SimpleAvoid:
                return currentState == new EnemyState(State_SimpleAvoid);
            case EnemySimpleState.Avoid:
                return currentState == new EnemyState(State_Avoid);
            case EnemySimpleState.SimpleWander:
                return currentState == new EnemyState(State_SimpleWander);
            case EnemySimpleState.Vibrate:
                return currentState == new EnemyState(State_Vibrate);
            case EnemySimpleState.Slow:
                return currentState == new EnemyState(State_Slow);
            case EnemySimpleState.Restraint:
                return currentState == new EnemyState(State_Restraint);
            case EnemySimpleState.Hide:
                return currentState == new EnemyState(State_Hide);
            default:
                return currentState == null;
        }
    }

    public bool CheckCurrentState(EnemyWanderState state)
    {
        switch (state)
        {
            case EnemyWanderState.Ascending:
                return currentState == new EnemyState(State_Wander_Ascending);
            case EnemyWanderState.Descending:
                return currentState == new EnemyState(State_Wander_Descending);
            case EnemyWanderState.RandomIncludePassed:
                return currentState == new EnemyState(State_Wander_RandomIncludePassed);
            case EnemyWanderState.RandomExcludePassed:
                return currentState == new EnemyState(State_Wander_RandomExcludePassed);
            case EnemyWanderState.RandomNextArea:
                return currentState == new EnemyState(State_Wander_RandomNextArea);
            default:
                return currentState == null;
        }
    }

    public bool CheckCurrentState(EnemyAvoidState state)
    {
        switch (state)
        {
            case EnemyAvoidState.ReverseDirection:
                return currentState == new EnemyState(State_Avoid_ReverseDirection);
            case EnemyAvoidState.AnywayGoFar:
                return currentState == new EnemyState(State_Avoid_AnywayGoFar);
            case EnemyAvoidState.SmartGoFar:
                return currentState == new EnemyState(State_Avoid_SmartGoFar);
            default:
                return currentState == null;
        }
    }

    #endregion

    #region State

    protected void State_Inactive()
    {
    }

    /// <summary>
    /// Re-targets the player every tick, flattened to y = 0.
    /// </summary>
    protected void State_Chase()
    {
        var playerPosition = GetPlayer().transform.position;
        agent.destination = new Vector3(playerPosition.x, 0f, playerPosition.z);
    }

    /// <summary>
    /// Each tick, pushes the agent by the unit vector pointing away from the player.
    /// </summary>
    protected void State_SimpleAvoid()
    {
        var destination = transform.position - GetPlayer().transform.position;
        destination.Normalize();
        agent.Move(destination);
    }

    protected void State_Avoid()
    {
    }

    /// <summary>
    /// The offset's y component is the enemy's current height, not a random value.
    /// </summary>
    protected void State_SimpleWander()
    {
        var destination = new Vector3(Random.Range(-1f, 1f), transform.position.y,
            Random.Range(-1f, 1f));
        agent.Move(destination);
    }

    protected void State_Vibrate()
    {
    }

    protected void State_Slow()
    {
        Speed *= 0.5f;
    }

    /// <summary>
    /// Counts down while carried. In the last 10 seconds the enemy jitters up to 1 unit in x and z
    /// each tick. At zero, the player faints, the enemy returns to its holder (Basic) or the
    /// combined-enemies root, flees, and regains full speed.
    /// </summary>
    protected void State_Restraint()
    {
        remainRecoverTime -= Time.deltaTime;
        if (remainRecoverTime < 10f)
        {
            transform.localPosition = new Vector3(Random.Range(-1f, 1f), underPosition.y, Random.Range(-1f, 1f));
        }

        if (remainRecoverTime < 0f)
        {
            remainRecoverTime = data.recover_time;
            GetPlayer().Faint();
            if (grade == EnemyGrade.Basic)
            {
                transform.SetParent(myHolder.transform);
            }
            else
            {
                transform.SetParent(EnemyManager.Instance.combinedEnemiesRoot);
            }

            SetState(EnemyAvoidState.SmartGoFar);
            Speed = maxSpeed;
        }
    }

    /// <summary>
    /// Pins the destination to the current position, so the enemy stays put.
    /// </summary>
    protected void State_Hide()
    {
        agent.destination = transform.position;
    }

    protected void State_Wander_Ascending()
    {
        // May pass Count or -1; SetNextRouteCoroutine wraps the index.
        Wander_Main(currentRoutePoint + 1);
    }

    protected void State_Wander_Descending()
    {
        Wander_Main(currentRoutePoint - 1);
    }

    protected void State_Wander_RandomNextArea()
    {
        Wander_Main(currentAreaName);
    }

    protected void State_Wander_RandomIncludePassed()
    {
        // Integer Random.Range excludes the upper bound, so the index is always a valid route
        // point.
        Wander_Main(Random.Range(0, MapManager.Instance.wanderingRoutePoints.Count));
    }

    protected void State_Wander_RandomExcludePassed()
    {
    }

    /// <summary>
    /// Arrival means a horizontal squared distance under 5000, about 70.7 units. isArrived makes
    /// this fire once per leg, and the next point is chosen after a 1-second wait.
    /// </summary>
    protected void Wander_Main(int nextRoutePoint)
    {
        var destination = new Vector2(agent.destination.x, agent.destination.z);
        var position = new Vector2(agent.transform.position.x, agent.transform.position.z);
        if (!isArrived)
        {
            if ((destination - position).sqrMagnitude < 5000f)
            {
                isArrived = true;
                onArrived();
                StartCoroutine(SetNextRouteCoroutine(nextRoutePoint));
            }
        }
    }

    /// <summary>
    /// The arrival guide is logged only when the area differs from the one logged last, so circling
    /// inside one room does not repeat it.
    /// </summary>
    protected void Wander_Main(AreaName areaName)
    {
        var destination = new Vector2(agent.destination.x, agent.destination.z);
        var position = new Vector2(agent.transform.position.x, agent.transform.position.z);
        if (!isArrived)
        {
            if ((destination - position).sqrMagnitude < 5000f)
            {
                isArrived = true;
                onArrived();
                if (pastAreaName != currentAreaName)
                {
                    pastAreaName = currentAreaName;
                    GameManager.Instance.GetGuideLog.CreateGuide(currentAreaName, LogMode.Arrive, grade);
                }

                StartCoroutine(SetNextAreaDestinationCoroutine(areaName));
            }
        }
    }

    /// <summary>
    /// Wraps out-of-range indexes: with 5 points, 5 becomes 0 and -1 becomes 4. If the enemy became
    /// inactive during the wait, the leg is abandoned.
    /// </summary>
    protected IEnumerator SetNextRouteCoroutine(int nextroutePoint)
    {
        yield return new WaitForSeconds(1f);
        if (!IsActive)
        {
            yield break;
        }

        var ascending = MapManager.Instance.wanderingRoutePoints.Count <= nextroutePoint;
        var descending = 0 > nextroutePoint;

        if (ascending)
        {
            nextroutePoint = 0;
        }
        else if (descending)
        {
            nextroutePoint = MapManager.Instance.wanderingRoutePoints.Count - 1;
        }

        currentRoutePoint = nextroutePoint;

        agent.destination = MapManager.Instance.wanderingRoutePoints[nextroutePoint];
        isArrived = false;
    }

    /// <summary>
    /// Waits 1 to 5 seconds before choosing a random destination for the next area. A move guide is
    /// logged when destinationAreaName differs from the current area.
    /// </summary>
    protected IEnumerator SetNextAreaDestinationCoroutine(AreaName areaName)
    {
        yield return new WaitForSeconds(Random.Range(1f, 5f));
        if (!IsActive)
        {
            yield break;
        }

        agent.SetDestination(MapManager.Instance.GetNextAreaDestinationInRandom(this, areaName));
        if (currentAreaName != destinationAreaName)
        {
            GameManager.Instance.GetGuideLog.CreateGuide(destinationAreaName, LogMode.Move, grade);
        }

        isArrived = false;
    }

    protected void State_Avoid_ReverseDirection()
    {
    }

    protected void State_Avoid_AnywayGoFar()
    {
    }

    /// <summary>
    /// Runs every tick while fleeing, but the guard starts the coroutine only once.
    /// </summary>
    protected void State_Avoid_SmartGoFar()
    {
        if (currentCoroutine == null)
        {
            currentCoroutine = SmartGoFarCoroutine();
            StartCoroutine(currentCoroutine);
        }
    }

    /// <summary>
    /// While the player is within about 387 units (squared 150000), the destination is re-aimed at
    /// the sensor's best far point every frame. relaxTime counts down only out of range, and it is
    /// not reset when the player comes back. With 7, the default state returns after 7 seconds
    /// spent out of range in total.
    /// </summary>
    protected IEnumerator SmartGoFarCoroutine()
    {
        relaxTime = defaultRelaxTime;
        yield return null;
        while (IsActive)
        {
            while ((GetPlayer().transform.position - transform.position).sqrMagnitude < 150000)
            {
                agent.destination = sensor.GetBestFarPoint();
                yield return null;
            }

            relaxTime -= Time.deltaTime;
            if (relaxTime <= 0f)
            {
                // Changing the state ends the flee; clearing the handle lets the next flee start a
                // new coroutine.
                SetDefaultState();
                StopCoroutine(currentCoroutine);
                currentCoroutine = null;
            }

            yield return null;
        }

        currentCoroutine = null;
    }

    #endregion
    #endregion
}
