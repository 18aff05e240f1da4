/*
 * Drives the light upgrade shop list. Each LightElement is bound to a light type and its growth
 * data, and any change it reports reruns TotalSum, which shows the summed price and lets every
 * element check itself against it. OnPush collects the pending upgrades and opens a confirmation
 * modal showing them. If the user's coins cover the cost, confirming sends the purchase. After the
 * reply arrives and user data is refreshed, ResetUp writes the new per-type counts back into the
 * elements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ライトの強化リスト本体
/// </summary>
public class LightUpList : MonoBehaviour
{
    // 合計金額
    [SerializeField] private Text totalPriceText;
    // ライトの強化リスト
    [SerializeField] private List<LightElement> lightUpList;
    [SerializeField] private Transform uiParent;

    private TransitionManager transitionManager;
    private int totalPrice;

    private void Start()
    {
        transitionManager = SingletonBehaviour<TransitionManager>.Instance;
    }

    /// <summary>
    /// Stage情報セット
    /// </summary>
    public void SetData(System.Action callback = null)
    {
        // lightUpList is indexed by LIGHTTYPE value, so it must hold at least MAX entries in type
        // order; a null slot is logged and left unbound.
        for (int i = 0; i < (int)LIGHTTYPE.MAX; i++)
        {
            if (null != lightUpList[i])
            {
                // The callback lets an element's own changes refresh the total.
                lightUpList[i].SetData((LIGHTTYPE)i, SingletonBehaviour<ShopManager>.Instance.GrowupList[i], () =>
                {
                    TotalSum();
                });
            }
            else
            {
                AppDebug.LogError(string.Format("Null:LightUpList[{0}]", i));
            }
        }

        TotalSum();
        callback?.Invoke();
    }

    /// <summary>
    /// 合計金額の合算
    /// </summary>
    private void TotalSum()
    {
        // The total is finished before any LimitCheck, since each element is checked against the
        // sum over all of them; 12345 shows as "12,345 G".
        totalPrice = 0;
        foreach (var lightup in lightUpList)
        {
            totalPrice += lightup.NeedCoin;
        }
        totalPriceText.text = string.Format("{0:#,0} G", totalPrice);

        foreach (var lightup in lightUpList)
        {
            lightup.LimitCheck(totalPrice);
        }
    }

    /// <summary>
    /// ライト強化リストにUp点数があったらそれを取得してdic作成
    /// </summary>
    public Dictionary<LIGHTTYPE, LightElementData> GetPointDic()
    {
        // Returns null, not an empty dictionary, when no element has pending points, and OnPush
        // then does nothing; two elements sharing a Type would make Add throw.
        Dictionary<LIGHTTYPE, LightElementData> dic = null;
        foreach (var lightupList in lightUpList)
        {
            if (lightupList.UpPointCount > 0)
            {
                if (null == dic)
                {
                    dic = new Dictionary<LIGHTTYPE, LightElementData>();
                }

                LightElementData lightElementData = new LightElementData();
                lightElementData.upPoint = lightupList.UpPointCount;
                lightElementData.userPoint = lightupList.Point;
                dic.Add(lightupList.Type, lightElementData);
            }
        }
        return dic;
    }

    /// <summary>
    /// 購入
    /// </summary>
    public void OnPush()
    {
        var dic = GetPointDic();
        if (null != dic)
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
            // 購入確認モーダル呼び出し
            var fb_res = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
            if (null != fb_res)
            {
                var modal = Instantiate(fb_res, uiParent);
                System.Action<Transform> a = (parent) =>
                {
                    var m = Resources.Load<LightUpModal>("Prefabs/UI/Modal/LightUpModal");
                    if (null != fb_res)
                    {
                        var o = Instantiate(m, parent);
                        o.SetData(dic);
                    }
                };
                modal.OpenModal("強化確認", a);

                // lightDic maps each type's int value to its pending points for the request, and
                // the cost is read from the list slot whose index equals that value.
                Dictionary<int, int> lightDic = new Dictionary<int, int>();
                int totalCoin = 0;
                foreach (var d in dic.Keys)
                {
                    lightDic.Add((int)d, dic[d].upPoint);
                    totalCoin += lightUpList[(int)d].NeedCoin;
                }

                // Coins are compared when the modal opens; with enough, the confirm action sends
                // the purchase, otherwise it opens a second modal from the same prefab saying the
                // G is short.
                if (SingletonBehaviour<NetManager>.Instance.userdata.coin >= totalCoin)
                {
                    modal.SetData(
                    string.Empty,
                    () =>
                    {
                        // Connect() before the request and Connect(false) after the user data
                        // refresh bracket the whole exchange; ResetUp runs with the data passed
                        // back by Api.LightStrenghing before the effect modal opens.
                        transitionManager.Connect();
                        AppDebug.LogError(totalCoin);
                        Api.LightStrenghing(lightDic, totalCoin, (data) =>
                       {
                           SingletonBehaviour<ShopManager>.Instance.UserInfo.UserDataUpdate(() =>
                           {
                               ResetUp(data);
                               transitionManager.Connect(false);
                               var ef = Resources.Load<LightUpEffectModal>("Prefabs/UI/Modal/LightUpEffectModal");
                               if (null != ef)
                               {
                                   var o = Instantiate(ef, uiParent);
                                   o.SetData(dic);
                               }
                               //ユーザー情報を更新
                               AppDebug.LogError("<color=yellow>購入完了</color>");
                           });
                       });
                    },
                        () => { modal.OnPushOK(); }
                    );
                }
                else
                {
                    modal.SetData
                    (
                        string.Empty,
                        () =>
                        {
                            AppDebug.LogError("購入不可");
                            var modal2 = Instantiate(fb_res, uiParent);
                            modal2.OpenModal("エラー", null, null, true);
                            modal2.SetData("所持Gが足りません。",null, null, false);
                        },
                            () => { modal.OnPushOK(); }
                    );
                }
            }
        }
    }

    /// <summary>
    /// UIリセット
    /// </summary>
    private void ResetUp(UserLightData data)
    {
        var list = new List<int>();
        // Builds the user's counts in LIGHTTYPE order; the second loop reads list[i] for every
        // element, so the list must hold one element per counted type in that order.
        for (int i = 0; i < (int)LIGHTTYPE.MAX; i++)
        {
            switch ((LIGHTTYPE)i)
            {
                case LIGHTTYPE.BATTERY:
                    list.Add(data.light_battery_count);
                    break;
                case LIGHTTYPE.RANGE:
                    list.Add(data.light_range_count);
                    break;
                case LIGHTTYPE.ANGLE:
                    list.Add(data.light_angle_count);
                    break;
            }
        }

        for (int i = 0; i < lightUpList.Count; i++)
        {
            lightUpList[i].ResetUp(list[i]);
        }

        TotalSum();
    }

    /// <summary>
    /// 強化数をユーザーのライト情報に戻す
    /// </summary>
    public void ResetCountLight()
    {
        ResetUp(SingletonBehaviour<ShopManager>.Instance.UserLight);
        TotalSum();
    }

}

/// <summary>
/// ライトの点数保持データ
/// </summary>
public class LightElementData
{
    /// <summary>
    /// ユーザーが保持しているライトの点数
    /// </summary>
    public int userPoint;
    /// <summary>
    /// アップ予定のライトの点数
    /// </summary>
    public int upPoint;
}
