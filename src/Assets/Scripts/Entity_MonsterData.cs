/// <summary>
/// モンスターデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_MonsterData : ExcelData<Entity_MonsterData.Param>
{
	/// <summary>
	/// Serializable so these fields are stored in the asset.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		public int MonsterID;
		public string MonsterName;
		public string MonsterImage;
		public int MonsterAtt;
		public int MonsterTurn;
		public int MonsterHp;
		public int MonsterAtk;
		public int MonsterDef;
		public int MonsterAgi;
		public int MonsterMag;
		/// <summary>
		/// ActRate01 through ActRate10 are ten separate fields, not an array, so code reading them
		/// must name each one.
		/// </summary>
		public int ActRate01;
		public int ActRate02;
		public int ActRate03;
		public int ActRate04;
		public int ActRate05;
		public int ActRate06;
		public int ActRate07;
		public int ActRate08;
		public int ActRate09;
		public int ActRate10;
		/// <summary>
		/// Gold, experience and drop values are plain ints taken as stored.
		/// </summary>
		public int MonsterGold;
		public int MonsterExp;
		public int MonsterDrop;
		public int DropRate;
	}
}
