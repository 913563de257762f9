/*
 * Keeps the player's character, progress and battle ailments in one component and stores them as
 * key-value pairs in PreviewLabs.PlayerPrefs, reading Unity's PlayerPrefs only to carry older
 * saves over. Awake calls Load, which reads the PreviewLabs store or, when that store has no HP
 * key, reads the Unity store and then saves the result into the PreviewLabs store. Many gameplay
 * methods change fields and refresh the PlayerStatus view through ShowStatus, while only some of
 * them call Save, which writes to the store and flushes only when asked. Backup and Restore copy
 * values to and from a parallel set of keys whose names end in the backup suffix.
 */
using UnityEngine;

public class PlayerData : MonoBehaviour {

  /// <summary>
  /// Supplies the per-level stat gains for the current growth type in LevelUp, so it must be
  /// assigned before any level up.
  /// </summary>
  [SerializeField] GrowthTypeStatus growthTypeStatus;
  [SerializeField]
  private PlayerStatus playerStatus;

  /// <summary>
  /// When assigned and reporting IsBetaVersion as false, Save writes the app version and Load marks
  /// saves that lack one.
  /// </summary>
  [SerializeField] TitleManager titleManager;

  /// <summary>
  /// LevelUp never raises the level past this value, and isCanLeveUp returns false once it is
  /// reached.
  /// </summary>
  public const int PlayerLvMax = 999;
  /// <summary>
  /// Upper bound of the clamp in AddGold; crystals have no such cap in AddCrystal.
  /// </summary>
  public const int MaxGoldCount = 9999999;
  /// <summary>
  /// Length of every per-stage array; each is indexed by stage number minus one, so valid stage
  /// numbers run from 1 to 10.
  /// </summary>
  const int MaxStage = 10;
  /// <summary>
  /// Turn counts that SetStone, SetBleed, SetCurse and SetConfuse load into the matching countdown;
  /// as public fields of a MonoBehaviour, values set in the scene override these initializers.
  /// </summary>
  public int MaxTurnStone = 10;
  public int MaxTurnBleed = 10;
  public int MaxTurnCurse = 10;
  public int MaxTurnConfuse = 10;
  [SerializeField]
  public float StoneMinusPercent = 0.7f;
  [SerializeField]
  public float BleedDamagePercent = 0.1f;
  [SerializeField]
  public float PoisonDamagePercent = 0.05f;
  [SerializeField]
  public float ParalysisPercent = 0.3f;
  /// <summary>
  /// Only the presence of this key matters: IsFirstBoot tests HasKey and SetFirstBooted writes it
  /// with a false value.
  /// </summary>
  static string KEY_IS_FIRST_BOOT = "PlayerData.IsFirstBoot";

  public const int MaxPlayerNameLength = 6;
  const string DefaultPlayerName = "冒険者";
  const string DefaultPlayerRankName = "持たざる者";
  /// <summary>
  /// Starting stats; ResetData and the load and restore fallbacks use them, and Backup puts the
  /// four combat stats back to them.
  /// </summary>
  const int DefaultMaxHp = 25;
  const int DefaultAtk = 5;
  const int DefaultDef = 5;
  const int DefaultMag = 5;
  const int DefaultAgi = 5;
  const int TestPlusCrystal = 100;

  public enum GrowthType
  {
    Fighter,
    Wizerd,
    Thief
  }

  string playerName = DefaultPlayerName;
  int playerRank = 1;
  int playerLv = 1;
  int playerMaxHp = DefaultMaxHp;
  int playerHp = DefaultMaxHp;
  int playerExp = 0;
  int playerAtk = DefaultAtk;
  int playerDef = DefaultDef;
  int playerMag = DefaultMag;
  int playerAgi = DefaultAgi;
  /// <summary>
  /// Temporary battle buffs as fractions; the SkillUp methods raise them, UpdateSkillParamByTurn
  /// lowers each by 0.1 per call and ResetBattleParameter clears them.
  /// </summary>
  float skillUpPercentAtk = 0;
  float skillUpPercentDef = 0;
  float skillUpPercentMagic = 0;
  float skillUpPercentAvoid = 0;

  /// <summary>
  /// Distance on the current stage; CountUpMeter keeps it between 0 and MaxMeterCount, and
  /// WarpStage, ResetMeter, WarpNextStage and SetStartStage set it directly.
  /// </summary>
  int meterCount;
  int goldCount = DefaultGoldCount;
  int cristalCount = DefaultCristalCount;
  int stageNumber = 1;
  int playCount;
  int maxDamage;
  /// <summary>
  /// Per-stage records indexed by stage minus one; Save writes the flag arrays as comma-separated
  /// text and the int arrays through Lib.
  /// </summary>
  bool[] listStageClearFlag = new bool[MaxStage];
  bool[] listStageOpenedFlag = new bool[MaxStage];
  int[] listMaxStageWalkLength = new int[MaxStage];

  int playerTurn = 0;
  int clearCount = 0;
  /// <summary>
  /// A 0 entry means no record yet, which RegisterMinClearTurn treats as beaten by any turn count.
  /// </summary>
  int[] listMinClearTurn = new int[MaxStage];

  /// <summary>
  /// Last stage below 9 recorded by RegisterCurrentStage; ResetData puts it back to 1.
  /// </summary>
  int oldStageNumber = 1;
  bool isDeletedAd;

  /// <summary>
  /// Ailment flags; stone, curse, bleed and confuse also have a turn countdown below, while poison
  /// and paralysis have none.
  /// </summary>
  bool isPoison, isParalysis, isStone, isCurse, isConfuse;
  bool isBleed;
  int countStone;
  int countCurse;
  int countBleed;
  int countConfuse;
  /// <summary>
  /// Set by SetCurse so that ResetStatusForBattleEnd can lift a curse that began during the current
  /// battle.
  /// </summary>
  bool isCursedInThisBattle;

  const GrowthType DefaultGrowthType = GrowthType.Fighter;
  GrowthType growthType = DefaultGrowthType;

  bool isGotClearItem = false;

  /// <summary>
  /// Declared after their use in the field initializers above, which is valid because they are
  /// constants.
  /// </summary>
  const int DefaultGoldCount = 30;
  const int DefaultCristalCount = 20;

  /// <summary>
  /// Raised by Load for saves without an app version; Save does not write it, so it is worked out
  /// again on each load.
  /// </summary>
  bool isBetaPlayer = false;

