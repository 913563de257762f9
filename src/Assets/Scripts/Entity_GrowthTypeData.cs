/// <summary>
/// 成長タイプデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_GrowthTypeData : ExcelData<Entity_GrowthTypeData.Param>
{
	/// <summary>
	/// Serializable so these fields are stored in the asset.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		public int Id;
		public string Name;
		public int Hp;
		public int Atk;
		public int Def;
		public int Mag;
		public int Agi;
	}
}
