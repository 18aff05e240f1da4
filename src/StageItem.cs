/*
 * Selectable item card. SetData sorts a user item into one of three label states. A locked item
 * gets Lock: a darkened image, a lock marker and a disabled toggle. An item with a positive count
 * gets Have and shows the count. Otherwise it gets Buy and shows the price, disabling the toggle
 * when the price exceeds the user's coins. OnPush flips useToggle and passes the item to the
 * stored callback, and ChageTextColor recolours the count or price for the toggle state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageItem : MonoBehaviour {
    //toggle
    public Toggle useToggle;
    ItemData itemData;

    [SerializeField] Image itemImage;
    /// <summary>
    /// Indexed by (int)labelType, so it needs one entry for each LabelType value.
    /// </summary>
    [SerializeField] GameObject[] labelList;
    [SerializeField] Text haveCountText;
    /// <summary>
    /// new int() is 0.
    /// </summary>
    int haveCount = new int();
    [SerializeField] Text price;
    [SerializeField] GameObject isLock;
    public Image notHave;
    [SerializeField] Image isOnImage;
    /// <summary>
    /// Indexed by labelType only for Have and Buy; Lock never reads it.
    /// </summary>
    [SerializeField] Sprite[] isOnImageList;

    bool isOnOld;

    /// <summary>
    /// Stays Lock until SetData picks a state.
    /// </summary>
    LabelType labelType = LabelType.Lock;
    Action<ItemData> onPushCallback = null;

    public ItemData GetItemData {
        get { return itemData; }
    }

    public LabelType GetLabelType {
        get { return labelType; }
    }

    /// <summary> 情報を反映する </summary>
    public void SetData(UserItemData userItemData, Action<ItemData> callback) {
        itemData = userItemData.item_data;

        // An item_id of 0 skips loading, so the image keeps its prefab sprite.
        if (itemData.item_id != 0) {
            //取得した画像をはめ込む
            ResourceContainer.GetSprite("Texture/Item/", itemData.item_id.ToString(), (Sprite s) => {
                if (s != null) {
                    itemImage.sprite = s;
                }
            }, true, false);
        }

        if (!userItemData.isLock) {
            if (userItemData.count > 0) {
                //持ってる時
                labelType = LabelType.Have;
                haveCount = userItemData.count;

                haveCountText.text = string.Format("{0}個", haveCount);

            } else {
                labelType = LabelType.Buy;
                // Only a strictly greater price disables the card: with 500 coins, a price of 500
                // stays selectable and 501 does not.
                if (itemData.price > NetManager.Instance.userdata.coin) {
                    notHave.gameObject.SetActive(true);
                    useToggle.interactable = false;
                }
                // The "#,0" format groups thousands, so a price of 12000 shows as "12,000 G" with
                // the current culture's separator.
                price.text = string.Format("{0:#,0} G", itemData.price);
            }
        } else {
            //ロックされてる時
            labelType = LabelType.Lock;
            // A black tint reduces the item image to a silhouette.
            itemImage.color = new Color(0, 0, 0);
            notHave.gameObject.SetActive(true);
            isLock.SetActive(true);
            useToggle.interactable = false;
        }

        if (labelType != LabelType.Lock) {
            isOnImage.sprite = isOnImageList[(int)labelType];
        }

        //ラベル表示
        labelList[(int)labelType].SetActive(true);

        isOnOld = useToggle.isOn;

        // A null callback leaves any previously stored callback in place.
        if (callback != null) {
            onPushCallback = callback;
        }
    }

    /// <summary> OnObjectClick </summary>
    public void OnPush() {
        //ボタン音が鳴る
        AudioManager.Instance.PlaySE("se_button_4");

        // Setting isOn raises the toggle's onValueChanged event, so listeners react before the
        // callback below runs.
        if (useToggle.isOn) {
            //もしTrueだったら,Falseを代入する
            useToggle.isOn = false;
        } else {
            //もしFalseだったらTrueを代入する
            useToggle.isOn = true;
        }


        // The callback receives the item after the toggle has already been flipped.
        if (onPushCallback != null) {
            onPushCallback(itemData);
        }
        else {
            AppDebug.LogError("NullCallback:SetData");
        }
    }

    public void ChageTextColor() {
        // When off, the count or price text is white; when on, the count turns green and the price
        // orange. A Lock card changes neither.
        if (!useToggle.isOn) {
            switch (labelType) {
                case LabelType.Have:
                    haveCountText.color = new Color(1, 1, 1, 1);
                break;
                case LabelType.Buy:
                    price.color = new Color(1, 1, 1, 1);
                break;
            }
        } else {
            switch (labelType) {
                case LabelType.Have:
                    haveCountText.color = new Color(0.23137255f, 0.81960785f, 0.53333336f, 1);
                break;
                case LabelType.Buy:
                    price.color = new Color(0.96862745f, 0.70980394f, 0.17254902f, 1);
                break;
            }
        }
    }
}