  /// <summary>
  /// Store key names; renaming one makes Load miss the value saved under the old name and fall back
  /// to its default.
  /// </summary>
  const string KEY_PLAYER_APP_VERSION = "PlayerData.AppVersion";
  const string KEY_PLAYER_NAME = "PlayerData.PlayerName";
  const string KEY_PLAYER_RANK = "PlayerData.PlayerRank";
  const string KEY_PLAYER_LV = "PlayerData.PlayerLv";
  const string KEY_PLAYER_MAXHP = "PlayerData.PlayerMaxHp";
  const string KEY_PLAYER_HP = "PlayerData.PlayerHp";
  const string KEY_PLAYER_EXP = "PlayerData.PlayerExp";
  const string KEY_PLAYER_ATK = "PlayerData.PlayerAtk";
  const string KEY_PLAYER_DEF = "PlayerData.PlayerDef";
  const string KEY_PLAYER_MAG = "PlayerData.PlayerMag";
  const string KEY_PLAYER_AGI = "PlayerData.PlayerAgi";
  const string KEY_PLAYER_SKILL_UP_ATK = "PlayerData.SkillUpPercentAtk";
  const string KEY_PLAYER_SKILL_UP_DEF = "PlayerData.SkillUpPercentDef";
  const string KEY_PLAYER_SKILL_UP_MADIC = "PlayerData.SkillUpPercentMagic";
  const string KEY_PLAYER_SKILL_UP_AVOID = "PlayerData.SkillUpPercentAvoid";
  const string KEY_PLAYER_METER = "PlayerData.MeterCount";
  const string KEY_PLAYER_GOLD = "PlayerData.GoldCount";
  const string KEY_PLAYER_CRISTAL = "PlayerData.CristalCount";
  const string KEY_PLAYER_STAGE = "PlayerData.StageNumber";
  const string KEY_PLAYER_PLAY_COUNT = "PlayerData.PlayCount";
  const string KEY_PLAYER_MAX_DAMAGE = "PlayerData.MaxDamage";
  const string KEY_PLAYER_LIST_STAGE_CLEAR_FLAG = "PlayerData.listStageClearFlag";
  const string KEY_PLAYER_LIST_STAGE_OPENED_FLAG = "PlayerData.listStageOpenedFlag";
  const string KEY_PLAYER_LIST_MAX_WALK_LENGTH = "PlayerData.listMaxStageWalkLength";
  const string KEY_PLAYER_TURN = "PlayerData.PlayerTurn";
  const string KEY_PLAYER_CLEAR_COUNT = "PlayerData.ClearCount";
  const string KEY_PLAYER_LIST_MIN_CLEAR_TURN = "PlayerData.listMinClearTurn";
  const string KEY_PLAYER_OLD_STAGE_NUMBER = "PlayerData.OldStageNumber";
  const string KEY_PLAYER_IS_DELETED_AD = "PlayerData.IsDeletedAd";
  const string KEY_PLAYER_IS_POISON = "PlayerData.IsPoision";
  const string KEY_PLAYER_IS_PARALYSIS = "PlayerData.IsParalysis";
  const string KEY_PLAYER_IS_STONE = "PlayerData.IsStone";
  const string KEY_PLAYER_COUNT_STONE = "PlayerData.CountStone";
  const string KEY_PLAYER_IS_CURSE = "PlayerData.IsCurse";
  const string KEY_PLAYER_COUNT_CURSE = "PlayerData.CountCurse";
  const string KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE = "PlayerData.isCursedInThisBattle";
  const string KEY_PLAYER_IS_BLEED = "PlayerData.IsBleed";
  const string KEY_PLAYER_COUNT_BLEED = "PlayerData.CountBleed";
  const string KEY_PLAYER_IS_CONFUSE = "PlayerData.IsConfuse";
  const string KEY_PLAYER_COUNT_CONFUSE = "PlayerData.CountConfuse";
  const string KEY_PLAYER_IS_GOT_CLEAR_ITEM = "PlayerData.IsGotClearItem";
  const string KEY_PLAYER_GROW_TYPE = "PlayerData.GrowType";
  /// <summary>
  /// Appended to a key name to form its backup key; an empty or missing backup name key means no
  /// backup is held.
  /// </summary>
  const string BACKUP_SUFFIX = "Backup";

  /// <summary>
  /// Upper bound of the clamp in CountUpMeter.
  /// </summary>
  const int MaxMeterCount = 999990;

  /// <summary>
  /// The setter only changes the field; the name reaches the store on the next Save.
  /// </summary>
  public string PlayerName { get { return playerName; } set { playerName = value; } }
  public int PlayerRank { get { return playerRank; } }
  /// <summary>
  /// Returns the default rank name whatever PlayerRank holds.
  /// </summary>
  public string PlayerRanName { get { return DefaultPlayerRankName; } }
  public int PlayerLv { get { return playerLv; } }
  public int PlayerMaxHp { get { return playerMaxHp; } }
  public int PlayerHp { get { return playerHp; } }
  public int PlayerExp { get { return playerExp; } }
  public int PlayerAtk { get { return playerAtk; } }
  public int PlayerDef { get { return playerDef; } }
  public int PlayerMag { get { return playerMag; } }
  public int PlayerAgi { get { return playerAgi; } }

  public float SkillUpPercentAtk
  {
    get
    {
      return skillUpPercentAtk;
    }
  }

  public float SkillUpPercentDef
  {
    get
    {
      return skillUpPercentDef;
    }
  }

  public float SkillUpPercentMagic
  {
    get
    {
      return skillUpPercentMagic;
    }
  }

  public float SkillUpPercentAvoid
  {
    get
    {
      return skillUpPercentAvoid;
    }
  }

  public int MeterCount { get { return meterCount; } }

  /// <summary>
  /// Saves without flushing.
  /// </summary>
  public void ResetMeter()
  {
    meterCount = 0;
    Save();
  }

  public int GoldCount { get { return goldCount; } }
  public int CristalCount { get { return cristalCount; } }
  public int StageNumber { get { return stageNumber; } }

  public int PlayCount { get { return playCount; } }
  public void AddPlayCount() { ++playCount; Save (); }
  public int MaxDamage { get { return maxDamage; } }
  /// <summary>
  /// Keeps the highest damage seen and saves only when it rises, so equal or lower damage changes
  /// nothing.
  /// </summary>
  public void RegisterMaxDamage (int damage)
  {
    if (damage > maxDamage) {
      maxDamage = damage;
      Debug.Log ("max damage was updated. " + maxDamage);
      Save ();
    }
  }
  /// <summary>
  /// Returns the live array, so a caller writing into it changes state without going through Save.
  /// </summary>
  public bool[] ListStageClearFlag { get { return listStageClearFlag; } }

  /// <summary>
  /// Numbers outside 1 to 10 give false instead of an index error.
  /// </summary>
  public bool IsStageClear (int stageNumber)
  {
    if (stageNumber >= 1 && stageNumber <= MaxStage) {
      return listStageClearFlag [stageNumber - 1];
    }
    return false;
  }

  public bool[] ListStageOpenedFlag { get { return listStageOpenedFlag; } }
  /// <summary>
  /// Stages 7 and 10 count as opened once stage 6 is cleared, whatever their stored flag says;
  /// other stages use the flag, and out-of-range numbers give false. Example: with stage 6 cleared
  /// and the stored flag for 10 false, IsStageOpened(10) returns true.
  /// </summary>
  public bool IsStageOpened (int stageNumber)
  {
    if (IsStageClear (6)) {
      if (stageNumber == 7 || stageNumber == MaxStage) {
        return true;
      }
    }
    if (stageNumber >= 1 && stageNumber <= MaxStage) {
      return listStageOpenedFlag [stageNumber - 1];
    }
    return false;
  }
  public int[] ListMaxStageWalkLength { get { return listMaxStageWalkLength; } }
  /// <summary>
  /// Logs an error and returns 0 for numbers outside 1 to 10.
  /// </summary>
  public int GetMaxStageWalkLength (int stageNumber)
  {
    if (stageNumber >= 1 && stageNumber <= MaxStage) {
      return listMaxStageWalkLength [stageNumber - 1];
    } else {
      Debug.LogError ("invalidate stage number:" + stageNumber);
    }
    return 0;
  }

  /// <summary>
  /// Keeps the longest length per stage and saves only on a new maximum: with 120 stored, a length
  /// of 100 leaves 120 and skips Save, while 150 stores 150 and saves.
  /// </summary>
  public void SetMaxStageWalkLength (int stageNumber, int length)
  {
    if (stageNumber >= 1 && stageNumber <= MaxStage) {
      if (GetMaxStageWalkLength (stageNumber) < length) {
        listMaxStageWalkLength [stageNumber - 1] = length;
        Save ();
      }
    } else {
      Debug.LogError ("invalidate stage number:" + stageNumber);
    }
  }

