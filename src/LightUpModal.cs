using System.Collections.Generic;
using UnityEngine;

public class LightUpModal : MonoBehaviour
{
    [SerializeField] private List<LightUpElement> elementList;

    public void SetData(Dictionary<LIGHTTYPE, LightElementData> dic)
    {
        if (null != dic)
        {
            foreach (var list in dic.Keys)
            {
                for (int i = 0; i < 3; i++)
                {
                    // The dictionary key's numeric value picks the matching element slot; keys
                    // outside 0 to 2 show nothing.
                    if ((int)list == i)
                    {
                        elementList[i].SetData(dic[list]);
                        elementList[i].gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
    }
}
