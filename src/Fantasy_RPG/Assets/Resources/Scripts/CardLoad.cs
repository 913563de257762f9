/*
 * Loads the card table asset from Resources in Awake and deals cards into CardManager slots.
 * ShowCard gathers the positive card IDs of every equipped item and picks one at random. It then
 * finds that ID's row by a linear search of the first sheet, and passes null when there is no
 * candidate.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カードデータの読み込みと、カードを配る処理
/// 配るカードは装備品の備え付けカード（EquipCard1～3）から選ぶ
/// </summary>
public class CardLoad : MonoBehaviour
{
    // Excelデータのファイル場所（Resourcesフォルダの中）
    private const string data_file = "Data/CardData";

    private Entity_CardData cardData;

    [SerializeField]
    private EquipLoad _EquipLoad;

    void Awake()
    {
        cardData = Resources.Load(data_file) as Entity_CardData;
        if (cardData == null)
        {
            Debug.Log("Excel Data Read Error!");
        }
    }

    /// <summary>
    /// カードIDからカードデータを取得（該当無しならnull）
    /// </summary>
    public Entity_CardData.Param GetCardData(int cardId)
    {
        foreach (Entity_CardData.Param param in cardData.sheets[0].list)
        {
            if (param.CardID == cardId)
            {
                return param;
            }
        }
        return null;
    }

    /// <summary>
    /// 指定した位置に、装備品の備え付けカードから１枚配る
    /// </summary>
    public void ShowCard(int index)
    {
        List<int> listCardId = new List<int>();
        foreach (EquipItemInfo equip in _EquipLoad.ListEquip)
        {
            if (equip == null)
            {
                continue;
            }
            // IDs of 0 or below mean an empty card slot. An ID found on several items is added
            // once per item, which raises its odds.
            foreach (int cardId in new int[] { equip.EquipData.EquipCard1, equip.EquipData.EquipCard2, equip.EquipData.EquipCard3 })
            {
                if (cardId > 0)
                {
                    listCardId.Add(cardId);
                }
            }
        }

        Entity_CardData.Param card = null;
        if (listCardId.Count > 0)
        {
            // Random.Range with int bounds excludes the maximum, so the index always stays inside
            // the list.
            card = GetCardData(listCardId[Random.Range(0, listCardId.Count)]);
        }
        CardManager.GetInstance().SetCardData(index, card);
    }
}