  public int PlayerTurn { get { return playerTurn; } }
  public void AddTurn() { ++playerTurn; Save (); }
  public int ClearCount { get { return clearCount; } }
  public void AddClearCount() { ++clearCount; Save (); }
  public int[] ListMinClearTurn { get { return listMinClearTurn; } }
  /// <summary>
  /// Logs an error and returns 0 for numbers outside 1 to 10, the same value that means no record.
  /// </summary>
  public int GetMinClearTurn (int stageNumber)
  {
    if (stageNumber >= 1 && stageNumber <= MaxStage) {
      return listMinClearTurn [stageNumber - 1];
    } else {
      Debug.LogError ("invalidate stage number:" + stageNumber);
      return 0;
    }
  }
  /// <summary>
  /// Records playerTurn for the current stage when no record exists (0) or the new count is lower,
  /// and returns true only then. Example: with 40 stored, a playerTurn of 35 is stored and returns
  /// true, while 40 returns false. A playerTurn of 0 would be stored as 0 and still read as no
  /// record.
  /// </summary>
  public bool RegisterMinClearTurn()
  {
    if (stageNumber >= 1 && stageNumber <= MaxStage) {
      int prevTurn = GetMinClearTurn (stageNumber);
      if (prevTurn == 0 || prevTurn > playerTurn) {
        listMinClearTurn [stageNumber - 1] = playerTurn;
        Save ();
        return true;
      }
    } else {
      Debug.LogError ("invalidate stage number:" + stageNumber);
    }
    return false;
  }

  public int OldStageNumber { get { return oldStageNumber; } }
  /// <summary>
  /// Only stages below 9 are remembered, so stages 9 and 10, which IsStageArena treats as arena,
  /// leave oldStageNumber unchanged.
  /// </summary>
  public void RegisterCurrentStage()
  {
    if (stageNumber < 9) {
      oldStageNumber = stageNumber;
      Save ();
    }
  }

  /// <summary>
  /// Setting this saves and flushes at once.
  /// </summary>
  public bool IsDeletedAd { get { return isDeletedAd; } set { isDeletedAd = value; Save (true); } }

  public bool IsPoison { get { return isPoison; } }
  /// <summary>
  /// Poison and paralysis have no countdown; they stay until a recovery method clears them, and
  /// paralysis is also cleared by ResetBattleParameter and ResetStatusForBattleEnd.
  /// </summary>
  public void SetPoison() { isPoison = true; }
  public bool IsParalysis { get { return isParalysis; } }
  public void SetParalysis() { isParalysis = true; }
  public bool IsStone { get { return isStone; } }
  public int CountStone { get { return countStone; } }

  /// <summary>
  /// Applies only when not already stoned, so a repeated hit does not restart the countdown;
  /// returns whether it applied.
  /// </summary>
  public bool SetStone() {
    if (!isStone) {
      isStone = true;
      countStone = MaxTurnStone;
      return true;
    }
    return false;
  }
  public bool IsCurse { get { return isCurse; } }
  public int CountCurse { get { return countCurse; } }

  /// <summary>
  /// Like SetStone it applies only once and leaves a running countdown alone, and it also marks the
  /// curse as begun in this battle.
  /// </summary>
  public bool SetCurse() {
    if (!isCurse) {
      isCurse = true;
      countCurse = MaxTurnCurse;
      isCursedInThisBattle = true;
      return true;
    }
    return false;
  }

  public bool IsCursedInThisBattle
  {
    get
    {
      return isCursedInThisBattle;
    }
    set
    {
      isCursedInThisBattle = value;
    }
  }
  public bool IsBleed { get { return isBleed; } }
  public int CountBleed { get { return countBleed; } }
  /// <summary>
  /// Unlike stone and curse, each call restarts the bleed countdown even while bleeding.
  /// </summary>
  public void SetBleed() {
    isBleed = true;
    countBleed = MaxTurnBleed;
  }
  public bool IsConfuse { get { return isConfuse; } }
  public int CountConfuse { get { return countConfuse; } }
  /// <summary>
  /// Restarts the countdown on each call; ChangeStatusByTurn does not count countConfuse down.
  /// </summary>
  public void SetConfuse() {
    isConfuse = true;
    countConfuse = MaxTurnConfuse;
  }
  public bool IsGotClearItem { get { return isGotClearItem; } set { isGotClearItem = value; } }
  public GrowthType GrowType { get { return growthType; } }

  /// <summary>
  /// The setter only stores and logs the value; nothing here saves it.
  /// </summary>
  public bool IsBetaPlayer
  {
    get
    {
      return isBetaPlayer;
    }
    set
    {
      isBetaPlayer = value;
      Debug.Log("IsBetaPlayer:" + isBetaPlayer);
    }
  }

  /// <summary>
  /// Searches the scene for a GameObject named "GameData" on each call and returns its PlayerData,
  /// or null when that object is missing.
  /// </summary>
  public static PlayerData GetInstance()
  {
    GameObject gameData = GameObject.Find("GameData");
    if (gameData != null) {
      return gameData.GetComponent<PlayerData>();
    }
    return null;
  }

  // Use this for initialization
  void Awake () {
    // Loading in Awake fills the fields before other components' Start methods run and read them.
    Load();
  }

  // Update is called once per frame
  void Update () {

  }

