/// <summary>
/// スキルデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_SkillData : ExcelData<Entity_SkillData.Param>
{
	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// SkillLoad sorts rows by this, descending, and matches it with EffectType.
		/// </summary>
		public int Number;
		public int EffectType;
		public float EffectVolume;
		public string Name;
		public string Description;
		public string Message;
	}
}
