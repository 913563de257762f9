/*
 * Builds the item database on Awake by loading the item asset from Resources and copying every row
 * of its first sheet into the public listItem, which other code can read directly. GetItemData
 * finds an item by its id with a linear scan of that list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemStatus : MonoBehaviour
{

	Entity_ItemData itemData;
	public List<ItemData> listItem = new List<ItemData>();

	private string data_file = "Data/ItemData";

	private void GetExcelData()
	{
		itemData = Resources.Load(data_file) as Entity_ItemData;
		if (itemData == null)
		{
			Debug.Log("Excel Data Read Error!");
			return;
		}
	}
	// Use this for initialization
	void Awake()
	{
		GetExcelData();

		// Rows keep the sheet's order, and each field is copied one to one with no check for
		// duplicate ids.
		for (int cnt = 0; cnt < itemData.sheets[0].list.Count; cnt++)
		{
			listItem.Add(
				new ItemData
				{
					ItemID = itemData.sheets[0].list[cnt].ItemID,
					ItemName = itemData.sheets[0].list[cnt].ItemName,
					ItemImage = itemData.sheets[0].list[cnt].ItemImage,
					ItemType = itemData.sheets[0].list[cnt].ItemType,
					ItemRare = itemData.sheets[0].list[cnt].ItemRare,
					ItemTarget = itemData.sheets[0].list[cnt].ItemTarget,
					ItemAtt = itemData.sheets[0].list[cnt].ItemAtt,
					EffectVolume = itemData.sheets[0].list[cnt].EffectVolume,
					ItemPrice = itemData.sheets[0].list[cnt].ItemPrice,
					ItemComment1 = itemData.sheets[0].list[cnt].ItemComment1,
					ItemComment2 = itemData.sheets[0].list[cnt].ItemComment2,
				}
			);
		}

		Debug.Log("アイテムの名前_" + listItem[0].ItemName);
	}
	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// データベースからアイテムデータを取得（該当無しならnullで返す）
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="itemId">Item identifier.</param>
	public ItemData GetItemData(int itemId)
	{
		foreach (var item in listItem)
		{
			// If ids repeat, the earliest row in the sheet is returned.
			if (item.ItemID == itemId)
			{
				return item;
			}
		}

		return null;
	}
}
