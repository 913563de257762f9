/*
 * Holds one monster's stats for battle, with helpers that clamp HP changes, compute defence after
 * a skill-based reduction, and count down the turns until the monster acts. The copy constructor
 * makes a battle instance from a template and keeps a reference to that template in
 * orgMonsterData, which ResetTurn reads to restore the starting turn count.
 */
using UnityEngine;

public class MonsterData{

	public int Monsterid;
	public string MonsterName;
	public string Imagename;
	public int MonsterAtt;
	public int Monsterate;
	public int Turn;
	
	public int Monsterhp;
	public int Monstermaxhp;
	public int Monsteratk;
	public int Monsterdef;
	public int Monstermag;
	public int Monsteragi;
	
	public int Actrate01;
	public int Actrate02;
	public int Actrate03;
	public int Actrate04;
	public int Actrate05;
	public int Actrate06;
	public int Actrate07;
	public int Actrate08;
	public int Actrate09;
	public int Actrate10;
	
	public int Monstergold;
	public int Monsterexp;
	public int Monsterdrop;
	public int Droprate;

    /// <summary>
    /// Set only by the copy constructor; an instance made with the parameterless constructor has it
    /// null, so ResetTurn would throw.
    /// </summary>
    public MonsterData orgMonsterData;


	public MonsterData() {}

    /// <summary>
    /// Copies every field; the source's current Monsterhp becomes both the HP and the max HP of the
    /// copy.
    /// </summary>
    public MonsterData(MonsterData monsterData) {

        Monsterid = monsterData.Monsterid;
        MonsterName = monsterData.MonsterName;
        Imagename = monsterData.Imagename;
        MonsterAtt = monsterData.MonsterAtt;
        Monsterate = monsterData.Monsterate;
        Turn = monsterData.Turn;

        Monsterhp = monsterData.Monsterhp;
        Monstermaxhp = monsterData.Monsterhp;
        Monsteratk = monsterData.Monsteratk;
        Monsterdef = monsterData.Monsterdef;
        Monstermag = monsterData.Monstermag;
        Monsteragi = monsterData.Monsteragi;

        Actrate01 = monsterData.Actrate01;
        Actrate02 = monsterData.Actrate02;
        Actrate03 = monsterData.Actrate03;
        Actrate04 = monsterData.Actrate04;
        Actrate05 = monsterData.Actrate05;
        Actrate06 = monsterData.Actrate06;
        Actrate07 = monsterData.Actrate07;
        Actrate08 = monsterData.Actrate08;
        Actrate09 = monsterData.Actrate09;
        Actrate10 = monsterData.Actrate10;

        Monstergold = monsterData.Monstergold;
        Monsterexp = monsterData.Monsterexp;
        Monsterdrop = monsterData.Monsterdrop;
        Droprate = monsterData.Droprate;

        orgMonsterData = monsterData;
    }

	public void AddDamage(int damage) {
		// Clamps at zero, so overkill damage leaves HP at 0 rather than negative.
		Monsterhp = Mathf.Max (0, Monsterhp - damage);
	}

	/**
	 * HPを回復する。
	 * 戻り値は実際の回復量を返す。
	 */
	public int AddHp(int plus) {
		int before = Monsterhp;
		// For example, HP 80, max 100 and plus 30: HP becomes 100 and 20 is returned.
		Monsterhp = Mathf.Min (Monsterhp + plus, Monstermaxhp);
		return Monsterhp - before;
	}

	public bool IsDead(){
		return Monsterhp <= 0;
	}


    public int MaxHp
    {
        get { return Monstermaxhp; }
    }

	/// <summary>
	/// 敵自身のスキルによるステータス変化を反映して防御力を返す（下限値 0　アクセサリ等による防御力のバフはここでは評価しない）。
	/// </summary>

	public int DefCalced {
		get { 
			// For example, def 50 with DownDefPercent 0.3 gives 50 - 15 = 35; a total of 1.0 or
			// more gives 0.
			return  Mathf.Max (0, Monsterdef - (int)(Monsterdef * DownDefPercent ));
		}
	}

    /////////////////////////////////////////////////////////////
    // ターン

    /// <summary>
    /// スキルによるパーセントダウンの総計。
    /// </summary>
    public float DownDefPercent;

    public void AddDownDefPercent(float percent)
    {
		// Each call adds the given percent plus a further 0.1, so a call with 0.2 raises the total
		// by 0.3.
		DownDefPercent += percent + 0.1f;
    }

    /// <summary>
    /// 持続時間が更新されるパラメータの持続時間を更新する。
    /// </summary>
    public void UpdateSkillParamByTurn()
    {
		DownDefPercent = PlayerData.MinusSkillParamByTurn (DownDefPercent);
		Debug.Log ("UpdateSkillParamByTurn: DownDefPercent=" + DownDefPercent);
    }

    #region ターン制

    // ターン値減少
    // ターン回復時
    public bool MinusTurn(int turn = 1)
    {
        // Clamped at zero, so Turn 2 minus 3 gives 0 and returns true.
        Turn = Mathf.Max(Turn - turn, 0);
        return IsMonsterTurn();
    }

    // ターン値加算
    public void AddTurn(int turn)
    {
        Turn += turn;
    }

    /// <summary>
    /// モンスターの行動ターンかどうかを返す。
    /// </summary>
    /// <returns><c>true</c>, if monster turn was ised, <c>false</c> otherwise.</returns>
    public bool IsMonsterTurn()
    {
        // Only exactly zero counts, and AddTurn can raise Turn again and postpone the action.
        return (Turn == 0);
    }

    /// <summary>
    /// ターン数をリセットする。
    /// </summary>
    public void ResetTurn()
    {
        Turn = orgMonsterData.Turn;
    }

    #endregion ターン制
}
