/*
 * Picks, configures and spawns the player prefab that matches the ride and search items recorded
 * in DataInfoManager. Create loads one of eight prefabs, gives it the scene's field light and
 * battery, and instantiates it. The positioned overload also places the clone and disables the
 * scene AudioListener. The current player reference is held separately and changes only through
 * SetPlayer.
 */
using UnityEngine;

/// <summary>
/// プレイヤー全般の管理クラス
/// </summary>
public class PlayerManager : SingletonBehaviour<PlayerManager>
{
    const string prefabPath = "Prefabs/Player/";
    const string noGlassesWalk = "Prefabs/Player/NoGlassesWalkPlayer";
    const string noGlassesSkates = "Prefabs/Player/NoGlassesSkatesPlayer";
    const string noGlassesTransporter = "Prefabs/Player/NoGlassesTransporterPlayer";
    const string noGlassesBear = "Prefabs/Player/NoGlassesBearPlayer";
    const string glassesWalk = "Prefabs/Player/GlassesWalkPlayer";
    const string glassesSkates = "Prefabs/Player/GlassesSkatesPlayer";
    const string glassesTransporter = "Prefabs/Player/GlassesTransporterPlayer";
    const string glassesBear = "Prefabs/Player/GlassesBearPlayer";

    [SerializeField] private AudioListener mainCamera;
    [SerializeField] private Light fieldLight;
    [SerializeField] private Battery battery;
    /// <summary>
    /// This field is set only by SetPlayer; Create returns its clone without storing it here.
    /// </summary>
    private Player player;

    private ItemId usingTransferItemId = ItemId.None;
    private ItemId usingSerchingItemId = ItemId.None;

    
    //現在使用中のプレイヤーを取得
    public Player GetPlayer()
    {
        return player;
    }

    //現在使用中のプレイヤーを設定(ReSpawnManager用)
    public void SetPlayer(Player playerInstance)
    {
        player = playerInstance;
    }

    private void Start()
    {
        // These are cached copies of the item ids. Create reads DataInfoManager directly rather
        // than these fields.
        usingTransferItemId = (ItemId)SingletonBehaviour<DataInfoManager>.Instance.RideItemId;
        usingSerchingItemId = (ItemId)SingletonBehaviour<DataInfoManager>.Instance.SearchItemId;
    }

    public Player Create()
    {
        Player player;

        // Only the Monocle search item selects the glasses prefabs. For example, SearchItemId
        // Monocle with RideItemId Skates loads GlassesSkatesPlayer, while any other search item
        // with the same ride loads NoGlassesSkatesPlayer. A ride id other than None, Skates,
        // Transporter or Bear throws ArgumentOutOfRangeException.
        if (SingletonBehaviour<DataInfoManager>.Instance.SearchItemId != (int)ItemId.Monocle)
        {
            switch ((ItemId)SingletonBehaviour<DataInfoManager>.Instance.RideItemId)
            {
                case ItemId.None:
                    player = Resources.Load<Player>(noGlassesWalk);
                    break;
                case ItemId.Skates:
                    player = Resources.Load<Player>(noGlassesSkates);
                    break;
                case ItemId.Transporter:
                    player = Resources.Load<Player>(noGlassesTransporter);
                    break;
                case ItemId.Bear:
                    player = Resources.Load<Player>(noGlassesBear);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        else
        {
            switch ((ItemId)SingletonBehaviour<DataInfoManager>.Instance.RideItemId)
            {
                case ItemId.None:
                    player = Resources.Load<Player>(glassesWalk);
                    break;
                case ItemId.Skates:
                    player = Resources.Load<Player>(glassesSkates);
                    break;
                case ItemId.Transporter:
                    player = Resources.Load<Player>(glassesTransporter);
                    break;
                case ItemId.Bear:
                    player = Resources.Load<Player>(glassesBear);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        // The light and battery are assigned on the loaded prefab itself, before Instantiate
        // creates the scene object.
        player.GetHandLight().FieldLight = fieldLight;
        player.GetHandLight().Battery = battery;
        
        //instance this player that equip by the status on the other scene
        return Instantiate(player);
    }

    //使用するプレイヤー全般を生成
    public Player Create( Vector3 position)
    {
        Player player = Create();

        player.transform.position = position;
        // The scene's AudioListener is switched off each time a positioned player is spawned.
        mainCamera.enabled = false;

        return player;
    }
}
