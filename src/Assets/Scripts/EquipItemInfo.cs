/*
 * Pairs an EquipData with an enhancement count, which is added only to base stats above zero. For
 * example, Atk 5, Def 0, Mag 2 at +3 gives 8, 0, 5. The cap is the highest base stat, so that item
 * can rise to +5.
 */
using UnityEngine;

/// <summary>
/// 所持している装備品ひとつとその強化値
/// 強化値１につき、攻撃・防御・魔法のうち元からある能力が１ずつ上がる。
/// 鍛冶屋の言う通り、本来の倍の強さ（一番高い能力値の分の強化）まで強化できる。
/// </summary>
public class EquipItemInfo
{
	// 拾った装備品の強化値の上限（この値未満でランダム）
	private const int InitPlusAtkRange = 3;

	public EquipData EquipData { get; private set; }
	public int PlusAtk { get; private set; }

	public EquipItemInfo(EquipData equipData, int plusAtk)
	{
		EquipData = equipData;
		PlusAtk = plusAtk;
	}

	public int Id { get { return EquipData.EquipID; } }
	public string Name { get { return PlusAtk > 0 ? EquipData.EquipName + PlusNumber : EquipData.EquipName; } }
	public string PlusNumber { get { return "+" + PlusAtk; } }
	public int Atk { get { return AddPlus(EquipData.EquipAtk); } }
	public int Def { get { return AddPlus(EquipData.EquipDef); } }
	public int Mag { get { return AddPlus(EquipData.EquipMag); } }

	// 強化できる上限（本来の強さ）
	private int MaxPlusAtk
	{
		get { return Mathf.Max(EquipData.EquipAtk, Mathf.Max(EquipData.EquipDef, EquipData.EquipMag)); }
	}

	private int AddPlus(int param)
	{
		return param > 0 ? param + PlusAtk : param;
	}

	public bool IsCanPowerUp()
	{
		return PlusAtk + 1 <= MaxPlusAtk;
	}

	/// <summary>
	/// PowerUp has no cap check, so callers use IsCanPowerUp first.
	/// </summary>
	public void PowerUp()
	{
		++PlusAtk;
	}

	/// <summary>宝箱やドロップで入手した装備品の強化値を決める</summary>
	public void SetInitPlusAtk()
	{
		// Random.Range with int arguments excludes the upper bound, so this yields 0 to 2, capped
		// at MaxPlusAtk. An item with all base stats at zero gets 0.
		PlusAtk = Mathf.Min(Random.Range(0, InitPlusAtkRange), MaxPlusAtk);
	}
}
