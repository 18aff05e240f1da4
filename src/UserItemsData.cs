/*
 * Reconciles the player's item list with the item master data and exposes it keyed by item id.
 * CompList adds an entry for each master item that is missing, marked locked when its open stage
 * is beyond the player's. It also sets the count of type-0 items from the battery value in
 * NetManager's user data, then reorders the list by open stage. GetUserItemDic runs CompList first
 * on every call. LightData is a separate serializable set of light range, angle and battery
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using Master;

/// <summary>
/// ユーザーの所持しているアイテムのリスト・マスターデータの読み込み用
/// </summary>
[System.Serializable]
public class LightData
{
    public int light_range;
    public int light_angle;
    public int light_battery;

    public override string ToString()
    {
        return $"range:{light_range},angle:{light_angle},battery:{light_battery}";
    }
}

[System.Serializable]
public class UserItemsData
{
    [UnityEngine.SerializeField] public List<UserItemData> userItemList;

    public Dictionary<int, UserItemData> GetUserItemDic()
    {
        this.CompList();
        // ToDictionary throws ArgumentException if two entries share an item id. An entry whose id
        // is missing from the master has a null item_data, which makes this line throw.
        return userItemList.ToDictionary(item => item.item_data.item_id, item => item);
    }

    public void CompList()
    {
        // マスターデータの比較　＆　アイテムデータ数の比較
        var itemMaster = ItemsData.Instance.itemDataList;
        for (int i = 0; i < itemMaster.Count; i++)
        {
            if (!userItemList.Exists(x => x.item_data.item_id == itemMaster[i].item_id))
            {
                userItemList.Add(new UserItemData(itemMaster[i].item_id, CheckLock(itemMaster[i].open_stage, NetManager.Instance.userdata.open_stage)));
            }

            // Uses the master loop's position as an index into the user list, so the entry checked
            // here is the i-th stored entry, not necessarily the master item of this iteration.
            if (userItemList[i].item_data.item_type == 0)
            {
                userItemList[i].count = NetManager.Instance.userdata.battery;
            }
        }

        userItemList = userItemList.OrderBy(x => x.item_data.open_stage).ToList();
    }

    /// <summary>
    /// An item is locked only when its open stage is strictly beyond the player's; for example,
    /// item stage 3 is unlocked for a player at stage 3 and locked for one at stage 2.
    /// </summary>
    private bool CheckLock(int itemOpenStage , int userOpenStage)
    {
        if (itemOpenStage <= userOpenStage)return false;
        else return true;
    }
}

[System.Serializable]
public class UserItemData
{
    [UnityEngine.SerializeField] private int item_id;
    public int count;

    public bool isLock;

    /// <summary>
    /// New entries start with a count of 0.
    /// </summary>
    public UserItemData(int id ,bool isLock)
    {
        item_id = id;
        count = 0;
        this.isLock = isLock;
    }

    /// <summary>
    /// Looked up in the master on every read, not cached.
    /// </summary>
    public ItemData item_data => ItemsData.Instance.GetItemdata(this.item_id);

    public override string ToString()
    {
        return $"itemdata:({this.item_data.ToString()}),count:{this.count}";
    }
}
