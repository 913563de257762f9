using UnityEngine;

public class EquipData
{
	// 装備品の種類
	public enum Type
	{
		Dagger = 1, //短剣
		Sword,      //剣
		Spear,      //槍
		Axe,        //斧
		TwoHandedSword,    //両手剣
		TwoHandedAxe,      //両手斧
		Shield,     //盾
		Helm,		//兜
		Armor,      //鎧
		AccessoryA, //アクセA
		AccessoryB, //アクセB
		TwoHandedNuckle,	//両手専用デバフ
		Wand,       //杖
		Max,        //番兵用
	}

	// 属性の種類
	public enum AttributeType
	{
		None,
		Water,
		Fire,
		Dragon,
		Light,
	}

	// 特殊効果の種類
	public enum SpecialFumcType
	{
		None,
		ResistPoison,
		ResistParalysis,
		ResistBleed,
		ResistStone,
		ResistCurse,
		ResistAll,
	}

	public int EquipID;         // ID
	public string EquipImage;   // 表示画像のファイル名;
	public string EquipName;    // アイテムの名称
	public int EquipRare;       // 装備品のレアリティ
	public int EquipType;       // アイテムの種類
	public int EquipAtt;        // 属性
	public int EquipCard1;      // 備え付けカード1
	public int EquipCard2;      // 備え付けカード2
	public int EquipCard3;      // 備え付けカード3
	public int EquipAtk;        // アイテムの攻撃力
	public int EquipDef;        // アイテムの防御力
	public int EquipMag;        // アイテムの魔力
	public int EquipAgi;        // 俊敏
	public int SpecialFunc;     // 特殊装備効果一覧
	public int EquipPrice;      // 売値
	public string EquipComment1;// セリフ欄に出すための装備品説明文
	public string EquipComment2; // カーソルが上に置かれた時に出す説明文

	/// <summary>
	/// 装備品の種類を取得
	/// </summary>
	public Type GetEquipType()
	{
		if ((int)Type.Dagger > EquipType || (int)Type.Max <= EquipType)
		{
			Debug.LogErrorFormat("{0} 's EquipType is invalidate!", EquipName);
		}
		return (Type)EquipType;
	}

	/// <summary>
	/// 売値（定価の５分の１で買い取り）
	/// </summary>
	public int SellPrice
	{
		get { return EquipPrice / 5; }
	}

	/// <summary>
	/// 武器判定
	/// </summary>
	/// <returns></returns>
	public bool IsWeapon()
	{
		bool ret = false;
		switch (GetEquipType())
		{
			case Type.Dagger:
			case Type.Sword:
			case Type.Spear:
			case Type.Axe:
			case Type.TwoHandedSword:
			case Type.TwoHandedAxe:
			case Type.TwoHandedNuckle:
				ret = true;
				break;
		}
		return ret;
	}

	/// <summary>
	/// アーマー類
	/// </summary>
	/// <returns></returns>
	public bool IsArmor()
	{
		bool ret = false;
		switch (GetEquipType())
		{
			case Type.Shield:
			case Type.Armor:
			case Type.Helm:
				ret = true;
				break;
		}
		return ret;
	}

	/// <summary>
	/// 装備の杖判定
	/// </summary>
	/// <returns></returns>
	public bool IsWand()
	{
		bool ret = false;
		if (GetEquipType() == Type.Wand)
		{
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// 特殊効果を取得
	/// </summary>
	public SpecialFumcType SpecialEffect
	{
		get { return (SpecialFumcType)SpecialFunc; }
	}

	/// <summary>
	/// 毒無効
	/// </summary>
	/// <returns></returns>
	public bool IsResistPoison()
	{
		return (SpecialEffect == SpecialFumcType.ResistPoison || SpecialEffect == SpecialFumcType.ResistAll);
	}

	/// <summary>
	/// 麻痺無効
	/// </summary>
	/// <returns></returns>
	public bool IsResistParalysis()
	{
		return (SpecialEffect == SpecialFumcType.ResistParalysis || SpecialEffect == SpecialFumcType.ResistAll);
	}

	/// <summary>
	/// 出血無効
	/// </summary>
	/// <returns></returns>
	public bool IsResistBleed()
	{
		return (SpecialEffect == SpecialFumcType.ResistBleed || SpecialEffect == SpecialFumcType.ResistAll);
	}

	/// <summary>
	/// 石化無効
	/// </summary>
	/// <returns></returns>
	public bool IsResistStone()
	{
		return (SpecialEffect == SpecialFumcType.ResistStone || SpecialEffect == SpecialFumcType.ResistAll);
	}

	/// <summary>
	/// 呪い無効
	/// </summary>
	/// <returns></returns>
	public bool IsResistCurse()
	{
		return (SpecialEffect == SpecialFumcType.ResistCurse || SpecialEffect == SpecialFumcType.ResistAll);
	}

	/// <summary>
	/// 装備の属性（物属性の防御側、弱点側）
	/// </summary>
	public AttributeType Attribute
	{
		get
		{
			return (AttributeType)EquipAtt;
		}
	}

	/// <summary>
	/// この装備をつけていて、攻めるときの属性
	/// </summary>
	public AttributeType AttackAttribute
	{
		get
		{
			AttributeType ret = AttributeType.None;
			switch (Attribute)
			{
				case AttributeType.Water:
					ret = AttributeType.Fire;
					break;
				case AttributeType.Fire:
					ret = AttributeType.Water;
					break;
				case AttributeType.Dragon:
					ret = AttributeType.Dragon;
					break;
				case AttributeType.Light:
					ret = AttributeType.Light;
					break;
			}
			return ret;
		}
	}
}
