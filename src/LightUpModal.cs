/*
 * Fills and shows the row for each light type in the given dictionary, picking the element whose
 * list index equals the type's value; a null dictionary shows nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightUpModal : MonoBehaviour
{
    [SerializeField] private List<LightUpElement> elementList;

    public void SetData(Dictionary<LIGHTTYPE, LightElementData> dic)
    {
        if (null != dic)
        {
            foreach (var type in dic.Keys)
            {
                for (int i = 0; i < (int)LIGHTTYPE.MAX; i++)
                {
                    if ((int)type == i)
                    {
                        elementList[i].SetData(dic[type]);
                        elementList[i].gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
    }
}
