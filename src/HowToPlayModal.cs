/*
 * Lists how-to-play topics as HowToPlayElement rows. SetData creates one row for each
 * Tutorial_Type value from 1 up to but not including Num. Each row's label comes from
 * tutorialNameList at the same index. The marathon topic is skipped while the user hasn't opened
 * marathon. OpenModal also resets the scroll to the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayModal : ModalController {
    [SerializeField] Transform ui_parent;
    [SerializeField] ScrollRect rect;

    /// <summary>
    /// Indexed by Tutorial_Type value, so the order must match the enum; index 0 is never read
    /// because the loop starts at 1.
    /// </summary>
    readonly string[] tutorialNameList = new string[] {
        "null",
        " ゲーム",
        "ホーム",
        "ショップ",
        "図鑑",
        "マラソン"
    };

    public override void OpenModal(string name, System.Action<Transform> callback, System.Action endCallback, bool useButton, ScrollType scrollType = ScrollType.Vertical) {
        base.OpenModal(name, callback, endCallback, useButton, scrollType);
        SetDefaultScroll();
    }

    /// <summary>
    /// parent is where the rows open slide modals, and it is separate from ui_parent, which holds
    /// the rows themselves.
    /// </summary>
    public void SetData(Transform parent) {
        for (int i = 1; i < (int)Tutorial_Type.Num; i++) {
            if(i == (int)Tutorial_Type.MARATHON && !NetManager.Instance.userdata.open_marathon) { continue; }
            HowToPlayElement prefab = Resources.Load<HowToPlayElement>("Prefabs/Item/Other/HowToPlayElement");
            if (prefab!=null) {
                 var element = Instantiate(prefab, ui_parent);
                element.SetData((Tutorial_Type)i, tutorialNameList[i], parent);
            }
        }
          
    }

    public void SetDefaultScroll() {
        rect.verticalNormalizedPosition = 1;
    }

}
