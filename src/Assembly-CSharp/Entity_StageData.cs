using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_StageData : ScriptableObject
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
		public int Id;
		public string Name;
		public int Length;
		public int Boss1Length;
		public int Boss2Length;
		public int Boss3Length;
		public int Boss4Length;
		public int Boss5Length;
		public int ShopItemRareLv;
		public string NoEventMessage;
	}
}
