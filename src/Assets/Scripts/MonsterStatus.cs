/*
 * Builds the monster table on Awake by loading the monster asset from Resources and copying each
 * row of its first sheet into the public listMonster. Lookups by id scan that list in order.
 * Unlike the item and growth-type lookups, a miss logs an error and still returns a monster, so
 * GetMonsterData does not return null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonsterStatus : MonoBehaviour {

	Entity_MonsterData monsterData;
	public List<MonsterData> listMonster = new List<MonsterData>();

	private string data_file = "Data/MonsterData";

	private void GetExcelData()
	{
		monsterData = Resources.Load(data_file) as Entity_MonsterData;
		if (monsterData == null){
			Debug.Log ("Excel Data Read Error!");
			return;
		}
	}
	// Use this for initialization
	void Awake () {
		GetExcelData ();

		for (int cnt = 0; cnt < monsterData.sheets [0].list.Count; cnt++) {

			// Sheet columns map onto differently spelled fields, for example MonsterImage into
			// Imagename and MonsterTurn into Turn, so adding or renaming a column means editing
			// this mapping.
			listMonster.Add(
				new MonsterData{
					Monsterid = monsterData.sheets [0].list [cnt].MonsterID,
					MonsterName = monsterData.sheets [0].list [cnt].MonsterName,
					Imagename = monsterData.sheets [0].list [cnt].MonsterImage,
					MonsterAtt = monsterData.sheets [0].list [cnt].MonsterAtt,
					Turn = monsterData.sheets [0].list [cnt].MonsterTurn,
					Monsterhp = monsterData.sheets [0].list [cnt].MonsterHp,
					Monsteratk = monsterData.sheets [0].list [cnt].MonsterAtk,
					Monsterdef = monsterData.sheets [0].list [cnt].MonsterDef,
					Monsteragi = monsterData.sheets [0].list [cnt].MonsterAgi,
					Monstermag = monsterData.sheets [0].list [cnt].MonsterMag,
					Actrate01 = monsterData.sheets [0].list [cnt].ActRate01,
					Actrate02 = monsterData.sheets [0].list [cnt].ActRate02,
					Actrate03 = monsterData.sheets [0].list [cnt].ActRate03,
					Actrate04 = monsterData.sheets [0].list [cnt].ActRate04,
					Actrate05 = monsterData.sheets [0].list [cnt].ActRate05,
					Actrate06 = monsterData.sheets [0].list [cnt].ActRate06,
					Actrate07 = monsterData.sheets [0].list [cnt].ActRate07,
					Actrate08 = monsterData.sheets [0].list [cnt].ActRate08,
					Actrate09 = monsterData.sheets [0].list [cnt].ActRate09,
					Actrate10 = monsterData.sheets [0].list [cnt].ActRate10,
					Monstergold = monsterData.sheets [0].list [cnt].MonsterGold,
					Monsterexp = monsterData.sheets [0].list [cnt].MonsterExp,
					Monsterdrop = monsterData.sheets [0].list [cnt].MonsterDrop,
					Droprate = monsterData.sheets [0].list [cnt].DropRate,
				}
			);
		}

		Debug.Log ("モンスターの名前_" + listMonster[0].MonsterName);
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>モンスターIDからモンスターデータを取得。見つからない場合はデバッグ用にリストの先頭を返す</summary>
	public MonsterData GetMonsterData(int monsterId)
	{
		foreach (var item in listMonster) {
			if (monsterId == item.Monsterid)
			{
				return item;
			}
		}
		// The error log keeps an unknown id visible even though play continues with the first
		// listed monster.
		Debug.LogErrorFormat ("MonsterID:{0} is invalidate! Return Dummy Monster.", monsterId);
		return listMonster [0];
	}
}
