/*
 * A saveable singleton of item master rows with a lookup by id. Unlike the enemy lookups, this
 * lookup returns null instead of throwing when the id is missing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Master
{
    [System.Serializable]
    public class ItemsData : SavableSingletonBase<ItemsData>
    {
        [UnityEngine.SerializeField] private List<ItemData> m_itemList = new List<ItemData>();

        public List<ItemData> itemDataList => m_itemList;

        public ItemData GetItemdata(int itemId)
        {
            return itemDataList.FirstOrDefault(x => x.item_id == itemId);
        }
    }
}

/// <summary>
/// One item master row. UserItemsData compares open_stage against the player's open stage to decide
/// whether the item starts locked.
/// </summary>
[System.Serializable]
public class ItemData
{
    public int item_id;
    public int item_type;
    public int open_stage;
    public int value;
    public string name;
    public int price;
    public string text;
    public string path;

    public override string ToString()
    {
        return $"id:{item_id},type{item_type},value:{value},name:{name},price:{price},text:{text}";
    }
}
