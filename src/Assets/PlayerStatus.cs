/*
 * Keeps the player's combined stats and shows the player's values on the status screen.
 * ChangeParamByEquip copies the six equipment slots from equipLoad into per-slot fields.
 * StatusCalc adds those to the base stats from PlayerData and applies battle buffs, petrification
 * and caps. ShowStatus recalculates, then writes texts, gauges, ailment icons and the battle buff
 * list. Start must run first, because it caches the PlayerData and BattleEvent instances that
 * these methods read.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatus : MonoBehaviour
{
    public PlayerStatus _PlayerStatus;
    public MonsterStatus _MonsterStatus;
    public CardStatus _CardStatus;
    public StageDataStatus _StageDataStatus;
    public Text nameText;
    public Text meterText;
    public Text goldText;
    public Text cristalText;
    public Text lvText;
    public Text hpRatio;
    public Text hpmax;
    public Text maxHpText;
    public Text expText;
    public Text atkBase;
    public Text defBase;
    public Text magBase;
    public Text agiBase;
    public Text statustext;
    public Text playcount;
    public Text clearcount;
    public Text playerrank;
    public Text maxdamage;
    public Text stagename;
    public Text turnCount;
    public Image MeterGauge;
    public Image MonsterHpGauge;
    public Text monsterturntext;
    public Text lefthandequiptext;
    public Text righthandequiptext;
    public Text headequiptext;
    public Text bodyequiptext;
    public Text acceequip01text;
    public Text acceequip02text;
    public Text atktotaltext;
    public Text deftotaltext;
    public Text magtotaltext;
    public Text agitotaltext;
    public Text avoidratetext;
    public Text trapavoidratetext;
    public Text equip_atktext;
    public Text equip_deftext;
    public Text equip_magtext;
    public Text equip_agitext;
    public Text lhand_atktext;
    public Text rhand_atktext;
    public Text head_atktext;
    public Text body_atktext;
    public Text acce01_atktext;
    public Text acce02_atktext;
    public Text lhand_deftext;
    public Text rhand_deftext;
    public Text head_deftext;
    public Text body_deftext;
    public Text acce01_deftext;
    public Text acce02_deftext;
    public Text lhand_magtext;
    public Text rhand_magtext;
    public Text head_magtext;
    public Text body_magtext;
    public Text acce01_magtext;
    public Text acce02_magtext;
    public Text lhand_agitext;
    public Text rhand_agitext;
    public Text head_agitext;
    public Text body_agitext;
    public Text acce01_agitext;
    public Text acce02_agitext;
    public Text statusMessageWindowText;

    [SerializeField]
    private Image playerHpGauge;

    [SerializeField]
    private Image playerExpGauge;

    [SerializeField]
    private GrowthTypeStatus growthTypeStatus;

    [SerializeField]
    private Text textGrowType;

    [SerializeField]
    private Text textGrowHp;

    [SerializeField]
    private Text textGrowAtk;

    [SerializeField]
    private Text textGrowDef;

    [SerializeField]
    private Text textGrowMag;

    [SerializeField]
    private Text textGrowAgi;

    [SerializeField]
    public EquipLoad equipLoad;

    [SerializeField]
    private GameObject iconPoison;

    [SerializeField]
    private GameObject iconParalysis;

    [SerializeField]
    private GameObject iconStone;

    [SerializeField]
    private Text textStoneCount;

    [SerializeField]
    private GameObject iconDeadCurse;

    [SerializeField]
    private Text textCurseCount;

    [SerializeField]
    private GameObject iconBleed;

    [SerializeField]
    private Text textBleedCount;

    [SerializeField]
    private GameObject iconConfuse;

    [SerializeField]
    private Text textConfuseCount;

    [SerializeField]
    private Text textStatusUpInfo;

    /// <summary>
    /// Final attack from base plus equipment, times the battle buff and stone rate, clamped by
    /// StatusCalc to 0..MaxTotalParam; DefTotal and MagTotal follow the same rule.
    /// </summary>
    public int AtkTotal;

    public int DefTotal;

    public int MagTotal;

    /// <summary>
    /// Base plus equipment agility only: unlike the other totals it gets no buff, no stone rate and
    /// no clamp, and it feeds both avoidance rates.
    /// </summary>
    public int AgiTotal;

    /// <summary>
    /// Whole-number percent, shown with a "%" suffix; TrapAvoidRate is built the same way but
    /// without the battle buff.
    /// </summary>
    public int AvoidRate;

    public int TrapAvoidRate;

    /// <summary>
    /// Sums of the six per-slot values below, refreshed by StatusCalc; they can be negative, and
    /// GetTotalEquipParamString then shows them in red.
    /// </summary>
    public int Equip_Atk;

    public int Equip_Def;

    public int Equip_Mag;

    public int Equip_Agi;

    /// <summary>
    /// Per-slot values written by ChangeParamByEquip; a slot with no item holds 0, which
    /// GetParamString shows as "-".
    /// </summary>
    public int Rhand_Atk;

    public int Lhand_Atk;

    public int Head_Atk;

    public int Body_Atk;

    public int Acce01_Atk;

    public int Acce02_Atk;

    public int Rhand_Def;

    public int Lhand_Def;

    public int Head_Def;

    public int Body_Def;

    public int Acce01_Def;

    public int Acce02_Def;

    public int Rhand_Mag;

    public int Lhand_Mag;

    public int Head_Mag;

    public int Body_Mag;

    public int Acce01_Mag;

    public int Acce02_Mag;

    public int Rhand_Agi;

    public int Lhand_Agi;

    public int Head_Agi;

    public int Body_Agi;

    public int Acce01_Agi;

    public int Acce02_Agi;

    private BattleEvent battleEvent;

    private PlayerData playerData;

    [SerializeField]
    private GameObject MainMessageWindow;

    /// <summary>
    /// Slot names shown on screen; this placeholder stays until ChangeParamByEquip first runs,
    /// after which an empty slot shows "-".
    /// </summary>
    private string LeftHandEquip = "ー";

    private string RightHandEquip = "ー";

    private string HeadEquip = "ー";

    private string BodyEquip = "ー";

    private string AcceEquip01 = "ー";

    private string AcceEquip02 = "ー";

    /// <summary>
    /// Upper bound for AtkTotal, DefTotal and MagTotal only.
    /// </summary>
    public int MaxTotalParam = 9999;

    [SerializeField]
    private Color colorTotalEquipParamNormal = Color.white;

    [SerializeField]
    private Color colorTotalEquipParamPlus = Color.green;

    [SerializeField]
    private Color colorTotalEquipParamMinus = Color.red;

    [SerializeField]
    private Color colorStatusDownEnemy = Color.yellow;

    /// <summary>
    /// Avoidance points gained per point of AgiTotal, shared by AvoidRate and TrapAvoidRate; at
    /// 0.1, 100 agility adds 10 points.
    /// </summary>
    [SerializeField]
    private float avoidCalcRate = 0.1f;

    /// <summary>
    /// Upper clamp for AvoidRate; avoidRateMin is the starting value before agility is added, not a
    /// floor, since the clamp's lower bound is 0.
    /// </summary>
    [SerializeField]
    private float avoidRateMax = 70f;

    [SerializeField]
    private float avoidRateMin = 5f;

    /// <summary>
    /// Starting value and upper clamp for TrapAvoidRate, used the same way as the avoidRate pair.
    /// </summary>
    [SerializeField]
    private float trapAvoidRateMin = 30f;

    [SerializeField]
    private float trapAvoidRateMax = 90f;

    [Header("HPがこのパーセント以下になった時、メッセージ枠に色をつける")]
    [SerializeField]
    private float percentHpWarning = 30f;

    [Header("HPが少なくなった時のメッセージ枠の色")]
    [SerializeField]
    private Color colorHpWarning = Color.red;

    [Header("属性による攻撃補正の色")]
    [SerializeField]
    private Color colorAttackAttribute = Color.yellow;

    public static PlayerStatus GetInstance()
    {
        // Looks the manager object up by name; if it is missing, or lacks this component, the
        // caller gets null.
        GameObject gameEventManager = GameObject.Find("GameEventManager");
        if (gameEventManager != null)
        {
            return gameEventManager.GetComponent<PlayerStatus>();
        }
        return null;
    }

    public void CountUp()
    {
        // Advances the stage meter by 10 and refreshes only the meter display, not the full
        // status.
        playerData.CountUpMeter(10);
        ShowMeter();
    }

    public void ChangeParamByEquip()
    {
        // Each of the six slots is read the same way: an empty slot gives zeros and "-". The
        // weapon fills the right-hand fields and the shield the left-hand ones.
        EquipItemInfo equipDataSlotItem = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Weapon);
        Rhand_Atk = ((equipDataSlotItem != null) ? equipDataSlotItem.Atk : 0);
        Rhand_Def = ((equipDataSlotItem != null) ? equipDataSlotItem.Def : 0);
        Rhand_Mag = ((equipDataSlotItem != null) ? equipDataSlotItem.Mag : 0);
        // Agility comes from the item's EquipData, while attack, defence and magic come from the
        // item itself.
        Rhand_Agi = ((equipDataSlotItem != null) ? equipDataSlotItem.EquipData.EquipAgi : 0);
        RightHandEquip = ((equipDataSlotItem != null) ? equipDataSlotItem.Name : "-");
        equipDataSlotItem = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Shield);
        Lhand_Atk = ((equipDataSlotItem != null) ? equipDataSlotItem.Atk : 0);
        Lhand_Def = ((equipDataSlotItem != null) ? equipDataSlotItem.Def : 0);
        Lhand_Mag = ((equipDataSlotItem != null) ? equipDataSlotItem.Mag : 0);
        Lhand_Agi = ((equipDataSlotItem != null) ? equipDataSlotItem.EquipData.EquipAgi : 0);
        LeftHandEquip = ((equipDataSlotItem != null) ? equipDataSlotItem.Name : "-");
        equipDataSlotItem = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Helm);
        Head_Atk = ((equipDataSlotItem != null) ? equipDataSlotItem.Atk : 0);
        Head_Def = ((equipDataSlotItem != null) ? equipDataSlotItem.Def : 0);
        Head_Mag = ((equipDataSlotItem != null) ? equipDataSlotItem.Mag : 0);
        Head_Agi = ((equipDataSlotItem != null) ? equipDataSlotItem.EquipData.EquipAgi : 0);
        HeadEquip = ((equipDataSlotItem != null) ? equipDataSlotItem.Name : "-");
        equipDataSlotItem = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Armor);
        Body_Atk = ((equipDataSlotItem != null) ? equipDataSlotItem.Atk : 0);
        Body_Def = ((equipDataSlotItem != null) ? equipDataSlotItem.Def : 0);
        Body_Mag = ((equipDataSlotItem != null) ? equipDataSlotItem.Mag : 0);
        Body_Agi = ((equipDataSlotItem != null) ? equipDataSlotItem.EquipData.EquipAgi : 0);
        BodyEquip = ((equipDataSlotItem != null) ? equipDataSlotItem.Name : "-");
        equipDataSlotItem = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.AccessoryA);
        Acce01_Atk = ((equipDataSlotItem != null) ? equipDataSlotItem.Atk : 0);
        Acce01_Def = ((equipDataSlotItem != null) ? equipDataSlotItem.Def : 0);
        Acce01_Mag = ((equipDataSlotItem != null) ? equipDataSlotItem.Mag : 0);
        Acce01_Agi = ((equipDataSlotItem != null) ? equipDataSlotItem.EquipData.EquipAgi : 0);
        AcceEquip01 = ((equipDataSlotItem != null) ? equipDataSlotItem.Name : "-");
        equipDataSlotItem = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.AccessoryB);
        Acce02_Atk = ((equipDataSlotItem != null) ? equipDataSlotItem.Atk : 0);
        Acce02_Def = ((equipDataSlotItem != null) ? equipDataSlotItem.Def : 0);
        Acce02_Mag = ((equipDataSlotItem != null) ? equipDataSlotItem.Mag : 0);
        Acce02_Agi = ((equipDataSlotItem != null) ? equipDataSlotItem.EquipData.EquipAgi : 0);
        AcceEquip02 = ((equipDataSlotItem != null) ? equipDataSlotItem.Name : "-");
        // Totals are recalculated before the screen is refreshed, so readers of the public fields
        // see the new equipment.
        StatusCalc();
        ShowStatus();
    }

    public void StatusCalc()
    {
        // Skill buffs count only while a battle is running; outside battle every up rate is 1.
        bool isInBattle = BattleEvent.GetInstance().IsInBattle;
        float atkUpRate = isInBattle ? (1f + playerData.SkillUpPercentAtk) : 1f;
        float defUpRate = isInBattle ? (1f + playerData.SkillUpPercentDef) : 1f;
        float magUpRate = isInBattle ? (1f + playerData.SkillUpPercentMagic) : 1f;
        float avoidUpRate = isInBattle ? (1f + playerData.SkillUpPercentAvoid) : 1f;
        // Petrification multiplies attack, defence, magic and both avoidance rates by
        // StoneMinusPercent.
        float stoneRate = playerData.IsStone ? playerData.StoneMinusPercent : 1f;
        Equip_Atk = Rhand_Atk + Lhand_Atk + Head_Atk + Body_Atk + Acce01_Atk + Acce02_Atk;
        Equip_Def = Rhand_Def + Lhand_Def + Head_Def + Body_Def + Acce01_Def + Acce02_Def;
        Equip_Mag = Rhand_Mag + Lhand_Mag + Head_Mag + Body_Mag + Acce01_Mag + Acce02_Mag;
        Equip_Agi = Rhand_Agi + Lhand_Agi + Head_Agi + Body_Agi + Acce01_Agi + Acce02_Agi;
        // Example: PlayerAtk 50 with 20 from equipment and a 0.2 attack buff in battle gives 70 ×
        // 1.2 = 84, truncated to int and kept within 0..MaxTotalParam.
        AtkTotal = Mathf.Clamp((int)(((playerData.PlayerAtk + Equip_Atk) * atkUpRate * stoneRate)), 0, MaxTotalParam);
        DefTotal = Mathf.Clamp((int)(((playerData.PlayerDef + Equip_Def) * defUpRate * stoneRate)), 0, MaxTotalParam);
        MagTotal = Mathf.Clamp((int)(((playerData.PlayerMag + Equip_Mag) * magUpRate * stoneRate)), 0, MaxTotalParam);
        AgiTotal = playerData.PlayerAgi + Equip_Agi;
        // Example with default values: AgiTotal 100 gives (5 + 100 × 0.1) × 1 = 15%, and the
        // result can never pass 70.
        AvoidRate = (int)Mathf.Clamp(((avoidRateMin + AgiTotal * avoidCalcRate) * avoidUpRate * stoneRate), 0f, avoidRateMax);
        // No battle buff here: the same 100 agility gives 30 + 10 = 40%, capped at 90.
        TrapAvoidRate = (int)Mathf.Clamp(((trapAvoidRateMin + AgiTotal * avoidCalcRate) * stoneRate), 0f, trapAvoidRateMax);
    }

    public void ShowStatus(bool isUpdateStatusUp = false)
    {
        // Recalculates first, so the totals shown never lag behind the current equipment, buffs or
        // ailments.
        StatusCalc();
        nameText.text = playerData.PlayerName;
        stagename.text = _StageDataStatus.GetStageName(playerData.StageNumber);
        playerrank.text = playerData.PlayerRanName;
        lefthandequiptext.text = LeftHandEquip;
        righthandequiptext.text = RightHandEquip;
        headequiptext.text = HeadEquip;
        bodyequiptext.text = BodyEquip;
        acceequip01text.text = AcceEquip01;
        acceequip02text.text = AcceEquip02;
        meterText.text = playerData.MeterCount.ToString();
        goldText.text = playerData.GoldCount.ToString();
        cristalText.text = playerData.CristalCount.ToString();
        lvText.text = playerData.PlayerLv.ToString();
        // Shown as current over maximum, e.g. "45/120".
        hpRatio.text = playerData.PlayerHp + "/" + playerData.PlayerMaxHp;
        maxHpText.text = playerData.PlayerMaxHp.ToString();
        // Experience still needed for the next level, floored at 0 so a surplus never shows a
        // negative value.
        expText.text = string.Format("あと{0}", Mathf.Max(playerData.GetNextExperienceByLevelUp() - playerData.PlayerExp, 0));
        atkBase.text = playerData.PlayerAtk.ToString();
        defBase.text = playerData.PlayerDef.ToString();
        magBase.text = playerData.PlayerMag.ToString();
        agiBase.text = playerData.PlayerAgi.ToString();
        playcount.text = playerData.PlayCount.ToString();
        clearcount.text = playerData.ClearCount.ToString();
        maxdamage.text = playerData.MaxDamage.ToString();
        atktotaltext.text = AtkTotal.ToString();
        deftotaltext.text = DefTotal.ToString();
        magtotaltext.text = MagTotal.ToString();
        agitotaltext.text = AgiTotal.ToString();
        avoidratetext.text = AvoidRate + "%";
        trapavoidratetext.text = TrapAvoidRate + "%";
        equip_atktext.text = GetTotalEquipParamString(Equip_Atk);
        equip_deftext.text = GetTotalEquipParamString(Equip_Def);
        equip_magtext.text = GetTotalEquipParamString(Equip_Mag);
        equip_agitext.text = GetTotalEquipParamString(Equip_Agi);
        lhand_atktext.text = GetParamString(Lhand_Atk);
        rhand_atktext.text = GetParamString(Rhand_Atk);
        head_atktext.text = GetParamString(Head_Atk);
        body_atktext.text = GetParamString(Body_Atk);
        acce01_atktext.text = GetParamString(Acce01_Atk);
        acce02_atktext.text = GetParamString(Acce02_Atk);
        lhand_deftext.text = GetParamString(Lhand_Def);
        rhand_deftext.text = GetParamString(Rhand_Def);
        head_deftext.text = GetParamString(Head_Def);
        body_deftext.text = GetParamString(Body_Def);
        acce01_deftext.text = GetParamString(Acce01_Def);
        acce02_deftext.text = GetParamString(Acce02_Def);
        lhand_magtext.text = GetParamString(Lhand_Mag);
        rhand_magtext.text = GetParamString(Rhand_Mag);
        head_magtext.text = GetParamString(Head_Mag);
        body_magtext.text = GetParamString(Body_Mag);
        acce01_magtext.text = GetParamString(Acce01_Mag);
        acce02_magtext.text = GetParamString(Acce02_Mag);
        lhand_agitext.text = GetParamString(Lhand_Agi);
        rhand_agitext.text = GetParamString(Rhand_Agi);
        head_agitext.text = GetParamString(Head_Agi);
        body_agitext.text = GetParamString(Body_Agi);
        acce01_agitext.text = GetParamString(Acce01_Agi);
        acce02_agitext.text = GetParamString(Acce02_Agi);
        // Growth type values for the player's growth type; a zero value shows as "-" through
        // GetParamString.
        GrowthTypeData data = growthTypeStatus.GetData(playerData.GrowType);
        textGrowType.text = data.Name;
        textGrowHp.text = GetParamString(data.Hp);
        textGrowAtk.text = GetParamString(data.Atk);
        textGrowDef.text = GetParamString(data.Def);
        textGrowMag.text = GetParamString(data.Mag);
        textGrowAgi.text = GetParamString(data.Agi);
        // Each ailment icon follows its flag, and the counters for stone, curse, bleed and confuse
        // are hidden whenever their ailment is inactive.
        iconPoison.SetActive(playerData.IsPoison);
        iconParalysis.SetActive(playerData.IsParalysis);
        iconStone.SetActive(playerData.IsStone);
        textStoneCount.text = playerData.CountStone.ToString();
        textStoneCount.gameObject.SetActive(playerData.IsStone);
        iconDeadCurse.SetActive(playerData.IsCurse);
        textCurseCount.text = playerData.CountCurse.ToString();
        textCurseCount.gameObject.SetActive(playerData.IsCurse);
        iconBleed.SetActive(playerData.IsBleed);
        textBleedCount.text = playerData.CountBleed.ToString();
        textBleedCount.gameObject.SetActive(playerData.IsBleed);
        iconConfuse.SetActive(playerData.IsConfuse);
        textConfuseCount.text = playerData.CountConfuse.ToString();
        textConfuseCount.gameObject.SetActive(playerData.IsConfuse);
        // Fill ratio 0..1 for the HP bar, e.g. 45 / 120 = 0.375.
        playerHpGauge.fillAmount = (float)playerData.PlayerHp / (float)playerData.PlayerMaxHp;
        playerExpGauge.fillAmount = (float)playerData.PlayerExp / (float)playerData.GetNextExperienceByLevelUp();
        ShowMeter();
        // In battle the previous buff text is kept unless a rebuild is requested; outside battle
        // it is cleared.
        string statusUpText = battleEvent.IsInBattle ? textStatusUpInfo.text : string.Empty;
        // Rebuilds the list from the current buffs only when the caller passes isUpdateStatusUp,
        // one line per active buff.
        if (battleEvent.IsInBattle && isUpdateStatusUp)
        {
            statusUpText = string.Empty;
            if (playerData.SkillUpPercentAtk > 0f)
            {
                // The "00" format gives at least two digits: a 0.2 buff shows 20, a 0.05 buff
                // shows 05.
                statusUpText += $"攻撃+{playerData.SkillUpPercentAtk * 100f:00}%";
            }
            if (playerData.SkillUpPercentDef > 0f)
            {
                if (statusUpText.Length > 0)
                {
                    statusUpText += "\n";
                }
                statusUpText += $"防御+{playerData.SkillUpPercentDef * 100f:00}%";
            }
            if (playerData.SkillUpPercentMagic > 0f)
            {
                if (statusUpText.Length > 0)
                {
                    statusUpText += "\n";
                }
                statusUpText += $"魔法+{playerData.SkillUpPercentMagic * 100f:00}%";
            }
            if (playerData.SkillUpPercentAvoid > 0f)
            {
                if (statusUpText.Length > 0)
                {
                    statusUpText += "\n";
                }
                // Avoidance is shown as a multiplier rather than a percent: a 0.5 buff shows x1.5.
                statusUpText += $"回避x{1f + playerData.SkillUpPercentAvoid:0.0}";
            }
            // A defence drop on the current monster is added in its own colour so it stands apart
            // from the player's buffs.
            if (battleEvent._MonsterData.DownDefPercent > 0f)
            {
                if (statusUpText.Length > 0)
                {
                    statusUpText += "\n";
                }
                statusUpText += Lib.GetStringWithColorTag($"敵の防御-{battleEvent._MonsterData.DownDefPercent * 100f:00}%", colorStatusDownEnemy);
            }
        }
        textStatusUpInfo.text = statusUpText;
        // The buff panel is visible only during battle.
        textStatusUpInfo.gameObject.SetActive(battleEvent.IsInBattle);
        turnCount.text = $"{playerData.PlayerTurn}ターン";
        // The turn counter is shown only in the arena.
        turnCount.gameObject.SetActive(playerData.IsInArena());
        SetMessageWindowColor(MainMessageWindow);
        // Fixed labels come first; the colour-tagged attribute line below is appended only when
        // equipLoad returns a non-empty description.
        string statusLabels = "プレイ回数\u3000\n最大ダメージ\n";
        string attributeDesc = equipLoad.GetEquipAttributeStatusDesc(battleEvent.AttackWeaponPlusRate, battleEvent.AttackOtherPlusRate);
        if (attributeDesc.Length > 0)
        {
            attributeDesc = Lib.GetStringWithColorTag(attributeDesc, colorAttackAttribute);
        }
        statusMessageWindowText.text = statusLabels + attributeDesc;
    }

    public void ShowMeter()
    {
        // The gauge fills against the current stage's data length; a meter of 63 on a stage of
        // length 50 shows 50 and a full gauge.
        int length = _StageDataStatus.GetData(playerData.StageNumber).Length;
        int shownMeter = Mathf.Min(playerData.MeterCount, length);
        MeterGauge.fillAmount = (float)shownMeter / (float)length;
        // In the arena the gauge is still set, but the number shown is forced to 0.
        if (playerData.IsInArena())
        {
            shownMeter = 0;
        }
        meterText.text = shownMeter.ToString();
    }

    private string GetTotalEquipParamString(int param)
    {
        // ToString already carries the minus sign, so only positive and zero values get a "+": 5
        // gives green "+5", 0 gives "+0" in the normal colour, -3 gives red "-3".
        string paramText = param.ToString();
        string sign = (param < 0) ? string.Empty : "+";
        Color color = (param == 0) ? colorTotalEquipParamNormal : ((param > 0) ? colorTotalEquipParamPlus : colorTotalEquipParamMinus);
        return Lib.GetStringWithColorTag(sign + paramText, color);
    }

    private string GetParamString(int param)
    {
        // Zero shows as "-" so empty slots and zero growth values read as blank.
        string result = "-";
        if (param != 0)
        {
            result = param.ToString();
        }
        return result;
    }

    private void Start()
    {
        // Both instances must be cached before ChangeParamByEquip, because StatusCalc and
        // ShowStatus read playerData and battleEvent.
        battleEvent = BattleEvent.GetInstance();
        playerData = PlayerData.GetInstance();
        textStatusUpInfo.text = string.Empty;
        ChangeParamByEquip();
        ShowStatus();
    }

    public void SetMessageWindowColor(GameObject messageWindow)
    {
        // Windows without an Image component are left unchanged.
        Image image = messageWindow.GetComponent<Image>();
        if (image != null)
        {
            // Example: 30 HP of 100 gives 30%, which is not above the default 30, so the warning
            // colour is used.
            float hpPercent = (float)playerData.PlayerHp / (float)playerData.PlayerMaxHp * 100f;
            image.color = ((hpPercent > percentHpWarning) ? Color.white : colorHpWarning);
        }
    }
}
