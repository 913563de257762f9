using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_SkillData : ScriptableObject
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
		public int Number;
		public int EffectType;
		public float EffectVolume;
		public string Name;
		public string Description;
		public string Message;
	}
}
