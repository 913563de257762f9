/*
 * Loads the equipment sheet asset from Resources at "Data/EquipData" and, in Awake, copies each
 * row of its first sheet into an EquipData object kept in listEquip. GetItemData then looks items
 * up by ID in that list, so callers get results only after this component's Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipStatus : MonoBehaviour
{
	// アイテムシートのインスタンス
	Entity_EquipData equipData;
	// アイテム一覧を格納するためのリスト
	public List<EquipData> listEquip = new List<EquipData>();
	// アイテムのシート名
	private string data_file = "Data/EquipData";
	// 型を合わせるためのアイテム
	EquipData dummyEquipData = new EquipData();

	/// <summary>
	/// Excelファイルを読み込み、中身の内容をnew()するメソッド
	/// </summary>
	void GetExcelData()
	{
		// シートのデータを読み込み
		equipData = Resources.Load(data_file) as Entity_EquipData;

		// データがアイテムのデータを引数で読み込めなかった場合。
		if (equipData == null)
		{
			// Only a log line is written here; equipData stays null and Awake goes on after this
			// method returns.
			Debug.Log("Excel Data Read Error!");
			return;
		}
	}

	void Awake()
	{
		// エクセルファイルからデータを取得
		GetExcelData();

		// Only sheet 0 is read. Each row becomes a new EquipData with every column copied field by
		// field, and listEquip keeps the sheet's row order.
		for (int i = 0; i < equipData.sheets[0].list.Count; i++)
		{
			listEquip.Add(new EquipData()
			{
				EquipID = equipData.sheets[0].list[i].EquipID,
				EquipImage = equipData.sheets[0].list[i].EquipImage,
				EquipName = equipData.sheets[0].list[i].EquipName,
				EquipRare = equipData.sheets[0].list[i].EquipRare,
				EquipType = equipData.sheets[0].list[i].EquipType,
				EquipAtt = equipData.sheets[0].list[i].EquipAtt,
				EquipCard1 = equipData.sheets[0].list[i].EquipCard1,
				EquipCard2 = equipData.sheets[0].list[i].EquipCard2,
				EquipCard3 = equipData.sheets[0].list[i].EquipCard3,
				EquipAtk = equipData.sheets[0].list[i].EquipAtk,
				EquipDef = equipData.sheets[0].list[i].EquipDef,
				EquipMag = equipData.sheets[0].list[i].EquipMag,
				EquipAgi = equipData.sheets[0].list[i].EquipAgi,
				SpecialFunc = equipData.sheets[0].list[i].SpecialFunc,
				EquipPrice = equipData.sheets[0].list[i].EquipPrice,
				EquipComment1 = equipData.sheets[0].list[i].EquipComment1,
				EquipComment2 = equipData.sheets[0].list[i].EquipComment2,
			});
		}           
        Debug.Log("アイテムの名前_" + listEquip[0].EquipName);
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// アイテムIDからアイテムの情報を取得する
	/// </summary>
	/// <param name="itemId"></param>
	/// <returns></returns>
	public EquipData GetItemData(int itemId)
	{
		// This is a linear scan in list order, so if an ID appears twice the first row wins. It
		// returns null when no row matches.
		foreach (EquipData datum in listEquip)
		{
			if (datum.EquipID == itemId)
			{
				return datum;
			}
		}
		return null;
	}

}
