/*
 * Shows one enemy entry in a result album: SetData takes the area from the thousands digit of the
 * enemy id to pick the icon and background sprites, shows or hides the new badge, and fetches the
 * character icon from ResultManager, while SetDetailModal later opens the detail view for the
 * stored id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultAlbumElement : MonoBehaviour
{
	//アルバムの色変更用
	[SerializeField]
	private List<Sprite> areaIconList;
	[SerializeField]
	private Image areaIcon;
	[SerializeField]
	private List<Sprite> areaBgList;
	[SerializeField]
	private Image areaBg;

	[SerializeField]
	private Image newImage;
	[SerializeField]
	private Image charaImage;
	private Sprite elementImage;

	/// <summary>
	/// 展示のExcelにある区画欄の数字と上の2をたすとこのEnum系になる
	/// </summary>
	public enum Area
	{
		Egypt = 2,
		Japan,
		West,
		Natural,
		Art,
		Union
	}

	private int id = 2101;

	public void SetData(string enemyId, object isNew)
	{
		id = int.Parse(enemyId);
		// Example: "2101" gives 2101 / 1000 = 2 and index 0, the first sprite in each list (Egypt
		// = 2); a 7xxx id gives index 5 (Union). Both sprite lists need an entry at every index
		// that occurs, or the indexing throws.
		int areaNum = int.Parse(enemyId)/1000;
		int i = areaNum -2;
		areaIcon.sprite = areaIconList[i];
		areaBg.sprite = areaBgList[i];
		// Convert.ToBoolean accepts a bool, a number (nonzero is true) or a "True"/"False" string,
		// and gives false for null.
		newImage.enabled = Convert.ToBoolean(isNew);
		charaImage.sprite = SingletonBehaviour<ResultManager>.Instance.GetIconSprite(enemyId);
	}

	public void SetDetailModal()
	{
		SingletonBehaviour<ResultManager>.Instance.OpenDetail(SavableSingletonBase<Master.EnemysAlbum>.Instance.GetEnemyAlbumDataByEnemyID(id));
	}
}
