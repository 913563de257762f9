/// <summary>
/// ステージデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_StageData : ExcelData<Entity_StageData.Param>
{
	/// <summary>
	/// Marked Serializable so Unity can store these fields inside the data asset.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		public int Id;
		public string Name;
		public int Length;
		/// <summary>
		/// The five boss lengths are separate fields, not an array.
		/// </summary>
		public int Boss1Length;
		public int Boss2Length;
		public int Boss3Length;
		public int Boss4Length;
		public int Boss5Length;
		public int ShopItemRareLv;
		public string NoEventMessage;
	}
}
