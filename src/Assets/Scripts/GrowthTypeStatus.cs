/*
 * Loads the growth-type table from a Resources asset on Awake and copies each row of its first
 * sheet into a list. GetData answers lookups by growth type from that list, so it only has data
 * once Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GrowthTypeStatus : MonoBehaviour
{

	Entity_GrowthTypeData growthTypeData;
	private List<GrowthTypeData> listGrowthType = new List<GrowthTypeData>();

	private string data_file = "Data/GrowthTypeData";

	private void GetExcelData()
	{
		growthTypeData = Resources.Load(data_file) as Entity_GrowthTypeData;
		if (growthTypeData == null)
		{
			Debug.Log("Excel Data Read Error!");
			return;
		}
	}
	// Use this for initialization
	void Awake()
	{
		GetExcelData();

		// Only sheets[0] is read, and rows are copied field by field in sheet order.
		for (int cnt = 0; cnt < growthTypeData.sheets[0].list.Count; cnt++)
		{
			listGrowthType.Add(
				new GrowthTypeData
				{
					Id = growthTypeData.sheets[0].list[cnt].Id,
					Name = growthTypeData.sheets[0].list[cnt].Name,
					Hp = growthTypeData.sheets[0].list[cnt].Hp,
					Atk = growthTypeData.sheets[0].list[cnt].Atk,
					Def = growthTypeData.sheets[0].list[cnt].Def,
					Mag = growthTypeData.sheets[0].list[cnt].Mag,
					Agi = growthTypeData.sheets[0].list[cnt].Agi,
				}
			);
		}

		Debug.Log("成長タイプの名前_" + listGrowthType[0].Name);
	}

	/// <summary>成長タイプを取得（なければnull）</summary>
	public GrowthTypeData GetData(PlayerData.GrowthType growthType)
	{
		foreach (var data in listGrowthType)
		{
			// Compares against the enum's integer value, so a GrowthType whose value is 2 finds
			// the row whose Id is 2. The first match in list order wins.
			if (data.Id == (int)growthType)
			{
				return data;
			}
		}
		return null;
	}
}
