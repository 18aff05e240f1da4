/*
 * Moves a NavMeshAgent from joystick callbacks and builds an 8-direction animation name from
 * prefixes chosen by the equipped ride and search items. While moving, it plays a footstep clip at
 * regular intervals. Touching an active enemy makes the player carry it, which widens the agent
 * and the body collider. While carrying, a downward ray ahead that lands on a Box starts
 * PlaceCoroutine, which returns the carried enemy, or one matching element of a combined enemy, to
 * that box. Fainting unhooks movement for a while, drops the carried enemy and lengthens the next
 * faint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Master;
using UnityEngine.SceneManagement;

using VirtualInput;

public class Player : CharacterBase {
    [SerializeField] Joystick joystick;
    SimpleAnimation simpleAnimation;

    [SerializeField] RotateWarningLight rotateWarningLight;
    [SerializeField] Compass compass;
    [SerializeField] FaintEffect faintEffect;
    [SerializeField] HandLight handLight;
    [SerializeField] GameObject miniMapObject;

    [SerializeField] Transform carryPositionTransform;

    /// <summary>
    /// SEとBGM用 AudioSourceコンポーネント
    /// </summary>
    [SerializeField] AudioSource playerAudio;

    /// <summary>
    /// 各アイテム用AudioClip
    /// </summary>
    [SerializeField] AudioClip playerClip;


    /* Raycast関連 */
    Ray ray;
    Vector3 rayOriginPoint;
    /// <summary>
    /// Move fills this hit, and PlaceCoroutine reads it when it starts, so the box checked is the
    /// one found by the latest ray.
    /// </summary>
    RaycastHit hit;
    bool isHit;

    /* 気絶関連 */
    /// <summary>
    /// 気絶状態のとき羽化する時間
    /// </summary>
    [SerializeField] float faintTime;

    /// <summary>
    /// 気絶状態から羽化するまでの時間
    /// </summary>
    float remainFaintTime;

    /* コルーチン */
    IEnumerator placeCoroutine;

    Animator getBatteryAnim;

    public HandLight GetHandLight() {
        return handLight;
    }

    [SerializeField] EnemyBase carriedEnemy;
    /// <summary>
    /// 再生しているアニメ―ションへのパス
    /// </summary>
    string animationPath;

    /// <summary>
    /// 運んでいるアニメーションへのパス
    /// </summary>
    string carryAnimationPath;

    /// <summary>
    /// 歩いているアニメーションへのパス
    /// </summary>
    string walkAnimationPath;

    /// <summary>
    /// 気絶アニメーションへのパス
    /// </summary>
    string faintAnimationPath;

    [SerializeField] UserData data;

    /// <summary>
    /// Holds the seconds of movement since the last footstep sound.
    /// </summary>
    float counter;

    public Transform CarryPositionTransform => carryPositionTransform;

    /// <summary>
    /// 現在のプレイヤーアニメーションを変更する
    /// </summary>
    void InitializePlayerAnimation() {
        // Each path is a prefix that Move completes with a direction suffix, so "Walk@" plus "Up"
        // gives "Walk@Up". The Monocle search item swaps in the Glasses variants. Any ride id
        // other than the four handled ones throws.
        simpleAnimation = GetComponent<SimpleAnimation>();
        if (SingletonBehaviour<DataInfoManager>.Instance.SearchItemId != (int) ItemId.Monocle) {
            switch ((ItemId) SingletonBehaviour<DataInfoManager>.Instance.RideItemId) {
                case ItemId.None:
                    walkAnimationPath = "Walk@";
                    carryAnimationPath = "WalkCarry@";
                    faintAnimationPath = "Walk@Faint";
                    break;
                case ItemId.Skates:
                    walkAnimationPath = "Skates@";
                    carryAnimationPath = "SkatesCarry@";
                    faintAnimationPath = "Skates@Faint";
                    break;
                case ItemId.Transporter:
                    walkAnimationPath = "Transporter@";
                    carryAnimationPath = "TransporterCarry@";
                    faintAnimationPath = "Transporter@Faint";
                    break;
                case ItemId.Bear:
                    walkAnimationPath = "Bear@";
                    carryAnimationPath = "BearCarry@";
                    faintAnimationPath = "Bear@Faint";
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
        else {
            switch ((ItemId) SingletonBehaviour<DataInfoManager>.Instance.RideItemId) {
                case ItemId.None:
                    walkAnimationPath = "WalkGlasses@";
                    carryAnimationPath = "WalkCarryGlasses@";
                    faintAnimationPath = "WalkGlasses@Faint";
                    break;
                case ItemId.Skates:
                    walkAnimationPath = "SkatesGlasses@";
                    carryAnimationPath = "SkatesCarryGlasses@";
                    faintAnimationPath = "SkatesGlasses@Faint";
                    break;
                case ItemId.Transporter:
                    walkAnimationPath = "TransporterGlasses@";
                    carryAnimationPath = "TransporterCarryGlasses@";
                    faintAnimationPath = "TransporterGlasses@Faint";
                    break;
                case ItemId.Bear:
                    walkAnimationPath = "BearGlasses@";
                    carryAnimationPath = "BearCarryGlasses@";
                    faintAnimationPath = "BearGlasses@Faint";
                    // InitializeItemEffect runs later and first turns this light off, then turns
                    // it back on for Bear, so its final state is decided there.
                    rotateWarningLight.gameObject.SetActive(true);
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }

    public float FaintTime {
        set => faintTime = value;
        get => faintTime;
    }
    
    [SerializeField] AnimationEvent surpriseIcon;
    public AnimationEvent SurpriseIcon => surpriseIcon;

    public EnemyBase CarriedEnemy {
        set {
            carriedEnemy = value;
            if (carriedEnemy) {
                // Carrying switches the agent to NavMesh settings index 1 with radius 35, and
                // dropping goes back to index 0 with radius 15. The box collider's sides become
                // radius * 2 + 5, which is 75 while carrying and 35 otherwise.
                agent.agentTypeID = NavMesh.GetSettingsByIndex(1).agentTypeID;
                agent.radius = 35;
            }
            else {
                agent.agentTypeID = NavMesh.GetSettingsByIndex(0).agentTypeID;
                agent.radius = 15;
            }
            float colliderOffsetSize = agent.radius * 2 + 5;
            var bc = bodyColliders[0] as BoxCollider;
            bc.size = new Vector3(colliderOffsetSize, agent.height, colliderOffsetSize);
        }
        
        get => carriedEnemy;
    }

    void OnEnable() {
        CheckControllerReferenceMissing();

        // Move runs every frame the stick is held, and StopMove runs on release.
        joystick.onJoystick += Move;
        joystick.onJoystickUp += StopMove;
    }

    void OnDisable() {
        if (joystick.onJoystick != null) {
            joystick.onJoystick -= Move;
        }

        if (joystick.onJoystickUp != null) {
            joystick.onJoystickUp -= StopMove;
        }
    }

    protected override void Awake() {
        base.Awake();
        // Registering in Awake lets other objects, such as EnemySensor, find the player through
        // PlayerManager.
        SingletonBehaviour<PlayerManager>.Instance.SetPlayer(this);
    }


    IEnumerator Start() {
        base.Start();
        // Setting enabled to false fires OnDisable, which unhooks the joystick. Movement therefore
        // cannot run until the animation paths and item effects are set. Setting enabled back to
        // true at the end fires OnEnable, which hooks it again.
        enabled = false;

        // Needs an object named "ReserveBattery" with an Animator in the scene, because battery
        // pickups play its animation.
        getBatteryAnim = GameObject.Find("ReserveBattery").GetComponent<Animator>();

        remainFaintTime = faintTime;
        InitializePlayerAnimation();
        yield return null;
        // Runs one frame after the animation setup.
        InitializeItemEffect();

        enabled = true;
    }

    void InitializeItemEffect() {
        rotateWarningLight.gameObject.SetActive(false);
        compass.gameObject.SetActive(false);

        // Default shadow size and offset, which the Bear case below overrides.
        shadow.transform.localScale = new Vector3(15, 15, 15);
        shadow.transform.localPosition = new Vector3(0.0f, -23.0f, 0.0f);

        if (SingletonBehaviour<DataInfoManager>.Instance.RideItemId != (int) ItemId.None) {
            int rideItemId = SingletonBehaviour<DataInfoManager>.Instance.RideItemId;

            // The ride item's stored value is added to Speed once. For example, a value of 20 on a
            // Speed of 100 gives 120.
            int itemSpeed = SavableSingletonBase<ItemsData>.Instance.GetItemdata(rideItemId).value;
            
            Speed += itemSpeed;
        }

        // Search item ids other than None, Compass and Monocle throw.
        switch ((ItemId) SingletonBehaviour<DataInfoManager>.Instance.SearchItemId) {
            case ItemId.None:
                break;
            case ItemId.Compass:
                compass.gameObject.SetActive(true);
                break;
            case ItemId.Monocle:
                break;
            default: throw new ArgumentOutOfRangeException();
        }

        /* 騎乗アイテム */
        switch ((ItemId) SingletonBehaviour<DataInfoManager>.Instance.RideItemId) {
            case ItemId.Skates:
                break;
            case ItemId.Transporter:
                break;
            case ItemId.None:
                break;
            case ItemId.Bear:
                rotateWarningLight.gameObject.SetActive(true);

                shadow.transform.localPosition = new Vector3(0.0f, -13, 0.0f);
                shadow.transform.localScale = new Vector3(40f, 40f, 40f);
                break;
        }

        /* 騎乗アイテム */
        switch ((ItemId) SingletonBehaviour<DataInfoManager>.Instance.RideItemId) {
            case ItemId.None:
                // Picks the footstep clip for the ride item. An id with no case here keeps the
                // inspector clip.
                playerClip = SingletonBehaviour<AudioManager>.Instance.GetAudioClip("se_inGame_moveWalk");
                break;
            case ItemId.Skates:
                playerClip = SingletonBehaviour<AudioManager>.Instance.GetAudioClip("se_inGame_moveSkates");
                break;
            case ItemId.Transporter:
                playerClip = SingletonBehaviour<AudioManager>.Instance.GetAudioClip("se_inGame_moveTransporter");
                break;
            case ItemId.Bear:
                playerClip = SingletonBehaviour<AudioManager>.Instance.GetAudioClip("se_inGame_moveBear");
                break;
        }

        playerAudio.clip = playerClip;
        // The SE volume is read only here, at startup.
        playerAudio.volume = SingletonBehaviour<AudioManager>.Instance.GetValumeSE();
    }

    /// <summary>
    ///  ジョイスティック参照がされていない場合、取得をする
    /// </summary>
    void CheckControllerReferenceMissing() {
        joystick = joystick ? joystick : Joystick.GetJoystick();
    }

    void Move(Vector2 axisRaw) {
        // The raw axis goes to agent.Move before normalising, so half a stick tilt moves at half
        // speed. The normalised direction is then used for the minimap arrow and for the ray
        // ahead.
        direction = new Vector3(axisRaw.x, 0.0f, axisRaw.y);

        agent.Move(direction * Speed * Time.deltaTime);

        direction.Normalize();

        // Turns the minimap object toward the point behind the player, opposite to the way it
        // moves.
        miniMapObject.transform.LookAt(transform.position - direction, transform.up);

        animationPath = string.Empty;
        if (carriedEnemy) {
            animationPath += carryAnimationPath;
        } else {
            animationPath += walkAnimationPath;
        }

        // For ZERO nothing is appended, so the bare prefix, such as "Walk@", is played.
        switch (joystick.Get8DirectionEnum()) {
            case Direction2D.ZERO:
                break;
            case Direction2D.UP:
                animationPath += "Up";
                break;
            case Direction2D.DOWN:
                animationPath += "Down";
                break;
            case Direction2D.LEFT:
                animationPath += "Left";
                break;
            case Direction2D.LEFT_DOWN:
                animationPath += "LeftDown";
                break;
            case Direction2D.LEFT_UP:
                animationPath += "LeftUp";
                break;
            case Direction2D.RIGHT:
                animationPath += "Right";
                break;
            case Direction2D.RIGHT_DOWN:
                animationPath += "RightDown";
                break;
            case Direction2D.RIGHT_UP:
                animationPath += "RightUp";
                break;
            default: throw new ArgumentOutOfRangeException();
        }


        PlayAnimation();

        // Casts 10 units straight down from a point 50 units ahead of the player.
        rayOriginPoint = transform.position + (direction * 50);
        ray = new Ray(rayOriginPoint, Vector3.down * 10);

        isHit = Physics.Raycast(ray, out hit, 10f);

        if (isHit && hit.transform.CompareTag("Box") && hit.distance < 40) {
            // Only one PlaceCoroutine runs at a time, because every exit of that coroutine clears
            // placeCoroutine so a later Move can start another.
            if (placeCoroutine == null) {
                StartCoroutine(placeCoroutine = PlaceCoroutine());
            }
        }
        animator.enabled = true;
        
        // The counter grows by deltaTime until it reaches 0.3 and then plays once. At 60 fps that
        // means a footstep about every 19 moving frames.
        if (counter >= 0.3f) {
            playerAudio.Play();
            counter = 0;
        }
        else {
            counter += Time.deltaTime;
        }
    }

    /// <summary>
    /// 移動しているときに箱と敵が被っていたら収める
    /// </summary>
    /// <returns></returns>
    IEnumerator PlaceCoroutine() {
        // With nothing carried, or no Box component on the hit, the coroutine ends at once.
        if (!carriedEnemy) {
            placeCoroutine = null;
            yield break;
        }

        var box = hit.transform.GetComponent<Box>();

        if (!box) {
            placeCoroutine = null;
            yield break;
        }

        // A Basic enemy is returned only to a box whose holder has the same enemy_id. Setting
        // CarriedEnemy to null then restores the small agent and collider.
        if (carriedEnemy.Grade == EnemyBase.EnemyGrade.Basic) {
            if (carriedEnemy.Data.enemy_id != box.MyHolder.Data.enemy_id) {
                placeCoroutine = null;
                yield break;
            }

            carriedEnemy.SetEnemyActive(false);

            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_return");
            // Puts the footstep clip back in place of the carry clip set on pickup.
            playerAudio.clip = playerClip;
            SingletonBehaviour<GameManager>.Instance.SetEnemyCount();

            var boxPosition = box.transform.position;

            SingletonBehaviour<EffectManager>.Instance.Effect(
                EffectName.ObjectSetEffect, new Vector3(boxPosition.x, 30, boxPosition.z));

            SingletonBehaviour<EffectManager>.Instance.Effect(
                EffectName.ObjectClearEffect, carriedEnemy.transform.position + carriedEnemy.UnderPosition);
            CarriedEnemy = null;
        } else {
            // The first element whose id matches the box is put back. Every path after a match
            // ends in yield break, so removing it from ElementEnemies does not continue the
            // foreach.
            foreach (var elementEnemy in carriedEnemy.ElementEnemies) {
                if (elementEnemy.Data.enemy_id != box.MyHolder.Data.enemy_id) {
                    continue;
                }

                elementEnemy.gameObject.SetActive(true);
                elementEnemy.transform.SetParent(elementEnemy.MyHolder.transform);

                elementEnemy.SetEnemyActive(false);

                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_return");
                SingletonBehaviour<GameManager>.Instance.SetEnemyCount();
                
                carriedEnemy.ElementEnemies.Remove(elementEnemy);
                var boxPosition = box.transform.position;

                SingletonBehaviour<EffectManager>.Instance.Effect(
                    EffectName.ObjectSetEffect, new Vector3(boxPosition.x, 30, boxPosition.z));

                var placedEnemy = box.MyHolder.Pair.Enemy;
                SingletonBehaviour<EffectManager>.Instance.Effect(
                    EffectName.ObjectClearEffect, placedEnemy.transform.position + placedEnemy.UnderPosition);

                // With one element left, that element replaces the combined enemy. It is moved
                // under combinedEnemiesRoot before the combined object is destroyed, so it does
                // not go down with it. The frame waits let the destroy take effect before it is
                // reparented and carried.
                if (carriedEnemy.ElementEnemies.Count == 1) {
                    var restEnemy = carriedEnemy.ElementEnemies[0];
                    restEnemy.transform.SetParent(SingletonBehaviour<EnemyManager>.Instance.combinedEnemiesRoot);
                    yield return null;
                    Destroy(carriedEnemy.gameObject);
                    yield return null;
                    restEnemy.transform.SetParent(restEnemy.MyHolder.transform);
                    restEnemy.SetState(EnemyBase.EnemySimpleState.Restraint);
                    CarriedEnemy = restEnemy;
                    carriedEnemy.gameObject.SetActive(true);
                }
                else {
                    // With more elements left, the first two are combined into a new enemy through
                    // CombineStage, and the player carries that instead.
                    var stage = new CombineStage(
                        carriedEnemy.ElementEnemies[0],
                        carriedEnemy.ElementEnemies[1]);
                    var combinedEnemy = stage.Combine();
                    yield return null;
                    Destroy(CarriedEnemy.gameObject);
                    yield return null;
                    combinedEnemy.SetState(EnemyBase.EnemySimpleState.Restraint);
                    CarriedEnemy = combinedEnemy;
                    carriedEnemy.gameObject.SetActive(true);
                    yield return null;
                }

                placeCoroutine = null;
                yield break;
            }
        }
        // Reached when no element matched the box.
        placeCoroutine = null;
    }

    public void Faint() {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_down");
        playerAudio.clip = playerClip;
        StartCoroutine(OnFaint());
    }

    IEnumerator OnFaint() {
        remainFaintTime = faintTime;

        faintEffect.gameObject.SetActive(true);

        simpleAnimation.Play(faintAnimationPath);

        if (joystick == null) {
            CheckControllerReferenceMissing();
        }

        // Only Move is unhooked, so StopMove keeps running while fainted.
        joystick.onJoystick -= Move;

        // Counts down faintTime in scaled frame time.
        while (remainFaintTime > 0) {
            remainFaintTime -= Time.deltaTime;
            yield return null;
        }

        remainFaintTime = 0;

        // Waking up drops the carried enemy and restores the normal agent size.
        CarriedEnemy = null;

        joystick.onJoystick += Move;

        faintEffect.gameObject.SetActive(false);

        simpleAnimation.Play(walkAnimationPath+"Down");

        // Each faint lasts 10% longer than the last. For example, 3 seconds becomes 3.3, then
        // 3.63.
        faintTime *= 1.1f;
    }

    void StopMove(Vector2 axisRaw) {
    }


    void StopAnimation() {
        // Leaves the animator running only while the stick is held.
        animator.enabled = (joystick.GetJoystickStay());
    }

    protected void OnTriggerEnter(Collider other) {
        CheckEnemyTrigger(other);
        CheckBatteryTrigger(other);
    }

    void CheckBatteryTrigger(Collider other) {
        if (!other.CompareTag("Battery")) {
            return;
        }

        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_batteryGet");
        getBatteryAnim.Play("anim_GetReserveEffect");
        Destroy(other.gameObject);

        // With a dead battery, the pickup recharges by 1 and also makes the light usable again,
        // starting switched off. Otherwise it only adds 1.
        if (handLight.Battery.IsDiedBattery) {
            handLight.Battery.UpdateBattery(1);
            handLight.Interactable = true;
            handLight.IsOn = false;
            handLight.SetSwitchableObjectActive(false);
            handLight.Battery.CheckBattery();
        }
        else {
            handLight.Battery.UpdateBattery(1);
        }
    }

    void CheckEnemyTrigger(Collider other) {
        // A second enemy cannot be picked up while one is carried.
        if (carriedEnemy || !other.CompareTag("Enemy")) {
            return;
        }

        EnemyBase enemy = other.transform.GetComponent<EnemyBase>();

        if (!enemy || !enemy.IsActive) {
            return;
        }

        CarriedEnemy = enemy;
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_get");

        // Switches the footstep sound to the carry clip until the enemy is placed or the player
        // faints.
        playerAudio.clip = SingletonBehaviour<AudioManager>.Instance.GetAudioClip("se_inGame_moveBogie");

        simpleAnimation.Play(carryAnimationPath+"Down");
        enemy.SetState(EnemyBase.EnemySimpleState.Restraint);
        SingletonBehaviour<EffectManager>.Instance.Effect(
            EffectName.ObjectGetEffect, carryPositionTransform.position, parent: CarryPositionTransform);
    }

    public void SetUseItem(ItemId transferItemId = ItemId.None, ItemId serchingItemId = ItemId.None) {
    }
    
    void PlayAnimation() {
        simpleAnimation.Play(animationPath);
    }

    void PlayAnimationDefault() {
        simpleAnimation.Play(walkAnimationPath+"Down");
    }

    void OnDestroy() {
        // Destroys every child object together with the player.
        foreach (Transform child in transform) {
            Destroy(child.gameObject);
        }
    }
}
