/*
 * Loads the skill table from Resources when Awake runs and sorts its first sheet by Number,
 * largest first. GetSkillData then scans that sorted sheet for a row matching both effect type and
 * number, so lookups need Awake to have run first.
 */
using UnityEngine;
using System;

public class SkillLoad : MonoBehaviour
{
    // Excelデータのファイル場所（Resourcesフォルダの中）
    private const string data_file = "Data/SkillData";

    // Excelデータ
    private Entity_SkillData skillData;

    //降順で入れる
    void GetExcelData()
    {
        // Excelデータの読み込み
        skillData = Resources.Load(data_file) as Entity_SkillData;
        if (skillData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }
        // Subtracting a's Number from b's puts larger Numbers first, so GetSkillData returns the
        // earliest match in that order.
        skillData.sheets[0].list.Sort((a, b) => b.Number - a.Number);
    }

    // Use this for initialization
    void Awake()
    {
        GetExcelData();


    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Entity_SkillData.Param GetSkillData( CardStatus.Effect type, int num )
    {
        foreach (var item in skillData.sheets[0].list)
        {
            // The enum is compared by its integer value with the stored EffectType; null is
            // returned when no row matches.
            if ((int)type == item.EffectType && item.Number == num)
            {
                return item;
            }
        }

        return null;
    }
}
