using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カードデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_CardData : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet>();

	[System.Serializable]
	public class Sheet
	{
		public string name = string.Empty;
		public List<Param> list = new List<Param>();
	}

	[System.Serializable]
	public class Param
	{
		public int CardID;
		public int CardAnim;
		public int CardEffect;
		public int EffectTurn;
		public float CardPower;
		public string CardComment;
		public string CardName;
		public string CardDesc;
		public string CardImage;
	}
}
