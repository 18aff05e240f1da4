/*
 * Shows effect elements for the light types present in a dictionary and closes with a vertical
 * shrink. For each key with value i below MAX, SetData fills and activates elementList[i];
 * elements for other types keep their prefab state. Closing scales parent's Y to 0 over 0.2
 * seconds with DOTween, then destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LightUpEffectModal : MonoBehaviour {
    [SerializeField] Button closeButton;
    [SerializeField] Transform parent;
    [SerializeField] List<LightUpEffectElement> elementList;

    void Start() {
        closeButton.onClick.AddListener(() => {
            parent.DOScaleY(0, 0.2f).OnComplete(() => {
                Destroy(gameObject);
            });
        });
    }

    public void SetData(Dictionary<LIGHTTYPE,LightElementData> dic) {
        if (dic != null) {
            foreach (var key in dic.Keys) {
                for(int i=0;i<(int)LIGHTTYPE.MAX; i++) {
                    if(key == (LIGHTTYPE)i) {
                        elementList[i].SetData(dic[key]);
                        elementList[i].gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
    }
}