  /// <summary>
  /// Writes the fields below into the PreviewLabs store; PreviewLabs.PlayerPrefs.Save is called
  /// only when isFlush is true.
  /// </summary>
  public void Save(bool isFlush = false)
  {
    // The app version goes into both stores and only for a non-beta build; Load uses its absence
    // to mark beta players.
    if (titleManager != null && !titleManager.IsBetaVersion) {
      PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_APP_VERSION, Application.version);
      PlayerPrefs.SetString(KEY_PLAYER_APP_VERSION, Application.version);
      Debug.Log ("Save: App Version saved.");
    }
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME, PlayerName);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_RANK, PlayerRank);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV, PlayerLv);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP, PlayerMaxHp);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP, PlayerHp);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP, PlayerExp);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK, PlayerAtk);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF, PlayerDef);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG, PlayerMag);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI, PlayerAgi);
    PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_ATK, SkillUpPercentAtk);
    PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_DEF, SkillUpPercentDef);
    PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_MADIC, SkillUpPercentMagic);
    PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_AVOID, SkillUpPercentAvoid);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_METER, MeterCount);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_GOLD, GoldCount);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CRISTAL, CristalCount);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_STAGE, StageNumber);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_PLAY_COUNT, PlayCount);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAX_DAMAGE, MaxDamage);
    // Flags are stored as comma-separated "1" and "0" text, so clears of stages 1 and 2 only give
    // "1,1,0,0,0,0,0,0,0,0".
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_CLEAR_FLAG, GetStringByBoolList(listStageClearFlag));
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_OPENED_FLAG, GetStringByBoolList(listStageOpenedFlag));
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MAX_WALK_LENGTH, Lib.GetStringByIntList(listMaxStageWalkLength));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_TURN, PlayerTurn);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CLEAR_COUNT, ClearCount);
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MIN_CLEAR_TURN, Lib.GetStringByIntList(listMinClearTurn));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_OLD_STAGE_NUMBER, OldStageNumber);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_DELETED_AD, Lib.GetIntValueByBool(isDeletedAd));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_POISON, Lib.GetIntValueByBool(IsPoison));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_PARALYSIS, Lib.GetIntValueByBool(IsParalysis));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_STONE, Lib.GetIntValueByBool(IsStone));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_STONE, CountStone);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSE, Lib.GetIntValueByBool(IsCurse));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CURSE, CountCurse);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, Lib.GetIntValueByBool(isCursedInThisBattle));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_BLEED, Lib.GetIntValueByBool(IsBleed));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_BLEED, countBleed);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CONFUSE, Lib.GetIntValueByBool(IsConfuse));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CONFUSE, CountConfuse);
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, Lib.GetIntValueByBool(IsGotClearItem));
    // Stored as the enum index: 0 Fighter, 1 Wizerd, 2 Thief.
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_GROW_TYPE, (int)GrowType);

    if (isFlush)
    {
      PreviewLabs.PlayerPrefs.Save();
    }

    Debug.Log("PlayerData.Save: isFlush = " + isFlush);
  }

  /// <summary>
  /// Runs only when the backup name key is empty or absent, so a second call before Restore keeps
  /// the first backup. It copies values to the suffixed keys without flushing, then puts attack,
  /// defence, magic and agility back to their defaults in memory; those resets reach the store only
  /// on the next Save.
  /// </summary>
  public void Backup()
  {
    string backupName = PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, string.Empty);
    if (backupName.Length == 0) {
      PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, PlayerName);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_RANK + BACKUP_SUFFIX, PlayerRank);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV + BACKUP_SUFFIX, PlayerLv);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP + BACKUP_SUFFIX, PlayerMaxHp);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP + BACKUP_SUFFIX, PlayerHp);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP + BACKUP_SUFFIX, PlayerExp);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK + BACKUP_SUFFIX, PlayerAtk);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF + BACKUP_SUFFIX, PlayerDef);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG + BACKUP_SUFFIX, PlayerMag);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI + BACKUP_SUFFIX, PlayerAgi);
      PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_ATK + BACKUP_SUFFIX, SkillUpPercentAtk);
      PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_DEF + BACKUP_SUFFIX, SkillUpPercentDef);
      PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_MADIC + BACKUP_SUFFIX, SkillUpPercentMagic);
      PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_AVOID + BACKUP_SUFFIX, SkillUpPercentAvoid);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_METER + BACKUP_SUFFIX, MeterCount);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_GOLD + BACKUP_SUFFIX, GoldCount);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CRISTAL + BACKUP_SUFFIX, CristalCount);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_STAGE + BACKUP_SUFFIX, StageNumber);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_PLAY_COUNT + BACKUP_SUFFIX, PlayCount);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAX_DAMAGE + BACKUP_SUFFIX, MaxDamage);
      PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_CLEAR_FLAG + BACKUP_SUFFIX, GetStringByBoolList(listStageClearFlag));
      PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_OPENED_FLAG + BACKUP_SUFFIX, GetStringByBoolList(listStageOpenedFlag));
      PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MAX_WALK_LENGTH + BACKUP_SUFFIX, Lib.GetStringByIntList(listMaxStageWalkLength));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_TURN + BACKUP_SUFFIX, PlayerTurn);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CLEAR_COUNT + BACKUP_SUFFIX, ClearCount);
      PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MIN_CLEAR_TURN + BACKUP_SUFFIX, Lib.GetStringByIntList(listMinClearTurn));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_OLD_STAGE_NUMBER + BACKUP_SUFFIX, OldStageNumber);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_DELETED_AD + BACKUP_SUFFIX, Lib.GetIntValueByBool(isDeletedAd));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_POISON + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsPoison));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_PARALYSIS + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsParalysis));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_STONE + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsStone));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_STONE + BACKUP_SUFFIX, CountStone);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSE + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsCurse));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CURSE + BACKUP_SUFFIX, CountCurse);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE + BACKUP_SUFFIX, Lib.GetIntValueByBool(isCursedInThisBattle));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_BLEED + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsBleed));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_BLEED + BACKUP_SUFFIX, countBleed);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CONFUSE + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsConfuse));
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CONFUSE + BACKUP_SUFFIX, CountConfuse);
      PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsGotClearItem));
      playerAtk = DefaultAtk;
      playerDef = DefaultDef;
      playerMag = DefaultMag;
      playerAgi = DefaultAgi;
    }
  }
  /// <summary>
  /// Used when the PreviewLabs store has no backup name key; copies backup values from Unity's
  /// PlayerPrefs into the PreviewLabs main keys, using defaults for any that are missing. Only
  /// name, rank, level, HP, experience, the four stats, ailments and the clear-item flag are
  /// copied.
  /// </summary>
  private void RestoreFromOldData()
  {
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME, PlayerPrefs.GetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, DefaultPlayerName));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_RANK, PlayerPrefs.GetInt(KEY_PLAYER_RANK + BACKUP_SUFFIX, 1));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV, PlayerPrefs.GetInt(KEY_PLAYER_LV + BACKUP_SUFFIX, 1));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP, PlayerPrefs.GetInt(KEY_PLAYER_MAXHP + BACKUP_SUFFIX, DefaultMaxHp));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP, PlayerPrefs.GetInt(KEY_PLAYER_HP + BACKUP_SUFFIX, DefaultMaxHp));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP, PlayerPrefs.GetInt(KEY_PLAYER_EXP + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK, PlayerPrefs.GetInt(KEY_PLAYER_ATK + BACKUP_SUFFIX, DefaultAtk));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF, PlayerPrefs.GetInt(KEY_PLAYER_DEF + BACKUP_SUFFIX, DefaultDef));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG, PlayerPrefs.GetInt(KEY_PLAYER_MAG + BACKUP_SUFFIX, DefaultMag));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI, PlayerPrefs.GetInt(KEY_PLAYER_AGI + BACKUP_SUFFIX, DefaultAgi));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_POISON, PlayerPrefs.GetInt(KEY_PLAYER_IS_POISON + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_PARALYSIS, PlayerPrefs.GetInt(KEY_PLAYER_IS_PARALYSIS + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_STONE, PlayerPrefs.GetInt(KEY_PLAYER_IS_STONE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_STONE, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_STONE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSE, PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CURSE, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CURSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_BLEED, PlayerPrefs.GetInt(KEY_PLAYER_IS_BLEED + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_BLEED, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_BLEED + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CONFUSE, PlayerPrefs.GetInt(KEY_PLAYER_IS_CONFUSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CONFUSE, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CONFUSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, PlayerPrefs.GetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM + BACKUP_SUFFIX, 0));
    // Emptying the backup name marks the backup as used, so the next Backup call writes a fresh
    // one.
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, string.Empty);
  }

  /// <summary>
  /// Copies backed-up values over the main keys in the store but leaves the fields alone; they
  /// change only when Load runs next. Like RestoreFromOldData it copies name, rank, level, HP,
  /// experience, four stats, ailments and the clear-item flag, so gold, crystals, stage data, buffs
  /// and meter keep their current stored values.
  /// </summary>
  public void Restore()
  {
    // After an earlier Restore the key still exists with an empty string, so this path runs again
    // and copies the backup values once more with an empty name, which Load then replaces with the
    // default.
    if (!PreviewLabs.PlayerPrefs.HasKey(KEY_PLAYER_NAME + BACKUP_SUFFIX))
    {
      RestoreFromOldData();
      return;
    }

    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME, PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, DefaultPlayerName));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_RANK, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_RANK + BACKUP_SUFFIX, 1));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_LV + BACKUP_SUFFIX, 1));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_MAXHP + BACKUP_SUFFIX, DefaultMaxHp));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_HP + BACKUP_SUFFIX, DefaultMaxHp));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_EXP + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_ATK + BACKUP_SUFFIX, DefaultAtk));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_DEF + BACKUP_SUFFIX, DefaultDef));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_MAG + BACKUP_SUFFIX, DefaultMag));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_AGI + BACKUP_SUFFIX, DefaultAgi));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_POISON, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_POISON + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_PARALYSIS, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_PARALYSIS + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_STONE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_STONE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_STONE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_STONE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CURSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CURSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_BLEED, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_BLEED + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_BLEED, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_BLEED + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CONFUSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CONFUSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CONFUSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CONFUSE + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM + BACKUP_SUFFIX, 0));
    PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, string.Empty);
  }

  /// <summary>
  /// Mirrors Load but reads Unity's PlayerPrefs; Load calls it when the PreviewLabs store lacks the
  /// HP key and then saves the result there, so an older save carries over on first start. With no
  /// old data either, each field takes its default.
  /// </summary>
  void LoadFromOldData()
  {
    if (titleManager != null && !titleManager.IsBetaVersion && PlayerPrefs.HasKey(KEY_PLAYER_HP) && !PlayerPrefs.HasKey(KEY_PLAYER_APP_VERSION))
    {
      IsBetaPlayer = true;
    }

    playerName = PlayerPrefs.GetString(KEY_PLAYER_NAME, DefaultPlayerName);
    // An empty stored name is treated like a missing one.
    if (playerName == string.Empty)
    {
      playerName = DefaultPlayerName;
    }
    playerRank = PlayerPrefs.GetInt(KEY_PLAYER_RANK, 1);
    playerLv = PlayerPrefs.GetInt(KEY_PLAYER_LV, 1);
    playerMaxHp = PlayerPrefs.GetInt(KEY_PLAYER_MAXHP, DefaultMaxHp);
    playerHp = PlayerPrefs.GetInt(KEY_PLAYER_HP, DefaultMaxHp);
    playerExp = PlayerPrefs.GetInt(KEY_PLAYER_EXP, 0);
    playerAtk = PlayerPrefs.GetInt(KEY_PLAYER_ATK, DefaultAtk);
    playerDef = PlayerPrefs.GetInt(KEY_PLAYER_DEF, DefaultDef);
    playerMag = PlayerPrefs.GetInt(KEY_PLAYER_MAG, DefaultMag);
    playerAgi = PlayerPrefs.GetInt(KEY_PLAYER_AGI, DefaultAgi);
    skillUpPercentAtk = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_ATK, 0);
    skillUpPercentDef = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_DEF, 0);
    skillUpPercentMagic = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_MADIC, 0);
    skillUpPercentAvoid = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_AVOID, 0);
    meterCount = PlayerPrefs.GetInt(KEY_PLAYER_METER, 0);
    goldCount = PlayerPrefs.GetInt(KEY_PLAYER_GOLD, DefaultGoldCount);
    cristalCount = PlayerPrefs.GetInt(KEY_PLAYER_CRISTAL, DefaultCristalCount);
    stageNumber = PlayerPrefs.GetInt(KEY_PLAYER_STAGE, 1);
    playCount = PlayerPrefs.GetInt(KEY_PLAYER_PLAY_COUNT, 0);
    maxDamage = PlayerPrefs.GetInt(KEY_PLAYER_MAX_DAMAGE, 0);
    SetBoolListByString(PlayerPrefs.GetString(KEY_PLAYER_LIST_STAGE_CLEAR_FLAG, string.Empty), listStageClearFlag);
    SetBoolListByString(PlayerPrefs.GetString(KEY_PLAYER_LIST_STAGE_OPENED_FLAG, string.Empty), listStageOpenedFlag);
    // Stages 1 and 9 are forced open on each load, whatever the stored flags say.
    SetStageOpenedFlag(1, true);
    SetStageOpenedFlag(9, true);
    Lib.SetIntListByString(listMaxStageWalkLength, PlayerPrefs.GetString(KEY_PLAYER_LIST_MAX_WALK_LENGTH, string.Empty));
    playerTurn   = PlayerPrefs.GetInt(KEY_PLAYER_TURN, 0);
    clearCount   = PlayerPrefs.GetInt(KEY_PLAYER_CLEAR_COUNT, 0);
    Lib.SetIntListByString(listMinClearTurn, PlayerPrefs.GetString(KEY_PLAYER_LIST_MIN_CLEAR_TURN, string.Empty));
    oldStageNumber = PlayerPrefs.GetInt(KEY_PLAYER_OLD_STAGE_NUMBER, 1);
    isDeletedAd = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_DELETED_AD, 0));
    isPoison = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_POISON, 0));
    isParalysis = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_PARALYSIS, 0));
    isStone = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_STONE, 0));
    countStone = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_STONE, 0);
    isCurse = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSE, 0));
    countCurse = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CURSE, 0);
    isCursedInThisBattle = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, 0));
    isBleed = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_BLEED, 0));
    countBleed = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_BLEED, 0);
    isConfuse = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_CONFUSE, 0));
    countConfuse = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CONFUSE, 0);
    isGotClearItem   = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, 0));
    // Casts the stored index straight to GrowthType; the default 0 gives Fighter.
    growthType = (GrowthType)PlayerPrefs.GetInt(KEY_PLAYER_GROW_TYPE, 0);
  }
  /// <summary>
  /// Reads the fields from the PreviewLabs store, each falling back to its default when its key is
  /// absent.
  /// </summary>
  public void Load()
  {
    // No HP key in the PreviewLabs store means it has never been written, so the Unity store is
    // read instead and the result is saved without flushing.
    if (!PreviewLabs.PlayerPrefs.HasKey(KEY_PLAYER_HP))
    {
      LoadFromOldData();
      Save();
      return;
    }

    // The HP test is true here because of the early return above; the deciding parts are a
    // non-beta build and a save without an app version.
    if (titleManager != null && !titleManager.IsBetaVersion && PreviewLabs.PlayerPrefs.HasKey(KEY_PLAYER_HP) && !PreviewLabs.PlayerPrefs.HasKey(KEY_PLAYER_APP_VERSION))
    {
      IsBetaPlayer = true;
    }

    playerName = PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_NAME, DefaultPlayerName);
    if(playerName == string.Empty)
    {
      playerName = DefaultPlayerName;
    }
    playerRank = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_RANK, 1);
    playerLv = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_LV, 1);
    playerMaxHp = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_MAXHP, DefaultMaxHp);
    playerHp = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_HP, DefaultMaxHp);
    playerExp = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_EXP, 0);
    playerAtk = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_ATK, DefaultAtk);
    playerDef = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_DEF, DefaultDef);
    playerMag = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_MAG, DefaultMag);
    playerAgi = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_AGI, DefaultAgi);
    skillUpPercentAtk = PreviewLabs.PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_ATK, 0);
    skillUpPercentDef = PreviewLabs.PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_DEF, 0);
    skillUpPercentMagic = PreviewLabs.PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_MADIC, 0);
    skillUpPercentAvoid = PreviewLabs.PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_AVOID, 0);
    meterCount = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_METER, 0);
    goldCount = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_GOLD, DefaultGoldCount);
    cristalCount = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_CRISTAL, DefaultCristalCount);
    stageNumber = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_STAGE, 1);
    playCount = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_PLAY_COUNT, 0);
    maxDamage = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_MAX_DAMAGE, 0);
    SetBoolListByString(PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_LIST_STAGE_CLEAR_FLAG, string.Empty), listStageClearFlag);
    SetBoolListByString(PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_LIST_STAGE_OPENED_FLAG, string.Empty), listStageOpenedFlag);
    SetStageOpenedFlag(1, true);
    SetStageOpenedFlag(9, true);
    Lib.SetIntListByString(listMaxStageWalkLength, PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_LIST_MAX_WALK_LENGTH, string.Empty));
    playerTurn   = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_TURN, 0);
    clearCount   = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_CLEAR_COUNT, 0);
    Lib.SetIntListByString(listMinClearTurn, PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_LIST_MIN_CLEAR_TURN, string.Empty));
    oldStageNumber = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_OLD_STAGE_NUMBER, 1);
    isDeletedAd = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_DELETED_AD, 0));
    isPoison = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_POISON, 0));
    isParalysis = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_PARALYSIS, 0));
    isStone = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_STONE, 0));
    countStone = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_STONE, 0);
    isCurse = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSE, 0));
    countCurse = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CURSE, 0);
    isCursedInThisBattle = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, 0));
    isBleed = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_BLEED, 0));
    countBleed = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_BLEED, 0);
    isConfuse = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CONFUSE, 0));
    countConfuse = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CONFUSE, 0);
    isGotClearItem = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, 0));
    growthType = (GrowthType)PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_GROW_TYPE, 0);
  }

  /// <summary>
  /// Adds the distance, which may be negative, and clamps to 0..MaxMeterCount, so 999985 plus 10
  /// gives 999990. It calls playerStatus.ShowMeter directly, so playerStatus must be assigned here;
  /// it returns the new value and does not save.
  /// </summary>
  public int CountUpMeter(int meter)
  {
    meterCount = Mathf.Clamp(meterCount + meter, 0, MaxMeterCount);

    playerStatus.ShowMeter();

    return meterCount;
  }

  /// <summary>
  /// Returns the HP actually gained, capped at the maximum: at 20 of 25 with plusHp 10, HP becomes
  /// 25 and 5 is returned. It neither refreshes the view nor saves.
  /// </summary>
  public int RecoveryHpByItem(int plusHp)
  {
    int prevHp = PlayerHp;
    playerHp = Mathf.Min(PlayerHp + plusHp, PlayerMaxHp);
    return PlayerHp - prevHp;
  }
  public void RecoveryHpFull()
  {
    playerHp = PlayerMaxHp;
    ShowStatus();
  }

  /// <summary>
  /// Sets experience to exactly the next threshold, so LevelUp raises one level and leaves
  /// experience at 0; at the level cap it raises none and returns 0, with experience still set to
  /// the threshold.
  /// </summary>
  public int LevelUpByItem()
  {
    playerExp = GetNextExperienceByLevelUp();
    return LevelUp();
  }

  /// <summary>
  /// Each SkillUp method adds this on top of its percent, and MinusSkillParamByTurn removes the
  /// same 0.1 per turn, so the first tick after a buff leaves the requested amount.
  /// </summary>
  public const float minusSkillParamPercentByTurn = 0.1f;

  /// <summary>
  /// Spends experience one level at a time while enough remains, adding the growth type's gains per
  /// level, and returns the count of levels gained. Example: level 1 with 35 experience spends 10
  /// to reach level 2 with 25, spends 21 to reach level 3 with 4, then stops because level 3 needs
  /// 36; it returns 2.
  /// </summary>
  public int LevelUp()
  {
    // Fullness is checked once before the loop; if HP was full it follows each raised maximum,
    // otherwise it stays where it was.
    bool wasHpFull = isHpFull();
    int levelUp = 0;
    GrowthTypeData growthData = growthTypeStatus.GetData(growthType);
    while(isCanLeveUp())
    {
      ++levelUp;
      playerExp -= GetNextExperienceByLevelUp();
      playerLv = Mathf.Min(PlayerLv + 1, PlayerLvMax);
      playerMaxHp += growthData.Hp;
      playerAtk += growthData.Atk;
      playerDef += growthData.Def;
      playerMag += growthData.Mag;
      playerAgi += growthData.Agi;

      if(wasHpFull)
      {
        playerHp = PlayerMaxHp;
      }

      ShowStatus();
    }

    return levelUp;
  }

  /// <summary>
  /// Returns false and changes nothing when not poisoned.
  /// </summary>
  public bool RecoverPoisonByItem()
  {
    if(!isPoison)
    {
      return false;
    }

    isPoison = false;
    ShowStatus();
    return true;
  }

  public bool RecoveryStoneByItem()
  {
    if(!isStone)
    {
      return false;
    }

    isStone = false;
    ShowStatus();
    return true;
  }

  public bool RecoveryCurseByItem()
  {
    if(!isCurse)
    {
      return false;
    }

    isCurse = false;
    ShowStatus();
    return true;
  }

  /// <summary>
  /// Returns false with no change when HP is full and no ailment is active; otherwise fills HP,
  /// clears the ailments and returns true. The countdown counters are left as they are.
  /// </summary>
  public bool RecoveryComplete()
  {
    if(isHpFull() && !isPoison && !isStone && !isCurse && !isConfuse && !isBleed && !isParalysis)
    {
      return false;
    }

    playerHp = PlayerMaxHp;
    RecoveryAllStatus();
    ShowStatus();
    return true;
  }

  /// <summary>
  /// Clears six flags but not the countdowns; SetStone and SetCurse restart their counts when
  /// applied again.
  /// </summary>
  public bool RecoveryAllStatus()
  {
    isPoison = isStone = isCurse = isConfuse = isBleed = isParalysis = false;
    return true;
  }

  /// <summary>
  /// Experience for the next level from the current one: Lv × (Lv + 1) × 2 + (Lv + 1) × 3, so level
  /// 1 needs 10, level 2 needs 21 and level 3 needs 36. LevelUp subtracts it per level, so it is
  /// the cost of one step, not a running total.
  /// </summary>
  public int GetNextExperienceByLevelUp()
  {
    int level = PlayerLv + 1;
    return PlayerLv * level * 2 + level * 3;
  }

  /// <summary>
  /// At the cap this returns false whatever the experience.
  /// </summary>
  public bool isCanLeveUp()
  {
    if(PlayerLv >= PlayerLvMax)
    {
      return false;
    }

    return GetNextExperienceByLevelUp() <= PlayerExp;
  }

  public bool isHpFull()
  {
    return PlayerHp == PlayerMaxHp;
  }

  /// <summary>
  /// Clamps to 0..MaxGoldCount, so a negative amount cannot take gold below zero; it does not save.
  /// </summary>
  public void AddGold(int gold)
  {
    goldCount = Mathf.Clamp(GoldCount + gold, 0, MaxGoldCount);

    ShowStatus();
  }

  public void MinusGold(int gold)
  {
    AddGold(-gold);
  }

  /// <summary>
  /// Cycles Fighter, Wizerd, Thief and back to Fighter, playing the button sound when a
  /// SoundManager is found. The change is not saved here and only affects gains in later level ups.
  /// </summary>
  public void ChengeGrowthTypeToNext()
  {
    SoundManager sound = SoundManager.GetInstance();
    if(sound)
    {
      sound.PlaySE(SoundManager.SE.ButtonPush);
    }

    switch(growthType)
    {
      case GrowthType.Fighter:
        growthType = GrowthType.Wizerd;
        break;
      case GrowthType.Wizerd:
        growthType = GrowthType.Thief;
        break;
      case GrowthType.Thief:
        growthType = GrowthType.Fighter;
        break;
    }

    ShowStatus();
  }

  /// <summary>
  /// Clamps HP to 0..max, so negative damage heals up to the maximum; returns the remaining HP, and
  /// IsDead tests it for 0.
  /// </summary>
  public int AddDamage(int damage)
  {
    playerHp = Mathf.Clamp(playerHp - damage, 0, PlayerMaxHp);
    return playerHp;
  }

  /// <summary>
  /// Skips the refresh when playerStatus is unassigned, so the data methods still work without a
  /// view.
  /// </summary>
  void ShowStatus()
  {
    if (playerStatus != null)
    {
      playerStatus.ShowStatus(false);
    }
  }

  /// <summary>
  /// Advances only from stages below 6, so stage 6 and above keep their number; the meter resets
  /// either way and nothing is saved.
  /// </summary>
  public void WarpNextStage()
  {
    if(stageNumber < 6)
    {
      ++stageNumber;
    }
    meterCount = 0;
    ShowStatus();
  }

  /// <summary>
  /// Joins the flags as "1" or "0" with commas; an empty array gives an empty string.
  /// </summary>
  string GetStringByBoolList(bool[] list)
  {
    string str = string.Empty;
    foreach(bool flag in list)
    {
      if(str.Length > 0)
      {
        str += ",";
      }
      str += (flag ? "1" : "0");
    }

    return str;
  }

  /// <summary>
  /// Only an exact "1" reads as true; missing trailing entries become false and extra entries are
  /// ignored, so an empty string, which Split turns into one empty element, clears every flag.
  /// Example: "1,0,1" sets stages 1 and 3 and clears the other eight.
  /// </summary>
  void SetBoolListByString(string data, bool[] list)
  {
    string[] dataList = data.Split(',');
    for (int i = 0; i < list.Length; i++)
    {
      if (i < dataList.Length)
      {
        list [i] = (dataList [i] == "1");
      } else
      {
        list [i] = false;
      }
    }
  }

  /// <summary>
  /// Stages 1 and 9 are open to warp; 2 to 8 need the previous stage cleared; 10 needs stage 6
  /// cleared; any other number gives false. Example: stage 4 is allowed once stage 3 is cleared.
  /// </summary>
  public bool IsCanWarpStage(int stageNumber)
  {
    bool isCanWarp = false;


    switch(stageNumber)
    {
      case 1:
        isCanWarp = true;
        break;
      case 2:
      case 3:
      case 4:
      case 5:
      case 6:
      case 7:
      case 8:
        isCanWarp = IsStageClear(stageNumber - 1);
        break;
      case 9:
        isCanWarp = true;
        break;
      case 10:
        isCanWarp = IsStageClear(6);
        break;
    }

    return isCanWarp;
  }

  /// <summary>
  /// Out-of-range numbers are ignored, and the flag is not saved here.
  /// </summary>
  public void SetClearFlag(int stageNumber, bool isClear = true)
  {
    if(stageNumber >= 1 && stageNumber <= MaxStage)
    {
      listStageClearFlag[stageNumber - 1] = isClear;
    }
  }

  public void SetStageOpenedFlag(int stageNumber, bool isOpened = true)
  {
    if(stageNumber >= 1 && stageNumber <= MaxStage)
    {
      listStageOpenedFlag[stageNumber - 1] = isOpened;
    }
  }

  /// <summary>
  /// Moves to the stage with the meter starting at length and the turn counter at 0; out-of-range
  /// numbers are ignored and nothing is saved.
  /// </summary>
  public void WarpStage(int stageNumber, int length)
  {
    if (stageNumber >= 1 && stageNumber <= MaxStage)
    {
      this.stageNumber = stageNumber;
      meterCount = length;
      playerTurn = 0;
      ShowStatus ();
    }
  }

  /// <summary>
  /// No upper clamp and a flushed save on each call, while MinusCrystal floors the count at 0 and
  /// saves without flushing.
  /// </summary>
  public void AddCrystal(int num)
  {
    cristalCount += num;
    Save (true);
    ShowStatus ();
  }

  public void MinusCrystal(int num)
  {
    cristalCount = Mathf.Max(0, cristalCount - num);
    Save (false);
    ShowStatus();
  }

  /// <summary>
  /// Stages 9 and 10 count as arena; IsInArena makes the same test.
  /// </summary>
  public bool IsStageArena()
  {
    return stageNumber >= 9;

  }

  /// <summary>
  /// Only adds experience; LevelUp has to be called separately for it to turn into levels.
  /// </summary>
  public void AddExp(int exp)
  {
    playerExp += exp;
    Save (false);
    ShowStatus ();
  }

  /// <summary>
  /// Clears the buffs and paralysis; the other ailments stay.
  /// </summary>
  public void ResetBattleParameter()
  {
    skillUpPercentAtk = skillUpPercentDef = skillUpPercentMagic = skillUpPercentAvoid = 0f;
    isParalysis = false;

    ShowStatus ();
  }

  /// <summary>
  /// Heals the maximum HP times percent, truncated: 25 with 0.3 gives 7. Card 3 also clears bleed,
  /// card 4 bleed, poison and paralysis, card 5 every ailment; other numbers only heal.
  /// </summary>
  public void SkillHeal(float percent, int cardNum)
  {
    RecoveryHpByItem((int)(playerMaxHp * percent));
    switch (cardNum) {
    case 3:
      isBleed = false;
      break;
    case 4:
      isBleed = isPoison = isParalysis = false;
      break;
    case 5:
      RecoveryAllStatus();
      break;
    }

    ShowStatus ();
  }

  /// <summary>
  /// Adds percent plus 0.1: a 0.2 buff becomes 0.3, reads 0.2 after one turn tick, 0.1 after two
  /// and 0 after three.
  /// </summary>
  public void SkillUpAtk(float percent)
  {
    skillUpPercentAtk += percent + minusSkillParamPercentByTurn;
    ShowStatus ();
  }
  public void SkillUpDef(float percent)
  {
    skillUpPercentDef += percent + minusSkillParamPercentByTurn;
    ShowStatus ();
  }
  public void SkillUpMagic(float percent)
  {
    skillUpPercentMagic += percent + minusSkillParamPercentByTurn;
    ShowStatus ();
  }
  public void SkillUpAvoid(float percent)
  {
    skillUpPercentAvoid += percent + minusSkillParamPercentByTurn;
    ShowStatus ();
  }

  /// <summary>
  /// Lowers each buff by 0.1, not below 0; the log line leaves out the avoid buff.
  /// </summary>
  public void UpdateSkillParamByTurn()
  {
    skillUpPercentAtk = MinusSkillParamByTurn (skillUpPercentAtk);
    skillUpPercentDef = MinusSkillParamByTurn (skillUpPercentDef);
    skillUpPercentMagic = MinusSkillParamByTurn (skillUpPercentMagic);
    skillUpPercentAvoid = MinusSkillParamByTurn (skillUpPercentAvoid);

    ShowStatus ();
    Debug.LogFormat ("skillupper: atk:{0} def:{1} mag:{2}", skillUpPercentAtk, skillUpPercentDef, skillUpPercentMagic);
  }

  /// <summary>
  /// Rounds to the nearest tenth, turns that into whole percent, subtracts 10 with a floor of 0 and
  /// returns the fraction: 0.3 gives 3, 30, 20 and returns 0.2. Mathf.Round sends halves to the
  /// even number, so 0.25 gives 2.5, rounds to 2 and returns 0.1.
  /// </summary>
  public static float MinusSkillParamByTurn(float param)
  {
    float value = Mathf.Round(param * 10f);
    int percent = (int)(value * 10f);
    param = Mathf.Max(0, percent - 10) / 100f;
    return param;
  }

  /// <summary>
  /// Clears paralysis and lifts the curse only when it began in this battle, is still active and
  /// the battle was not escaped; curses from earlier battles stay. The this-battle mark is cleared
  /// in every case.
  /// </summary>
  public void ResetStatusForBattleEnd(bool isEscape = false)
  {
    isParalysis = false;

    if (!isEscape && isCursedInThisBattle && isCurse)
    {
      // RecoveryCurseByItem also refreshes the view.
      RecoveryCurseByItem ();
      isCurse = false;
    }

    isCursedInThisBattle = false;
  }

  /// <summary>
  /// True when poison, stone, curse or bleed is active; confuse and paralysis do not count.
  /// </summary>
  public bool isBadStatusForTurnDamage()
  {
    return isPoison || isStone || isCurse || isBleed;
  }

  /// <summary>
  /// Counts stone, curse and bleed down by one per call, stopping at 0. Bleed ends itself at 0,
  /// while stone and curse stay active with a zero count, which IsStoneDead and IsCurseDead report;
  /// after SetStone with 10 turns, ten calls make IsStoneDead true. Confuse is not counted down
  /// here.
  /// </summary>
  public void ChangeStatusByTurn()
  {
    if(isStone)
    {
      countStone = Mathf.Max(0, countStone - 1);
    }
    if(isCurse)
    {
      countCurse = Mathf.Max(0, countCurse - 1);
    }
    if(isBleed)
    {
      countBleed = Mathf.Max(0, countBleed - 1);
      if(countBleed == 0)
      {
        isBleed = false;
      }
    }
    Debug.LogFormat("countStone:{0} countCurse:{1} countBleed:{2}", countStone, countCurse, countBleed);
  }

  public bool IsStoneDead()
  {
    return isStone && countStone == 0;
  }

  public bool IsCurseDead()
  {
    return isCurse && countCurse == 0;
  }

  /// <summary>
  /// AddDamage clamps HP at 0, so this exact test catches death.
  /// </summary>
  public bool IsDead()
  {
    return PlayerHp == 0;
  }

  /// <summary>
  /// Integer division keeps the larger half of an odd amount: 7 gold loses 3 and keeps 4, and 1
  /// gold keeps 1.
  /// </summary>
  public void LostHalfGold()
  {
    goldCount -= goldCount / 2;
    Save ();
  }

  /// <summary>
  /// Only zeroes the turn counter and does not save.
  /// </summary>
  public void ResetGameOver()
  {
    playerTurn = 0;
  }

  /// <summary>
  /// ResetMeter saves without flushing, and the final flushed Save covers the later changes as
  /// well.
  /// </summary>
  public void ResetGameClear()
  {
    ResetMeter ();
    ResetGameOver ();
    RecoveryComplete ();
    IsGotClearItem = false;

    Save (true);
  }

  /// <summary>
  /// Stores the stage number as given, without the range check WarpStage makes, resets the meter
  /// and flushes.
  /// </summary>
  public void SetStartStage(int stage)
  {
    stageNumber = stage;
    meterCount = 0;

    Save (true);
  }

  public bool IsInArena()
  {
    return stageNumber >= 9;
  }

  //---------------------------static functions-------------------------

  public static string GetPlayerName()
  {
    // Reads the store, not the instance field, so a name change not yet saved does not show, and
    // an empty stored name comes back empty instead of the default.
    return PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_NAME, DefaultPlayerName);
  }

  /// <summary>
  /// Returns true only when neither store has the key. When only Unity's store has it, the marker
  /// is copied into the PreviewLabs store without flushing and false is returned. On a first boot
  /// nothing is written, so it keeps returning true until SetFirstBooted is called.
  /// </summary>
  public static bool IsFirstBoot()
  {
    bool isFirstBoot = false;
    if (PreviewLabs.PlayerPrefs.HasKey (KEY_IS_FIRST_BOOT)) {
      // Yields false, since the key was just found.
      isFirstBoot = !PreviewLabs.PlayerPrefs.HasKey(KEY_IS_FIRST_BOOT);
    } else {
      isFirstBoot = !PlayerPrefs.HasKey(KEY_IS_FIRST_BOOT);
      if(!isFirstBoot){
        SetFirstBooted();
      }
    }

    return isFirstBoot;
  }
  public static void SetFirstBooted()
  {
    // The stored value does not matter; the key's presence marks the boot.
    PreviewLabs.PlayerPrefs.SetInt(KEY_IS_FIRST_BOOT, Lib.GetIntValueByBool(false));
  }

  /// <summary>
  /// Wipes and flushes the PreviewLabs store, keeping only the crystal count and the ad flag. Load
  /// then finds no HP key and falls back to LoadFromOldData, so fields come from Unity's
  /// PlayerPrefs where present and defaults otherwise, and are saved. Crystals are zeroed by
  /// MinusCrystal and set back to the remembered count, the ad flag is restored, and a flushed save
  /// ends it. GetInstance must find the GameData object, as its result is used unchecked.
  /// </summary>
  public static void ResetAllData()
  {
    PlayerData instance = GetInstance();
    int crystal = instance.cristalCount;
    bool isDeleteAd = instance.IsDeletedAd;

    PreviewLabs.PlayerPrefs.DeleteAll();
    PreviewLabs.PlayerPrefs.Save();

    Debug.LogError("PlayerData.ResetAllData: isFlush = true");

		instance.Load ();
		instance.MinusCrystal(instance.CristalCount);
		instance.AddCrystal(crystal);
		instance.IsDeletedAd = isDeleteAd;
    instance.Save(true);
  }

  /// <summary>
  /// Puts the character back to level 1 with default stats, stage 1 and no buffs or ailments,
  /// keeping name, gold, crystals, stage flags and records, play and clear counts and max damage;
  /// then flushes.
  /// </summary>
  public void ResetData()
  {
    playerRank = 1;
    playerLv = 1;
    playerMaxHp = playerHp = DefaultMaxHp;
    playerExp = 0;
    playerAtk = DefaultAtk;
    playerDef = DefaultDef;
    playerMag = DefaultMag;
    playerAgi = DefaultAgi;
    skillUpPercentAtk = skillUpPercentDef = skillUpPercentMagic = skillUpPercentAvoid = 0;
    meterCount = 0;
    stageNumber = oldStageNumber = 1;
    playerTurn = 0;
    RecoveryAllStatus ();
    isGotClearItem = false;
    growthType = DefaultGrowthType;

    Save (true);
  }

  /// <summary>
  /// Deletes and flushes both stores but leaves the in-memory fields alone, so a later Save writes
  /// them back unless Load runs first.
  /// </summary>
  public static void ResetAllDataForBetaPlayerData()
  {
    PlayerPrefs.DeleteAll();
    PlayerPrefs.Save();
    PreviewLabs.PlayerPrefs.DeleteAll();
    PreviewLabs.PlayerPrefs.Save();
    Debug.LogError("PlayerData.ResetAllDataForBetaPlayerData: isFlush = true");
    Debug.Log("ResetAllDataForBetaPlayerData!");
  }
}
