using UnityEngine;

public class GrowthTypeData {

	public int Id;					//	ID
	public string Name;				//	名前
	public int Hp;					//	HP			（0-8）
	public int Atk;					//	ちから		（0-8）
	public int Def;					//	防御力		（0-8）
	public int Mag;					//	魔力		（0-8）
	public int Agi;					//	すばやさ		（0-8）
}
