/// <summary>
/// 装備品データ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_EquipData : ExcelData<Entity_EquipData.Param>
{
	/// <summary>
	/// Serializable so Unity keeps these fields in the asset.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		public int EquipID;
		public string EquipImage;
		public string EquipName;
		public int EquipRare;
		public int EquipType;
		public int EquipAtt;
		/// <summary>
		/// The three card values are separate fields, so code reading them must name each one.
		/// </summary>
		public int EquipCard1;
		public int EquipCard2;
		public int EquipCard3;
		public int EquipAtk;
		public int EquipDef;
		public int EquipMag;
		public int EquipAgi;
		public int SpecialFunc;
		public int EquipPrice;
		/// <summary>
		/// The comment text is split across two fields.
		/// </summary>
		public string EquipComment1;
		public string EquipComment2;
	}
}
