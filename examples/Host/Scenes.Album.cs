using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The album: the exhibition pages (area_id 2 to 6) and the union page, each a row of ten
	/// exhibit slots (a union page holds ten, UserAlbumList), the ticket count, the detail modal
	/// (its hidden panel, the area icons from area_id 2 and the locks of hints 1 to 3), the
	/// exhibition and union tabs and the tutorial's parent.
	/// </summary>
	static partial void Album()
	{
		Add<TutorialManager>("TutorialManager");
		var detail = Add<ObjectDetailModal>("ObjectDetailModal", modal =>
		{
			foreach (Transform child in modal.transform) { if (child.name == "parent") { child.gameObject.SetActive(false); } }
			Set(modal, "areaIconList", Enumerable.Range(2, 6).Select(id => Resources.Load<Sprite>("Texture/Area/" + id)).ToArray());
			Set(modal, "openTipsList", Enumerable.Range(1, 3).Select(i => Child<Transform>(modal, "hintLock" + i).gameObject).ToArray());
		});
		Add<AlbumManager>("AlbumManager", album =>
		{
			var lists = new[] { Pages(album, "exhibition", 5), Pages(album, "union", 1) };
			Set(album, "albumLists", lists.Select(list => list.gameObject).ToList());
			Set(album, "pageLists", lists.ToList());
			Set(album, "detailModal", detail);
			Set(album, "ticket", Child<Ticket>(album, "ticket"));
			// The tabs, wired in the editor: each shows its list from the first page and hides the other.
			foreach (var shown in lists)
			{
				Child<Button>(album, shown.name + "Tab", tab => tab.onClick.AddListener(() =>
				{
					foreach (var list in lists) { list.gameObject.SetActive(list == shown); }
					shown.ResetPage();
				}));
			}
		});

		static PageList Pages(Component album, string name, int count)
		{
			var list = Child<PageList>(album, name);
			var pages = Enumerable.Range(0, count).Select(i =>
			{
				var page = Child<Page>(list, "page" + i);
				Set(page, "charaDataList", Enumerable.Range(0, 10).Select(j => Child<AlbumCharaData>(page, "exhibit" + j)).ToList());
				return page;
			}).ToList();
			Set(list, "pageList", pages);
			Set(list, "buttonShadowList", pages.Select(page => Child<Image>(page, "buttonShadow")).ToList());
			return list;
		}
	}
}
