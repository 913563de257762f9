/// <summary>
/// カードデータ（Excelから取り込んだデータアセット）
/// </summary>
public class Entity_CardData : ExcelData<Entity_CardData.Param>
{
	/// <summary>
	/// Row type of the card table. CardID is the key that CardLoad.GetCardData matches, and the
	/// first matching row wins.
	/// </summary>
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
