/*
 * Represents one album page. SetData fills its character slots from a list of entries, and OnPush
 * turns pages by scaling them. Pages before the chosen one are squashed to zero width, and pages
 * from the chosen one up to the old open page are scaled back to full size. PageList.nowPage
 * tracks which page is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class Page : MonoBehaviour
{
	public int num;

	public Button button;

	[SerializeField]
    List<AlbumCharaData> charaDataList;
	


	public void SetData(List<UserAlbumData> userAlbumList)
    {
		if (charaDataList != null)
        {
			if(userAlbumList != null)
            {
				for(int i = 0; i < userAlbumList.Count; i++)
                {
					// Entries beyond the number of slots are skipped, so a page with 6 slots shows
					// only the first 6 of 8 entries.
					if (charaDataList.Count < i + 1)
					{
						continue;
					}
					AppDebug.Log(userAlbumList[i].ToString());
					charaDataList[i].SetData(userAlbumList[i]);
                }
            }
        }
    }

	public void OnPush(PageList pageList)
	{
		if(pageList.nowPage != num)
        {
			SingletonBehaviour<AudioManager>.Instance.PlaySE("se_album_page");
			List<Page> list = pageList.GetPageLists();

			// Going back from page 3 to page 1 restores pages 1 and 2 to full scale; going forward
			// from page 1 to page 3 squashes pages 0, 1 and 2.
			if (pageList.nowPage > num)
            {
				for(int i = num; i < pageList.nowPage; i++)
                {
					list[i].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1.0f).OnComplete(() =>
                    {
                    });
                }
				// nowPage changes at once, while the one-second tweens are still running.
				pageList.nowPage = num;
			}
			else
            {
				for(int i = 0; i < num; i++)
                {
					list[i].transform.DOScale(new Vector3(0.0f, 0.98f, 1.0f), 1.0f).OnComplete(() =>
                    {
                    });
                }

				pageList.nowPage = num;
            }
        }
    }
}
