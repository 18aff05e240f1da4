/*
 * Owns the album's pages, gives each page its index, and hands each page the entries stored under
 * its key. ResetPage puts everything back on the first page. Page.OnPush reads and writes nowPage
 * and gets the list through GetPageLists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PageList : MonoBehaviour
{
	[SerializeField]
	List<Page> pageList;

	[SerializeField]
	List<Button> buttonList;

    [SerializeField]
	List<Image> buttonShadowList;

	public int pageMax;

	public int nowPage;



	public void SetData(Dictionary<int, List<UserAlbumData>> userAlbumDic)
    {
		pageMax = pageList.Count;
		nowPage = 0;

		for (int i = 0; i < pageMax; i++)
		{
			pageList[i].num = i;

			
			// Dictionary keys are offset by 2 from page indices: page 0 takes the entries under
			// key 2 and page 1 those under key 3. A missing or null key leaves that page unfilled.
			if (userAlbumDic.ContainsKey(i + 2) == false)
            {
                continue;
            }

            if (userAlbumDic[i + 2] == null)
            {
				continue;
            }

			pageList[i].SetData(userAlbumDic[i + 2]);
		}
	}

	public List<Page> GetPageLists()
    {
		return pageList;
    }

	public void ResetPage()
    {
		AppDebug.Log("PageReset");
		nowPage = 0;
		
		// pageMax is set in SetData, so if pageMax was never set this loop runs zero times.
		for(int i = 0; i < pageMax; i++)
        {
			pageList[i].gameObject.SetActive(true);
			pageList[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			// Only the first page's button shadow is turned off; buttonShadowList is indexed by
			// page, so it needs at least pageMax entries.
			if(i == 0)
            {
				buttonShadowList[i].enabled = false;
            }
			else
            {
				buttonShadowList[i].enabled = true;
			}
        }
    }
}
