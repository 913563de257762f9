using UnityEngine;

public class ItemData {

	public enum EffectType
	{
		Healing = 1,        // 体力回復
		Damage = 2,         // 敵にダメージ
		Antidote = 3,       // 解毒
		RecoverStone = 4,   // 石化回復
		CurseCancelation = 5,   //呪い解消
		Escape = 6,         // 脱出（ストーンサークルに戻る）
		Blinding = 7,       // 目くらまし
		LevelUp = 8,        // レベルアップ（一時的な効果）
		CompleteRecovery = 9,   //完全回復
		RandomBox = 10,    // ランダムにアイテム入手
		LevelUpCard = 11, // レベルアップカード入手
    }

	public enum TargetType
    {
		Enemy = 0,
		Player = 1,
    }

	

	public int ItemID;			//アイテムデータのID
	public string ItemImage;	//アイテムの画像名
	public string ItemName;		//アイテムの名称
	public int ItemType;		//アイテムの効果タイプ
	public int ItemRare;		//アイテムのレア度
	public int ItemTarget;		//アイテムの対象
	public int ItemAtt;			//アイテムの属性
	public int EffectVolume;	//アイテムの効果数値
	public int ItemPrice;		//アイテムの価格
	public string ItemComment1;	//一行目：効果表示
	public string ItemComment2;	//二行目：効果詳細

	public EffectType Type
	{
		get {return (EffectType)ItemType; }
	}

	public TargetType Target
	{
		get {return (TargetType)ItemTarget; }
    }

    public int SellPrice
    {
        get {return ItemPrice / 5;}
    }
}
