/// <summary>
/// アイテムデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_ItemData : ExcelData<Entity_ItemData.Param>
{
	/// <summary>
	/// Serializable so these fields are stored in the asset.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		public int ItemID;
		public string ItemName;
		public string ItemImage;
		public int ItemType;
		public int ItemRare;
		public int ItemTarget;
		public int ItemAtt;
		public int EffectVolume;
		public int ItemPrice;
		/// <summary>
		/// Comment text comes as two separate fields.
		/// </summary>
		public string ItemComment1;
		public string ItemComment2;
	}
}
