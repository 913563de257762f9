/*
 * Loads an imported stage table from Resources in Awake and copies each row of its first sheet
 * into a list of StageData. Lookups then search that list by stage Id, returning null or an empty
 * name when no row matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageDataStatus : MonoBehaviour
{
    private Entity_StageData stageData;
    private List<StageData> listStageData = new List<StageData>();

    private string data_file = "Data/StageData";

    private void GetExcelData()
    {
        // The as-cast gives null when the asset is missing or of another type, and this method
        // only logs that case.
        stageData = Resources.Load(data_file) as Entity_StageData;
        if (stageData == null)
        {
            // データファイルにデータがない
            Debug.Log("Excel Data Read Error!");
            return;
        }
    }
    private void Awake()
    {
        GetExcelData();

        // 稼働クラス用のデータを作成
        for (int i = 0; i < stageData.sheets[0].list.Count; i++)
        {
            listStageData.Add(new StageData()
            {
                Id = stageData.sheets[0].list[i].Id,
                Name = stageData.sheets[0].list[i].Name,
                Length = stageData.sheets[0].list[i].Length,
                Boss1Length = stageData.sheets[0].list[i].Boss1Length,
                Boss2Length = stageData.sheets[0].list[i].Boss2Length,
                Boss3Length = stageData.sheets[0].list[i].Boss3Length,
                Boss4Length = stageData.sheets[0].list[i].Boss4Length,
                Boss5Length = stageData.sheets[0].list[i].Boss5Length,
                ShopItemRareLv = stageData.sheets[0].list[i].ShopItemRareLv,
                NoEventMessage = stageData.sheets[0].list[i].NoEventMessage,
            });
        }

        // Reads the first row, so the sheet needs at least one entry.
        Debug.Log("ステージの名前_" + listStageData[0].Name);
    }

    public StageData GetData(int id)
    {
        // ステータスを返す
        foreach(StageData data in listStageData)
        {
            // Linear search: with duplicate Ids the first row in sheet order wins.
            if(data.Id == id)
            {
                return data;
            }
        }

        return null;
    }


    public string GetStageName(int id)
	{
        StageData data = GetData(id);
        if(data != null)
		{
            return data.Name;
		}

        // An unknown Id gives an empty name rather than null.
        return string.Empty;
    }

}
