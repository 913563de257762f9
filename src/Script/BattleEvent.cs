/*
 * Runs a turn-based monster battle in a Unity scene. It picks a monster ID from the floor and
 * encounter type, shows the monster, and alternates player and monster turns through coroutines
 * that pause between messages. Control goes from ShowEnemy to StartPlayerTurn; player actions
 * (skills, items, escape) end in AddTurn. AddTurnAfter then chooses between the tutorial, game
 * over, victory through BattleWin, a monster action through EnemyAttack, or the next player turn.
 * Battle state is held in _MonsterData and IsInBattle, written to the PreviewLabs.PlayerPrefs
 * store when a player turn opens for input, and read back in Awake so RestoreBattleStatus can
 * resume a battle. On stage 6, the boss number from GetBossNumber starts scripted dialogue through
 * PlayBattleMessage before or after the fight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleEvent : MonoBehaviour {

    /// <summary>
    /// Set true by ShowEnemy and false by BattleWin and DestroyedLastBoss, and restored by Load.
    /// Save persists it, and AddTurnCheckBadStatus uses it to choose between continuing the battle
    /// and handing control back through AdvanceEventAfter.
    /// </summary>
    public bool IsInBattle { get; set; }

    /// <summary>
    /// 戦闘画面のボタン設定
    /// </summary>
    public Text BattleButton_LText;
    public Text BattleButton_RText;

    /// <summary>
    /// スキル画面の文字
    /// </summary>
    public Text SkillUseButtonText;
    public Text SkillCancelButtonText;
    public Text SkillMainText;

    /// <summary>
    /// 戦闘画面のボタンがセットされたGameObject
    /// </summary>
    public GameObject BattleButton_L;
    public GameObject BattleButton_R;

    /// <summary>
    /// スキル選択画面
    /// </summary>
    public GameObject SkillWindow;

    /// <summary>
    /// スキル画面：展開中メッセージ
    /// </summary>
    public GameObject SkillMessageWindow;

    /// <summary>
    /// スキル画面の決定ボタン
    /// キャンセルボタン
    /// </summary>
    public GameObject SkillUseButton;
    public GameObject SkillCancelButton;

    // 戦闘画面のobject
    public GameObject Monster;
    public GameObject MonsterMask;
    public GameObject Metercount;

    // 戦闘画面のUI
    public GameObject EnemyGauge;
    public GameObject EnemyTurn;

    //振り分け　参照でき便利
    public NormalEvent _NormalEvent;
    public TresureEvent _TresureEvent;
    public ShopEvent _ShopEvent;
    public RandomEvent _RandomEvent;
    public PlayerStatus _PlayerStatus;
    public MonsterStatus _MonsterStatus;
    public StageDataStatus _StageDataStatus;
    public CardManager _CardManager;
    public Button _Button;
    public WarpWindowController _WarpWindowController;

    //敵モンスターデータ
    public MonsterData _MonsterData;
    //敵モンスターのタイプ
    public EnemyType _enemyType;

    /// <summary>
    /// These singletons are cached once in Awake and used by every turn, message and sound step
    /// below.
    /// </summary>
    private UIUpDate uiUpdate;
    private PlayerData playerData;
    private SoundManager soundManager;

    /// <summary>
    /// モンスター撃破メッセージのボタン領域
    /// </summary>
    [SerializeField]
    GameObject ButtonNextMessage;
    [SerializeField]
    Text textButtonNextMessage;


    //モンスター出現時の画像があるパス
    private string imagePath = "Images/Monster/";

    //アニメーションさせるポイント
    [SerializeField]
    private SpriteAnimation attackAnimeSlash;
    [SerializeField]
    private SpriteAnimation attackAnimeStab;
    [SerializeField]
    private SpriteAnimation attackAnimeBlow;
    [SerializeField]
    private SpriteAnimation attackAnimeMagic;
    [SerializeField]
    private SpriteAnimation attackAnimeIce;
    [SerializeField]
    private SpriteAnimation attackAnimeFire;
    [SerializeField]
    private SpriteAnimation attackAnimeThunder;

    /// <summary>
    /// モンスターが点滅する回数
    /// </summary>
    [SerializeField]
    public int MonsterFlashTimes = 10;
    /// <summary>
    /// モンスターが点滅する秒数
    /// </summary>
    [SerializeField]
    public float MonsterFlashSecond = 0.05f;

    //モンスターが攻撃する前にウェイトを入れる秒数
    [SerializeField]
    private float intervalEnemyAttackPre = 1.5f;

    //モンスターが攻撃した後にウェイトを入れる秒数
    [SerializeField]
    private float intervalEnemyAttackAfter = 2f;

    //各ステータスのアップダウンによる数字の色
    [SerializeField]
    private Color colorStatusUp = Color.yellow;

    //プレイヤーのターン表示に入る前のウエイト
    [SerializeField]
    private float intervalPlayerTurnMsg = 1.5f;

    //プレイヤーのターンのメッセージ表示"は様子をみている"の"は～をみている"表示を終えて、
    //敵を攻撃する際にためるウェイト(攻撃音のタイミングをあわせるため)
    [SerializeField]
    public float intervalPlayerAttackPre = 1.0f;

    //プレイヤーのターンのメッセージ表示"は～を攻撃した"の"～を攻撃した"表示を終えて、
    //プレイヤーのターンのメッセージ表示"は様子をみている"の"は様子をみている"表示を終えて、
    //敵のターンのメッセージ表示"敵名の攻撃"の"敵名の攻撃"表示を終えて、
    //敵のターンのメッセージ表示"は～を攻撃した"の"～を攻撃した"表示を終えて、
    //敵のターンのメッセージ表示"～をみている"の"～をみている"表示を終えて、
    //を終えて、ターンが減るまでのウェイト
    [SerializeField]
    public float intervalPlayerAttackAfter = 0.5f;

    //バトルスタートのウェイト
    [SerializeField]
    private float intervalBattleStartWait = 2f;

    /// <summary>
    /// モンスターを倒し経験値とゴールドが表示された後のウェイト時間
    /// </summary>
    [SerializeField]
    [HeaderAttribute("～を倒した、経験値とゴールドを手に入れたの表示時間")]
    private float intervalBattleAfterMsg = 2.5f;

    /// <summary>
    /// モンスターを倒し経験値とゴールドが表示された後の呪い解除、レベルアップメッセージのウェイト
    /// </summary>
    [SerializeField]
    [HeaderAttribute("その後のレベルアップや呪い解除等のメッセージ表示時間")]
    private float intervalBattleAfterMsgPlus = 1.5f;

    //スキル使用中のスキル名の色
    [SerializeField]
    private Color colorSkill = Color.yellow;

    //ダメージを受けた際に赤く変色するエフェクトの色
    [SerializeField]
    private Color colorDamageFlash;

    //毒、出血などの文字表示
    [SerializeField]
    private Color colorDamageBadStatus = Color.red;

    /// <summary>
    /// 敵の属性と一致した際の攻撃のアップ倍率(武器、アイテム系)
    /// </summary>
    [SerializeField]
    [HeaderAttribute("攻撃時、属性によって加味される武器やアイテムの攻撃倍率")]
    public float AttackWeaponPlusRate = 1.5f;

    /// <summary>
    /// 敵の属性と一致した際の攻撃のアップ倍率(その他のアクセ系)
    /// </summary>
    [SerializeField]
    [HeaderAttribute("攻撃時、属性によって加味されるその他の装備の攻撃倍率")]
    public float AttackOtherPlusRate = 0.25f;

    //プレイヤーがダメージを受けた際の点滅回数
    [SerializeField]
    private int countDamageFlash = 10;

    //プレイヤーがダメージを受けた際の点滅時間
    [SerializeField]
    private float intervalDamageFlash = 1f;

    /// <summary>
    /// 回復時にフラッシュする色
    /// </summary>
    [SerializeField]
    private Color colorHealFlash = Color.green;

    /// <summary>
    /// 守りの場合にフラッシュする色
    /// </summary>
    [SerializeField]
    private Color colorGuadAnimation = Color.yellow;

    /// <summary>
    /// フラッシュした後のメッセージ待機時間
    /// </summary>
    [SerializeField]
    private float intervalAfterFlashMessage = 1f;

    /// <summary>
    /// 拘束時フラッシュの色
    /// </summary>
    [SerializeField]
    private Color colorBindingFlash = Color.white;

    /// <summary>
    /// 逃走時フラッシュの色
    /// </summary>
    [SerializeField]
    private Color colorEscapeFlash = Color.gray;


    //bossのモンスター画像は移動する
    [SerializeField]
    private float BossMonsterPosYStart = 470;
    [SerializeField]
    private float BossMonsterPosYEnd = 100;
    [HeaderAttribute("ボスフェードイン・アウトの時間")]
    [SerializeField]
    private float intervalBossFade = 1;
    [SerializeField]
    private float intervalBossBlackOut = 0.5f;
    /// <summary>
    /// The Monster image's anchored Y as laid out in the scene, captured in Awake; SetMonsterImage
    /// returns non-boss monsters to this height after a last-boss layout has moved the image.
    /// </summary>
    private float MonsterPosY;

    //モンスタータイプ
    public enum EnemyType
    {
        //表示確率95％
        Normal = 0,
        //表示確率5％
        Rare = 1,
        /// <summary>
        /// BattleEventRaise picks only Normal, Rare or Boss; the other values reach ShowEnemy
        /// through its public parameter, and each value selects its own ID offset and appearance
        /// message there.
        /// </summary>
        Cross = 2,
        Cemetary = 3,
        Boss = 4,

        Goddess = 5,
        Mimic = 6
    }

    /// <summary>
    /// Set by RestoreBattleStatus and consumed by the first ShowPlayerTurnMessage after a load, so
    /// that turn neither applies nor reports poison, bleed, curse or stone damage.
    /// </summary>
    private bool isFirstBadStatusSkip;
    //ロード時に毒や呪いの処理をスキップするフラグ
    private void ResetFirstBadStatusSkipFlag() {
        isFirstBadStatusSkip = true;
    }

    /// <summary>
    /// Looks up the scene object named "GameEventManager" and returns its BattleEvent component;
    /// returns null when no object has that name.
    /// </summary>
    public static BattleEvent GetInstance(){
        GameObject go = GameObject.Find ("GameEventManager");
		if (go != null)
			return go.GetComponent<BattleEvent> ();
		return null;
	}

	// Use this for initialization
	void Awake () {
        // The cached managers must be set before Load and before any turn logic, because both read
        // player data through playerData.
        uiUpdate = UIUpDate.GetInstance();
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();

        // Load runs in Awake, so _MonsterStatus must already be assigned in the inspector, because
        // Load rebuilds _MonsterData from its master records.
        Load();
        RectTransform rect = Monster.GetComponent<RectTransform>();
        // Captured before any boss layout is applied, so this is the normal resting height used
        // later by SetMonsterImage(false).
        MonsterPosY = rect.anchoredPosition.y;
    }

	void Start () {
        // Subscribes the animation-finished handlers here rather than in Awake, after every
        // serialized SpriteAnimation reference is in place.
        InitDungeonAnimation();
    }

    void Update () {
    }
    
    //モンスターを呼び出す
    public void BattleEventRaise () {
       // A boss battle takes priority over the random roll. Otherwise DetectFromPercent(95)
       // chooses Normal, and Rare is the fallback.
       int Floor = playerData.StageNumber;

        if(IsBossBattle())
        {
            ShowEnemy(Floor,EnemyType.Boss);
        } 
        else if (Probability.DetectFromPercent(95)){
            ShowEnemy(Floor,EnemyType.Normal);
        } else {
            ShowEnemy(Floor,EnemyType.Rare);
        }
    }

    //各ステージダンジョンモンスターID計算処理
    private int getNormalEnemyId(int floor){
        // Before the stage's halfway meter the ID is floor*100 plus 0 to 9, and after it plus 10
        // to 19, because Random.Range(int,int) excludes its maximum. For example, floor 3 before
        // halfway gives 300 to 309, and after halfway 310 to 319.
        int enemyBase = floor * 100 + (isStageHalfBefore()? 0: 10);
        int enemyId = enemyBase + Random.Range(0, 10);
        return enemyId;
    }
    private int getRareEnemyId(int floor){
        // Rare, Cross, Cemetary, Goddess and Mimic each pick one of two IDs at offsets 20, 30, 40,
        // 80 and 90; for example, floor 3 rare gives 320 or 321.
        int enemyId = Random.Range(floor * 100 + 20, floor * 100 + 22);
        return enemyId;
    }
    private int getCrossEnemyId(int floor){
        int enemyId = Random.Range(floor * 100 + 30, floor * 100 + 32);
        return enemyId;
    }
    private int getCemetaryEnemyId(int floor){
        int enemyId = Random.Range(floor * 100 + 40, floor * 100 + 42);
        return enemyId;
    }
    private int getBossEnemyId(int floor){
        // Deterministic: floor 6 with boss number 5 gives 655, and boss number 7 gives 657.
        int enemyId = floor * 100 + GetBossNumber() + 50;
        return enemyId;
    }
    private int getGoddessEnemyId(int floor){
        int enemyId = Random.Range(floor * 100 + 80, floor * 100 + 82);
        return enemyId;
    }
    private int getMimicEnemyId(int floor){
        int enemyId = Random.Range(floor * 100 + 90, floor * 100 + 92);
        return enemyId;
    }

    //モンスター出現処理
    //Floor:出現するダンジョン層,enemyは出現するモンスターのタイプ
    public void ShowEnemy(int Floor,EnemyType enemy)
    {
        // SetBGM runs before the monster data is created; it depends only on the meter count
        // through GetBossNumber.
        SetBGM();

        //出現モンスターの設定
        IsInBattle = true;
        // Player battle parameters are reset before the new monster appears, so skill buffs from
        // an earlier fight do not carry over.
        playerData.ResetBattleParameter();
        _CardManager.ShowCardScreen(false,true);

        // Starts from a normal-floor ID so that monsterId holds a value even if no branch below
        // matches the given type.
        int monsterId = getNormalEnemyId(Floor);

        //DBからモンスターを決定
        if(enemy == EnemyType.Normal)
        {
            monsterId = getNormalEnemyId(Floor);
        } 
        else if (enemy == EnemyType.Rare)
        {
            monsterId = getRareEnemyId(Floor);
        } 
        else if (enemy == EnemyType.Cross)
        {
            monsterId = getCrossEnemyId(Floor);
        } 
        else if (enemy == EnemyType.Cemetary)
        {
            monsterId = getCemetaryEnemyId(Floor);
        } 
        else if (enemy == EnemyType.Boss)
        {
            monsterId = getBossEnemyId(Floor);
        } 
        else if (enemy == EnemyType.Goddess)
        {
            monsterId = getGoddessEnemyId(Floor);
        } 
        else if (enemy == EnemyType.Mimic)
        {
            monsterId = getMimicEnemyId(Floor);
        } 

        // _MonsterData is a fresh MonsterData built from the master record. The master record
        // stays untouched and is reread by UpdateMonsterHpGauge for the gauge maximum.
        _MonsterData = new MonsterData( _MonsterStatus.GetMonsterData(monsterId));

        //モンスター出現メッセージ
        string msg = string.Empty;
        if(enemy == EnemyType.Normal)
        {
            msg = "{0}が現れた！";
        } 
        else if (enemy == EnemyType.Rare)
        {
            msg = "{0}が現れた！";
        } 
        else if (enemy == EnemyType.Cross)
        {
            msg = "影の正体は{0}だった！";
        } 
        else if (enemy == EnemyType.Cemetary)
        {
            msg = "石棺の中から{0}が現れた！";
        } 
        else if (enemy == EnemyType.Boss)
        {
            msg = "{0}が現れた！";
        } 
        else if (enemy == EnemyType.Goddess)
        {
            msg = "女神像は擬態した{0}だった！";
        } 
        else if (enemy == EnemyType.Mimic)
        {
            msg = "何と宝箱は{0}だった！";
        } 
        // Each template has one {0} slot that receives the monster name.
        _NormalEvent.SetMessage(string.Format (msg,_MonsterData.MonsterName));

        //画像表示
        ShowBattleImage();

        //操作不可能にする
        _NormalEvent.DisableInput ();

        //LASTBOSS
        if (playerData.StageNumber == 6 && IsBossBattle())
        {
            // On stage 6, boss numbers 5 to 7 play their opening dialogue and return. The dialogue
            // callback then calls StartPlayerTurn, so the player turn is not started twice.
            switch (GetBossNumber())
            {
                case 5:
                    //ラスボス1
                    PlayMessageLastBoss1Pre();
                    return;
                case 6:
                    //ラスボス2
                    PlayMessageLastBoss2Pre();
                    return;
                case 7:
                    //ラスボス3
                    PlayMessageLastBoss3Pre();
                    return;
            }
        }

        // Normal path: the first player turn starts after intervalBattleStartWait seconds (2 s by
        // default).
        StartPlayerTurn(intervalBattleStartWait);
    }

    /// <summary>
    /// スキル画面表示
    /// </summary>
    public void SkillMode()
    {
        // Shows the skill confirmation window only when the card manager currently has a usable
        // skill; a null skill leaves the window closed after the button sound.
        soundManager.PlaySE( SoundManager.SE.ButtonPush);
        Entity_SkillData.Param skillData = _CardManager.GetSkillData();
        if (skillData == null) {
            return;
        }
        SkillWindow.SetActive (true);
        SkillUseButton.SetActive (true);
        SkillCancelButton.SetActive (true);
        SkillMessageWindow.SetActive (true);

        SkillUseButtonText.text = "使用";
        SkillCancelButtonText.text = "やめる";

        string msg = _CardManager.GetSkillDescription(skillData);
        SkillMainText.text = msg;
    }

    /// <summary>
    /// 【使用する】クリックイベント
    /// </summary>
    public void OnCkickUseSkill()
    {
        soundManager.PlaySE( SoundManager.SE.ButtonPush);
        Entity_SkillData.Param skillData = _CardManager.GetSkillData();
        if (skillData == null) {
            return;
        }
        // The skill's integer EffectType is cast straight to CardStatus.Effect, so the numbering
        // in the skill data must match that enum.
        CardStatus.Effect effect = (CardStatus.Effect) skillData.EffectType;
        
        //操作不可能にする
        _NormalEvent.DisableInput ();
        _NormalEvent.MainText.text = string.Empty;
        _Button.CloseButtonClick ();
        _NormalEvent.SetMessage(skillData.Message);
        soundManager.PlaySE( SoundManager.SE.SkillUse);

        // The card manager is told about the skill before its stat effect is applied to the player
        // or monster below.
        _CardManager.UseSkill(effect);

        switch (effect)
        {
            case CardStatus.Effect.Slash:
                playerData.SkillUpAtk(skillData.EffectVolume);
                break;

            case CardStatus.Effect.Stab:
                _MonsterData.AddDownDefPercent(skillData.EffectVolume);
                break;

            case CardStatus.Effect.Blow:
                // EffectVolume is truncated to int before being added to the monster's turn
                // counter: a volume of 2.7 adds 2 turns.
                AddMonsterTurn ((int)skillData.EffectVolume);
                break;

            case CardStatus.Effect.Spell:
                playerData.SkillUpMagic(skillData.EffectVolume);
                break;

            case CardStatus.Effect.Heal:
                playerData.SkillHeal(skillData.EffectVolume,skillData.Number);
                break;
                
            case CardStatus.Effect.Guard:
                playerData.SkillUpAvoid(skillData.EffectVolume);
                break;
        }
        // Refreshed after every effect, although only some effects change the monster's state.
        UpdateMonsterHpGauge();
    }

    // 戦闘画面の逃げるボタンを押した際の処理
    public void EscapeMode(){
        soundManager.PlaySE( SoundManager.SE.ButtonPush);
        
        //アリーナで戦闘中
        if (playerData.IsInArena())
        {
            // In the arena the right-hand button is labelled for transfer (see ShowBattleImage),
            // and it opens the warp window instead of trying to escape.
            _WarpWindowController.WarpMode();
            return;
        }

        // Boss battles refuse escape before any sound, input lock or roll happens.
        if(IsBossBattle())
        {
            SetMessage("この戦いから逃げることはできない...");
            _NormalEvent.ButtonScreen.SetActive(false);
            return;
        }

        //操作不可能にする
        soundManager.PlaySE( SoundManager.SE.FootStep);
        _CardManager.SetEnableCard(false);
        _NormalEvent.DisableInput ();
        _NormalEvent.SetMessage (string.Format ("{0}は逃げ出した！",playerData.PlayerName));
        _NormalEvent.ButtonScreen.SetActive(true);
        // After one second waitforSecond calls BattleEscape with no force flag, so the escape roll
        // applies.
        StartCoroutine (waitforSecond (1f));
    }

    /// <summary>
    /// 逃走判定
    /// </summary>
    /// <param name="isForceEscape"></param>
    public void BattleEscape(bool isForceEscape = false)
    {
        //逃走確率
        bool isEscape = !Probability.DetectFromPercent(_MonsterData.Monsteragi*3- _PlayerStatus.AvoidRate);
        
        //ボス戦は逃げれない
        bool isBossBattle = IsBossBattle();
        //逃走成功
        if ((isEscape && !isBossBattle) || (isForceEscape && !isBossBattle)) {
            // Escape succeeds when the roll passed in isEscape or the escape is forced, and never
            // in a boss battle. The roll negates DetectFromPercent of the monster's agi times 3
            // minus the player's AvoidRate; for example, agi 10 and AvoidRate 5 pass 25.
            playerData.AddTurn();
            _NormalEvent.SetMessage ("どうやら逃げ切れたようだ。");
            
            playerData.ResetStatusForBattleEnd(true);
            MonsterMask.SetActive (false);
            _NormalEvent.ButtonScreen.SetActive(true);
            StartCoroutine (waitSecond(1f));
        }
        //逃走に失敗　敵の攻撃へ
        else
        {
            // 逃げようと振り返った隙に攻撃を受ける。HPが減る。
            _NormalEvent.SetMessage ("しかし逃げられなかった！！");
            _NormalEvent.ButtonScreen.SetActive(false);
            // A failed escape gives the monster an attack at once; the true flag makes EnemyAttack
            // lower the monster's turn counter by one instead of resetting it.
            StartCoroutine (EnemyAttack(true));
        }
    }

    //戦闘画面をスワイプで出す
    public void ShowBattleImage()
    {
        // Resets the image scale and position first; RestoreBattleStatus applies the last-boss
        // layout afterwards when it needs it.
        SetMonsterImage();

        // 戦闘画面オブジェクトイベント
        Monster.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + _MonsterData.Imagename);
        MonsterMask.SetActive (true);
        EnemyGauge.SetActive (true);
        EnemyTurn.SetActive (true);
        BattleButton_L.SetActive (true);
		BattleButton_R.SetActive (true);

        // 戦闘画面コマンド
        BattleButton_LText.text = "スキル";
        // The right-hand button reads as transfer in the arena, which matches the branch in
        // EscapeMode.
        BattleButton_RText.text = playerData.IsInArena()? "転送" : "逃げる";

        BattleButton_L.SetActive (true);
		BattleButton_R.SetActive (true);
        MonsterMask.SetActive (true);
        EnemyGauge.SetActive (true);
        EnemyTurn.SetActive (true);

        //モンスター出現ごとにHPMAXが変わるのでHPゲージ最大値取得
        UpdateMonsterHpGauge();

        //モンスター出現ごとにターン数を表示(取得)
        UpdateMonsterTurn();
    }

    //モンスターのHPゲージを更新
    public void UpdateMonsterHpGauge()
    {
        // The maximum comes from the master record, not from _MonsterData.Monstermaxhp, so gauge
        // width is measured against the unmodified HP.
        int maxHp = _MonsterStatus.GetMonsterData(_MonsterData.Monsterid).Monsterhp;
        //モンスターはHP以上の回復をするのでクランプ
        int hp = Mathf.Clamp(_MonsterData.Monsterhp,0,maxHp);
        // The clamp keeps the fill in 0 to 1 when the monster has healed past its maximum: hp 120
        // of max 100 fills 1.0, and hp 40 fills 0.4.
        EnemyGauge.GetComponent<Image>().fillAmount =  hp/ (float)maxHp;
    }

    // 戦闘画面を非表示にする
    public void DeleteBattleImage()
    {
        // Hides only the battle overlay and buttons; IsInBattle and _MonsterData are left
        // unchanged.
        MonsterMask.SetActive (false);
        EnemyGauge.SetActive (false);
        EnemyTurn.SetActive (false);
        BattleButton_L.SetActive (false);
		BattleButton_R.SetActive (false);
    }


    //待機"はにげた"の"にげた"表示を終えて、
    IEnumerator waitforSecond(float sec)
    {
        // Delay between the escape message and the escape roll.
        yield return new WaitForSeconds (sec);
		BattleEscape ();
    }

    // エスケープできた後、フィールドマップへ
    IEnumerator waitSecond(float sec)
    {
        // Input stays locked during the wait, then GetNormalMode returns to the field map;
        // BattleWin passes 0 seconds when no item drops.
        _NormalEvent.DisableInput ();

        
        yield return new WaitForSeconds (sec);

        // フィールドマップの確認用にマップを描画して動けるようにする
         _NormalEvent.GetNormalMode ();
    }


    /// <summary>
    /// 敵のターン部分の表示を更新
    /// </summary>
    private void UpdateMonsterTurn() 
    {
        // The life ratio here uses Monstermaxhp from _MonsterData, unlike the gauge, which uses
        // the master record.
        uiUpdate.EnemyTurn(_MonsterData.Turn);
        uiUpdate.EnemyLife((float)_MonsterData.Monsterhp / (float)_MonsterData.Monstermaxhp);
    }

    /// <summary>
    /// ターン経過
    /// </summary>
    /// <param name="turn"></param>
    public void AddTurn(int turn = 1){

        //グレーアウトさせる
        _NormalEvent.DisableInput();

        //敵、プレイヤーのターン経過
        _MonsterData.MinusTurn(turn);
        // The monster's turn counter is lowered and displayed before AddTurnAfter checks whether
        // the monster acts, so a counter that reaches its limit here triggers EnemyAttack.
        UpdateMonsterTurn();
        UpdateMonsterHpGauge();

        // Player and monster turn-based skill effects both tick once per elapsed turn.
        playerData.AddTurn();
        playerData.UpdateSkillParamByTurn();
        _MonsterData.UpdateSkillParamByTurn();
        _PlayerStatus.ShowStatus(true);

    	// Every player action that calls AddTurn ends up in AddTurnAfter to decide what happens
    	// next.
    	AddTurnAfter();
    }

    /// <summary>
    /// ターン経過時の状態異常によるダメージ処理
    /// </summary>
    /// <returns></returns>
    public IEnumerator AddTurnCheckBadStatus()
    {
        // Applies turn-based status damage when playerData reports such a status. Curse or stone
        // death ends in GameOver without continuing the coroutine.
        if (playerData.isBadStatusForTurnDamage())
        {
            float wait = 0;

            // Status counters advance before the death checks, so a curse or stone that runs out
            // on this turn is detected right away.
            playerData.ChangeStatusByTurn();
            _PlayerStatus.ShowStatus(false);

            if (playerData.IsCurseDead()) {
                SetMessage("死の呪いにかかって死んでしまった...");
                _NormalEvent.GameOver();
                yield break;
            }
            if (playerData.IsStoneDead()) {
                SetMessage("完全に石化して死んでしまった...");
                _NormalEvent.GameOver();
                yield break;
            }

            string msgDamage = string.Empty;
            if (playerData.IsPoison)
            {
                // Poison deals a share of max HP: max HP 200 with a percent of 0.1 deals 20.
                msgDamage = AddDamageMessage(msgDamage, "猛毒", (int)(playerData.PlayerMaxHp * playerData.PoisonDamagePercent));
                wait++;
            }
            if (playerData.IsBleed)
            {
                // Bleed uses current HP after poison has already been applied by AddDamageMessage,
                // with at least 1 damage: HP 100 becomes 80 after poison, so bleed 0.1 deals 8,
                // and HP 5 gives 0, raised to 1.
                msgDamage = AddDamageMessage(msgDamage, "出血", Mathf.Max(1, (int)(playerData.PlayerHp * playerData.BleedDamagePercent)));
                wait++;
            }
            SetMessage(msgDamage);
            yield return new WaitForSeconds(intervalDamageFlash);
            // Extra wait of one second per active damage status, so poison plus bleed waits
            // intervalDamageFlash plus 2 s.
            yield return new WaitForSeconds(wait);
        }

        // The same coroutine serves battle and field turns; outside battle it hands control back
        // to the normal event flow.
        if (IsInBattle) {
            AddTurnAfter();
        } else {
            _NormalEvent.AdvanceEventAfter();
        }
    }

    //状態異常ダメージのメッセージを追加してダメージを与える
    private string AddDamageMessage(string msg, string because, int damage)
    {
        string addMessage = string.Empty;
        // The first damage line starts with a newline and the player's name; any later line starts
        // with a newline and "さらに", so several statuses read as one combined message.
        if (msg == string.Empty) {
            addMessage = string.Format("\n{0}は", playerData.PlayerName);
        } else {
            addMessage = "\nさらに";
        }
        addMessage = string.Format("{0}{1}により{2}のダメージ。", addMessage, because, damage);
        msg = string.Format("{0}{1}", msg, addMessage);
        // Damage is applied here as the message is built, so callers must not apply it again.
        playerData.AddDamage(damage);
        return msg;
    }


    /// <summary>
    /// 終了条件に満たされていない場合呼び出される：ターン経過させて敵かプレイヤーのターンをまわすメソッド
    /// </summary>
    private void AddTurnAfter()
    {
        //操作をOFF
        _CardManager.SetEnableCard(false);
        //チュートリアル
        if(IsInTutorial()) {
            // The tutorial controller takes over every turn decision while a tutorial is running,
            // before death or victory checks.
            TutorialPlay();
            return;
        }
        
        // HP=0で終了
        if (playerData.IsDead())
        {
            // Player death is checked before monster death, so if both reach zero on the same turn
            // the result is game over.
            _NormalEvent.GameOver();
            return;
        }
        // モンスター撃破で終了
        if(_MonsterData.IsDead())
        {
            // Stage-6 bosses 5 and 7 play their closing dialogue first, and that dialogue's
            // callback starts BattleWin; the BGM stops now because BattleWin is deferred.
            if(CheckBossDestroyedMessage())
            {
                soundManager.StopBGM();
                return;
            }
            StartCoroutine( BattleWin());
            return;
        }
    

        //モンスター分のターンを表示でスキップする
		if(_MonsterData.IsMonsterTurn())
		{
			// Input is locked before the monster's coroutine starts, so the player cannot act
			// during the enemy turn.
			_NormalEvent.DisableInput ();

			// 経過した際に、敵のターン中にプレイヤーが移動できない問題の修正
			StartCoroutine (EnemyAttack());
			return;
		}
        else
        {
            // Neither side has finished and the monster is not due to act, so the player gets
            // another turn after intervalPlayerTurnMsg seconds.
            StartPlayerTurn(intervalPlayerTurnMsg);
        }
    }


    /// <summary>
    /// 戦闘終了(勝利)処理
    /// </summary>
    /// <returns></returns>
    IEnumerator BattleWin()
    {
        //BGMを終わらせる
        soundManager.StopBGM();
        // Victory sequence: lock input, grant gold and experience, clear IsInBattle, then show a
        // level-up message, a curse-lifted message and an item drop, each followed by its own
        // wait.
        soundManager.PlaySE( SoundManager.SE.WinBattle);

        //操作ロック
        _NormalEvent.DisableInput();
        _CardManager.SetEnableCard(false);

        // 画像をAlpha0にして戦闘画面を非表示にする
        MonsterMask.SetActive (false);

        //勝ったメッセージ
		string winMessage = string.Format ("{0}を倒した。\n{1}の経験値と{2}ゴールドを獲得！",
			_MonsterData.MonsterName,
			_MonsterData.Monsterexp,
			_MonsterData.Monstergold);
		
		//戦利品獲得
		playerData.AddGold(_MonsterData.Monstergold);
		// Rewards are granted before the level-up check, so experience from this monster can raise
		// the level in the same sequence.
		playerData.AddExp(_MonsterData.Monsterexp); 
        

		//戦闘終了
        IsInBattle = false;

        _PlayerStatus.ShowStatus(false);

		_NormalEvent.SetMessage (winMessage);


        //ウェイト
        yield return new WaitForSeconds(intervalBattleAfterMsg);    

        //レベルアップ
        if (playerData.isCanLeveUp())
        {
            // The level-up check runs once, so at most one level gain is announced per victory.
            soundManager.PlaySE( SoundManager.SE.LvUp);
            //HP、PPが全快する
            playerData.LevelUp();
            _PlayerStatus.ShowStatus(false);

            winMessage = string.Format ("{0}はレベルが {1}になった！",
                                        playerData.PlayerName,
                                        playerData.PlayerLv);
            _NormalEvent.SetMessage (winMessage);

            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);    
        }

        //戦闘終了　身についた効果を失う
        bool isCursed = playerData.IsCurse;
        // The curse state is sampled before the reset, so the release message appears only when
        // the reset actually cleared a curse the player had.
        playerData.ResetStatusForBattleEnd(false);
        if(isCursed && !playerData.IsCurse) {
            _NormalEvent.SetMessage (string.Format ("死の呪いが解除された！"));
            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);    
        }

        //モンスターからアイテムGET
		if (Lib.IsPercent100 (_MonsterData.Droprate))
        {
			// When Lib.IsPercent100 accepts the drop rate, the treasure flow takes over and input
			// is re-enabled for it. Otherwise waitSecond(0) returns straight to normal mode.
			_TresureEvent.MonsterDropItemGet(_MonsterData);
            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);    
            _NormalEvent.EnableInput(false);
            _TresureEvent.TreasureGet ();
        }
        else
        {
            // Zero-second wait: returns to the field map on the next coroutine step.
            StartCoroutine (waitSecond(0));
        }
    }

    //バトル終了時にもしボスを倒していたらセリフを入れる
    public bool CheckBossDestroyedMessage()
    {
        // Returns true only for stage 6 bosses 5 and 7, whose closing dialogue then calls
        // BattleWin. Boss 6 falls through to false so AddTurnAfter starts BattleWin directly.
        int bossNo = GetBossNumber();
        if (playerData.StageNumber == 6 && bossNo >= 5)
        {
            switch (bossNo)
            {
                case 5:
                    PlayMessageLastBoss1After();
                    return true;
                case 6:
                    //棺桶の蓋ボスは、イベントの直後にバトルが始まるため
                    //これを入れてしまうと終了できない...という罠。
                    break;
                case 7:
                    PlayMessageLastBoss3After();
                    return true;
            }
        }
        return false;
    }

    //ゲームクリア
    public void DestroyedLastBoss()
    {
        // Clears the battle flag and records the clear for the current stage before loading the
        // ending scene.
        IsInBattle = false;
        playerData.SetClearFlag(playerData.StageNumber,true);
        playerData.RegisterMinClearTurn();
        playerData.AddClearCount();
        playerData.ResetGameClear();
        SceneFadeManager.GetInstance().MoveScene("EndingScene");
    }

    //モンスターが出現するか判定するための現在のMetercountから自身がボス戦かどうか判定する
    public bool IsBossBattle() {
        // Any non-zero boss number counts as a boss battle; this controls escape refusal, BGM
        // choice and monster selection.
        return GetBossNumber() > 0;
    }

    //自分のボス番号を取得(0は非ボス戦)
    public int GetBossNumber() {
        // Matches the player's meter count against each stage's boss distances. On stage 6 the two
        // extra bosses sit 10 and 20 meters past Boss5Length and override any earlier match; for
        // example, Boss5Length 300 gives boss 5 at meter 300, 6 at 310 and 7 at 320.
        int stageNumber = playerData.StageNumber;
        StageData stage = _StageDataStatus.GetData(playerData.StageNumber);
        int meterCount = playerData.MeterCount;
        int bossNo = 0;

        if (stage.Boss1Length == meterCount) {
            bossNo = 1;
        } else if (stage.Boss2Length == meterCount) {
            bossNo = 2;
        } else if (stage.Boss3Length == meterCount) {
            bossNo = 3;
        } else if (stage.Boss4Length == meterCount) {
            bossNo = 4;
        } else if (stage.Boss5Length == meterCount) {
            bossNo = 5;
        }

        //ラストダンジョンの場合はさらにボスが2体
        if (stageNumber == 6 && meterCount == stage.Boss5Length + 10) {
            bossNo = 6;
        }
        if (stageNumber == 6 && meterCount == stage.Boss5Length + 20) {
            bossNo = 7;
        }

        // Logs on every call, and GetBossNumber is called several times per battle setup.
        Debug.Log(string.Format("Meter:{0} BossNo:{1}",meterCount, bossNo));

        return bossNo;
    }



    #region "アニメーション処理"
    //画面揺れなどダンジョンシーンにあったものをもってきた
    private void InitDungeonAnimation()
    {
        // Every attack animation shares the same finished handler; the subscription happens once,
        // in Start.
        attackAnimeSlash.onFinished += StopAnimation;
        attackAnimeStab.onFinished += StopAnimation;
        attackAnimeBlow.onFinished += StopAnimation;
        attackAnimeMagic.onFinished += StopAnimation;
        attackAnimeIce.onFinished += StopAnimation;
        attackAnimeFire.onFinished += StopAnimation;
        attackAnimeThunder.onFinished += StopAnimation;
    }

    //各アニメーション終了時に呼ぶ
    //どのアニメも同じパターンなのでOK
    private void StopAnimation()
    {
        attackAnimeSlash.HideAnimationObject();
    }

    //アニメーション表示
    public float ShowAttackAnimation(CardStatus.Effect type)
    {
        // Returns the chosen animation's length in seconds so callers can wait for it. Heal, Guard
        // and any unmatched effect play nothing and return 0.
        float animationTime = 0;
        SpriteAnimation animation = null;
        switch (type)
        {
            case CardStatus.Effect.Slash:
                animation = attackAnimeSlash;
                break;
            case CardStatus.Effect.Stab:
                animation = attackAnimeStab;
                break;
            case CardStatus.Effect.Blow:
                animation = attackAnimeBlow;
                break;
            case CardStatus.Effect.Spell:
                animation = attackAnimeMagic;
                break;
            case CardStatus.Effect.Heal:
                // 回復アニメーションは無し
                break;
            case CardStatus.Effect.Guard:
                // 守りアニメーションは無し
                break;
        }
        
        // The check relies on Unity's object truthiness, so a null or destroyed SpriteAnimation is
        // skipped.
        if (animation) {
            animation.PlayAnimation();
            animationTime = animation.GetAnimationSecond();
        }
        return animationTime;
    }

    #endregion

    #region "使用可能スキルを調べ使用可能なスキルは上に重ねるよ"
    /// <summary>
    /// 使用可能なスキルを調べその時に優先順位に従って自分が引いているカードを表面にするメソッド
    /// </summary>
    /// <returns>使用可能なスキルがひとつでもあったら戻り値がtrueになるよ！(戦闘画面のボタンを押せるようにするったらするよ！)</returns>
    public bool SkillCheck()
    {
        // Clears the card manager's skill-disabled flags before asking for a usable skill, so
        // availability is re-evaluated at each player turn.
        _CardManager.ResetSkillDisableFlag();
        Entity_SkillData.Param skillData = _CardManager.GetSkillData();
        bool result = skillData != null;
        if (skillData != null) {
            Debug.Log("発動可能スキル：" + skillData.Name);
            // A failure to show the skill card is only logged; the button state below is still
            // updated.
            try {
                _CardManager.ShowSkill((CardStatus.Effect)skillData.EffectType);
            } catch (System.Exception ex) {
                Debug.LogError(ex.Message);
            }
        } else {
            _CardManager.HideSkill();
        }

        //ボタンの有効無効
        BattleButton_L.GetComponent<UnityEngine.UI.Button>().interactable = result;

        // The left (skill) button is enabled and coloured white only when a skill is usable, and
        // greyed out otherwise.
        BattleButton_LText.color = result ? Color.white : Color.gray;

        return result;
    }
    #endregion

    /// <summary>
    /// Adds turns directly to the monster's turn counter and refreshes the turn display; the Blow
    /// skill uses this.
    /// </summary>
    public void AddMonsterTurn(int turn) {
        _MonsterData.Turn += turn;
        UpdateMonsterTurn();
    }
    /// <summary>
    /// Single entry point for battle messages, forwarded to the normal event's message window.
    /// </summary>
    public void SetMessage(string message) {
        _NormalEvent.SetMessage(message);
    }
    /// <summary>
    /// モンスターの攻撃
    /// </summary>
    /// <returns></returns>
    public IEnumerator EnemyAttack(bool isEscapeFailed = false)
    {   
        //敵がターン値0になってからウェイト
        yield return new WaitForSeconds (intervalPlayerTurnMsg);
        // After the opening wait, one action is chosen; its messages, sound and effects are
        // prepared first and shown in two stages with waits between them.
        string message_1 = string.Empty;
        string message_2 = string.Empty;
        string name = playerData.PlayerName;
        bool isEscape = false;
        bool isCardLevelDown = false;
        SoundManager.SE se = SoundManager.SE.MonsterAttack;
        // Shared flag cleared at the start of each monster action; the attack helpers set it when
        // the player dodges, and the sound choices below read it.
        isAvoidEnemyAttack = false;
        // Actions are tried from Actrate10 down to Actrate01, each with its own independent
        // percent roll, so later actions happen less often than their raw rate. For example,
        // Actrate10 at 10 and Actrate09 at 20 give 10% and 0.9 × 20 = 18%.
        EquipLoad equipLoad = _PlayerStatus.equipLoad;
		
        //敵の攻撃種類確率
        //イベントが確率上になるのでその確率から引く
        if (isHitPercent(_MonsterData.Actrate10))
        {
            //モンスターの特殊攻撃レベルダウン
            message_1 = "{0}はけたたましい雄叫びをあげた！";
            message_2 = "すべてのカードがレベルダウンした！";
            se = SoundManager.SE.Monster_Cry;
            isCardLevelDown = true;
        }
        else if (isHitPercent(_MonsterData.Actrate09))
        {
            //モンスターの特殊攻撃(呪い)
            message_1 = "{0}は死の呪いをかけてきた！";
            se = SoundManager.SE.Monster_Curse;
            // Equipment resistance is checked before setting the curse; SetCurse returning false
            // produces the already-cursed message instead.
            if(equipLoad.IsResistCurse()) {
                message_2 = GetResistMessage();
            }else if(playerData.SetCurse()) {
                message_2 = string.Format("{0}は{1}ターン後に死亡するだろう。",name,playerData.MaxTurnCurse);
                StartPlayerDamageAnimation();
            } else {
                message_2 = string.Format("しかし、{0}は既に呪われている...",name);
            }
        }
        else if (isHitPercent(_MonsterData.Actrate08))
        {
            //プレイヤー特殊攻撃(出血)
            message_1 = "{0}はするどく切りつけてきた！";
            if(equipLoad.IsResistBleed()) {
                message_2 = GetResistMessage();
            } else {
                // The dodge roll happens inside EnemySpecialAttackToPlayer, and the status is
                // applied only when that roll did not set isAvoidEnemyAttack.
                message_2 = EnemySpecialAttackToPlayer("{0}は出血状態になった。");
                if(isAvoidEnemyAttack == false) {
                    playerData.SetBleed();
                }
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_Cut;
        }
        else if (isHitPercent(_MonsterData.Actrate07))
        {
            //プレイヤー特殊攻撃(石化)
            message_1 = "{0}の目がまぶしく光る！";
            if(equipLoad.IsResistStone()) {
                message_2 = GetResistMessage();
            } else {
                // This call supplies only the dodge roll and the dodge message; if the attack
                // lands, message_2 is replaced by the stone-countdown or already-stoned text.
                message_2 = EnemySpecialAttackToPlayer("dummy");
                if(isAvoidEnemyAttack == false) {
                    if(playerData.SetStone()) {
                        message_2 = string.Format("{0}は{1}ターン後に石化するだろう。",name,playerData.MaxTurnStone);
                        StartPlayerDamageAnimation();
                    } else {
                        message_2 = string.Format("しかし、{0}は既に石化状態だった...",name);
                    }
                }
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_Stone;
        }
        else if (isHitPercent(_MonsterData.Actrate06))
        {
            //プレイヤー特殊攻撃(麻痺)
            message_1 = "{0}は鋭い針で突き刺してきた！";
            if(equipLoad.IsResistPalysis()) {
                message_2 = GetResistMessage();
            } else {
                message_2 = EnemySpecialAttackToPlayer("{0}はマヒ状態になった。");
                if(isAvoidEnemyAttack == false) {
                    playerData.SetParalysis();
                }
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_palaly;
        }
        else if (isHitPercent(_MonsterData.Actrate05))
        {
            //プレイヤー特殊攻撃(毒)
            message_1 = "{0}が毒牙で襲いかかってきた！";
            if(equipLoad.IsResistPoison()) {
                message_2 = GetResistMessage();
            } else {
                message_2 = EnemySpecialAttackToPlayer("{0}は猛毒状態になった。");
                if(isAvoidEnemyAttack == false) {
                    playerData.SetPoison();
                }
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_Poison;
        }
        else if (isHitPercent(_MonsterData.Actrate04))
        {
            //モンスター回復
            message_1 = "{0}は回復魔法をとなえた！";
            // Heal amount is twice the monster's magic; the message shows the value AddHp returns,
            // not the requested amount.
            int healValue = _MonsterData.Monstermag * 2;
            healValue = _MonsterData.AddHp(healValue);
			message_2 = string.Format ("{0}のHPが{1}回復した！",_MonsterData.MonsterName,healValue);
            se = SoundManager.SE.HpRecoverry;
        }
        else if (isHitPercent(_MonsterData.Actrate03))
        {
            //モンスター魔法攻撃
            message_1 = "{0}は魔法をとなえた！";
            // Magic attack reduces damage by a quarter of the player's total magic: mag 30 against
            // MagTotal 40 deals 30 − 10 = 20.
            message_2 = EnemyAttackToPlayer(_MonsterData.Monstermag,_PlayerStatus.MagTotal / 4);
            se = isAvoidEnemyAttack ? SoundManager.SE.AttackMiss : SoundManager.SE.MonsterSpell;
        }
        else if (isHitPercent(_MonsterData.Actrate02))
        {
            //モンスター通常攻撃
            message_1 = "{0}の痛烈な一撃！";
            // A strong blow uses a quarter of defence, while the fallback attack below uses half.
            // Atk 30 against DefTotal 40 deals 20 here and 10 there.
            message_2 = EnemyAttackToPlayer(_MonsterData.Monsteratk,_PlayerStatus.DefTotal / 4);
            se = isAvoidEnemyAttack ? SoundManager.SE.AttackMiss : SoundManager.SE.MonsterAttack;
        }
        else if (isHitPercent(_MonsterData.Actrate01))
        {
            //プレイヤー逃げる
            message_1 = "{0}は逃げ出した！";
            // This branch sets no damage message; after the waits it returns to the field map
            // instead of advancing the monster's turn.
            isEscape = true;
            se = SoundManager.SE.FootStep;
        }
        else
        {
            //モンスター通常攻撃(防御力半減)
            message_1 = "{0}の攻撃！";
            // Fallback action when every percent roll misses.
            message_2 = EnemyAttackToPlayer(_MonsterData.Monsteratk,_PlayerStatus.DefTotal / 2);
            se = isAvoidEnemyAttack ? SoundManager.SE.AttackMiss : SoundManager.SE.MonsterAttack;
        }
        
        // The sound plays together with the first message, before the pause; the result in
        // message_2 appears only after intervalEnemyAttackPre.
        soundManager.PlaySE(se);
        SetMessage(string.Format(message_1, _MonsterData.MonsterName));
        
        // モンスターの攻撃直前に時間をとる
        yield return new WaitForSeconds (intervalEnemyAttackPre);

        //スペシャル攻撃
        if (isCardLevelDown) {
            // Card level-down is delayed until after the pause so it lines up with the second
            // message.
            _CardManager.LevelDown(1);
        }

        //値のセット
        SetMessage(message_2);
        UpdateMonsterHpGauge();
        _PlayerStatus.ShowStatus(false);

        //プレイヤーの攻撃後時間を取る
        yield return new WaitForSeconds (intervalEnemyAttackAfter);
        
        // The player's turn count rises for every monster action, including the one that ends the
        // battle by fleeing.
        playerData.AddTurn();
        if(isEscape) {
            _NormalEvent.GetNormalMode();
        }else {
            // After a failed escape the counter only drops by one; after a normal monster action
            // it is reset for the next cycle.
            if(isEscapeFailed) {
                _MonsterData.MinusTurn(1);
            } else {
                _MonsterData.ResetTurn();
            }
            UpdateMonsterTurn();

            playerData.UpdateSkillParamByTurn();
            _MonsterData.UpdateSkillParamByTurn();
            AddTurnAfter();
        }
    }

    /// <summary>
    /// Shared message for any status attack blocked by equipment resistance.
    /// </summary>
    private string GetResistMessage() {
        return string.Format("しかし{0}には効かなかった！", playerData.PlayerName);
    }

    //BGM再生
    public void SetBGM()
    {
        // The BGM is chosen from the meter position alone: boss battles get boss music, and boss
        // number 7 gets the last-boss track.
        SoundManager.BGM bgm = IsBossBattle()? SoundManager.BGM.BossBattle : SoundManager.BGM.Battle;
        if (GetBossNumber() == 7) {
            bgm = SoundManager.BGM.LastBossBattle;
        }
        soundManager.PlayBGM(bgm,false);
    }


    //プレイヤーのターンによるメッセージ送信
    public void StartPlayerTurn(float wait)
    {
        // Public wrapper so callbacks and other events can start the player-turn coroutine.
        StartCoroutine(ShowPlayerTurnMessage(wait));
    }

    //プレイヤーのターンによるメッセージ送信Coroutine
    private IEnumerator ShowPlayerTurnMessage (float wait)
    {
        // The wait comes first, so the previous message stays visible for the given number of
        // seconds.
        yield return new WaitForSeconds (wait);
        
        //スキルチェック
        SkillCheck();

        //メッセージチェック
        string msg = string.Format("{0}は様子を見ている。", _MonsterData.MonsterName);

        //麻痺チェック
        bool isParalysys = false;
        // Paralysis converts its percent to a 0–99 roll: ParalysisPercent 0.3 becomes 30, so rolls
        // 0 to 29 (30%) lose the turn.
        if(playerData.IsParalysis && UnityEngine.Random.Range(0,100) < (int)(playerData.ParalysisPercent * 100f))
        {
            msg = string.Format("{0}は体がマヒして動けない！", playerData.PlayerName);
            isParalysys = true;
            soundManager.PlaySE( SoundManager.SE.Monster_palaly);
        } 
        //毒のメッセージ作成
        if(isFirstBadStatusSkip) {
            // The skip flag is consumed here, so only the first player turn after a load skips
            // status damage.
            isFirstBadStatusSkip = false;
        } else {
            msg = CheckBadStatusAndGetMessage(msg);
            // Status damage can kill the player at the start of their turn; the coroutine then
            // ends before any save.
            if(playerData.IsDead()) {
                SetMessage(msg);
                _PlayerStatus.ShowStatus(false);
                _NormalEvent.DelayGameOver(0);
                yield break;
            }
        }

        //チュートリアルチェック
        var isInTutorial = IsInTutorial();

        //メッセージ
        if(!isInTutorial) {
            // During a tutorial the tutorial controller owns the message window, so the turn
            // message is not shown.
            SetMessage(msg);
        }

        //麻痺のときは操作不能にする
        if(isParalysys) 
        {
            // A paralysed player waits the same interval again and then spends the turn through
            // AddTurn, with no input enabled.
            yield return new WaitForSeconds (wait);
            AddTurn(1);
            yield break;
        }

        _PlayerStatus.ShowStatus(true);
        //プレイヤーのターン終了ではセーブをしない！

        //セーブ！ターン開始時当たりに一度だけ（チートで死の状態異常防止）
        Save();
        // Battle state and player data are saved when the turn opens for input, so reloading
        // resumes from the start of this turn.
        playerData.Save(true);

        // Input is unlocked only after saving, so no player action can happen before the save.
        _NormalEvent.EnableInput(false);
        _CardManager.SetEnableCard(true);

        if(isInTutorial) {
            _NormalEvent._TutorialController.EnableInput();
        }
    }

    /// <summary>
    /// Written by EnemyAttack and the two attack helpers during one monster action; only meaningful
    /// between that reset and the sound selection.
    /// </summary>
    bool isAvoidEnemyAttack;

    private bool IsAvoidMonsterAttack() {
        // Compares a 0–99 roll with AvoidRate, so AvoidRate 25 dodges on rolls 0 to 24 (25%), 0
        // never dodges, and 100 or more always dodges.
        return Random.Range(0,100) < _PlayerStatus.AvoidRate;
    }

    //敵の攻撃を受ける処理
    public string EnemySpecialAttackToPlayer(string msgFormat) {
        //回避したのかの判定
        if (IsAvoidMonsterAttack())
        {
            // On a dodge, the caller's format is replaced with the dodge message and no damage
            // flash plays.
            isAvoidEnemyAttack = true;
            msgFormat = "{0}は攻撃をかわした！";
        } else {
            StartPlayerDamageAnimation ();
        }
        return string.Format(msgFormat,playerData.PlayerName);
    }
    //敵の攻撃を受ける処理
    private string EnemyAttackToPlayer(int atk,int def,bool isDoubleDamage = false) {
        //回避したのかの判定(チュートリアル中は回避しない)
        if (IsAvoidMonsterAttack() && !IsInTutorial())
        {
            // This dodge check is skipped during a tutorial; EnemySpecialAttackToPlayer has no
            // such check.
            isAvoidEnemyAttack = true;
            return string.Format("{0}は攻撃をかわした！",playerData.PlayerName);

        } else {
            // 赤くして敵の攻撃を受けたことをわかりやすく
            StartPlayerDamageAnimation ();
        }
        // Damage is at least 1. With the multiplier flag, atk 20 becomes 30 before defence is
        // subtracted.
        int damage = Mathf.Max(1, (int)(atk * (isDoubleDamage ? 1.5f : 1f)) - def);
        playerData.AddDamage(damage);
        return string.Format("{0}は{1}のダメージを受けた！",playerData.PlayerName,damage);
    }

    //パーセンテージで当たるかどうかを取得
    private bool isHitPercent(int percent) {
		// Same 0–99 roll used for each action's Actrate: percent 0 never hits and 100 or more
		// always hits.
		return Random.Range(0, 100) < percent;
    }

    //プレイヤーが攻撃された際の画面全体を赤くする非同期処理
    public void StartPlayerDamageAnimation()
    {   
        // Uses the damage flash colour; the flash runs as its own coroutine, so the caller does
        // not wait for it.
        StartCoroutine(PlayerDamageAnimation(colorDamageFlash));
    }
    public float StartPlayerHealAnimation()
    {   
        StartCoroutine(PlayerDamageAnimation(colorHealFlash));
        // Returns the flash duration plus the pause after it (2 s with the defaults), so callers
        // can time their next message.
        return intervalDamageFlash + intervalAfterFlashMessage;
    }
    public float StartPlayerGuardAnimation()
    {   
        StartCoroutine(PlayerDamageAnimation(colorGuadAnimation));
        return intervalDamageFlash + intervalAfterFlashMessage;
    }
    

    /// <summary>
    /// Flashes the touch-cancel panel by alternating the given colour with clear. It makes
    /// countDamageFlash × 2 steps over intervalDamageFlash seconds; with 10 and 1 s that is 20
    /// steps of 0.05 s.
    /// </summary>
    private IEnumerator PlayerDamageAnimation(Color color) {
        // 赤くして敵の攻撃を受けたことをわかりやすく
        int count = countDamageFlash * 2;
        float interval = intervalDamageFlash / count;

        var image = _NormalEvent.ToutchCancelPanel.GetComponent<Image>();
        for (int i = 0; i < count; i++) {
            image.color = (i % 2 == 0) ? color : Color.clear;
			yield return new WaitForSeconds(interval);
        }
        // Ends clear so the panel never stays tinted after the last step.
        image.color = Color.clear;
    }

    /// <summary>
    /// 道具使用(拘束)
    /// </summary>
    public void UseItemBlinding(ItemData itemData,string msg1){ 
        // Item entry points each run a coroutine that shows the item text, applies its effect,
        // waits, and ends in AddTurn or BattleEscape.
        StartCoroutine(UseItemBlindingStart(itemData,msg1));
     }

    private IEnumerator UseItemBlindingStart(ItemData itemData,string msg1){
        SetMessage (msg1 + "\n" + itemData.ItemComment2);
        StartCoroutine(PlayerDamageAnimation(colorBindingFlash));
        yield return new WaitForSeconds(intervalEnemyAttackPre);
        //効果量が未設定の場合は3ターン
        int turn = itemData.EffectVolume > 0 ? itemData.EffectVolume : 3;
        // An item with no positive EffectVolume adds 3 turns; otherwise its volume is added, for
        // example 5.
        _MonsterData.AddTurn(turn);
        UpdateMonsterTurn();
        SetMessage(string.Format("{0}の残りターン数が{1}増えた！",_MonsterData.MonsterName,turn));
        yield return new WaitForSeconds(intervalEnemyAttackAfter);
        AddTurn();
    }

    /// <summary>
    /// 道具使用(ダメージ)
    /// </summary>
    public void UseItemDamage(ItemData itemData,string msg1){
        StartCoroutine(UseItemDamageStart(itemData,msg1));
    }
    private IEnumerator UseItemDamageStart(ItemData itemData,string msg1)
    {
        SetMessage (msg1 + "\n" + itemData.ItemComment2);
        yield return new WaitForSeconds(intervalEnemyAttackPre);
        
        // Ice animation and the generic item sound are the defaults for any attribute other than
        // Fire, Water or Dragon.
        SpriteAnimation spriteAnimation = attackAnimeIce;
        EquipData.AttributeType animeType =  (EquipData.AttributeType)itemData.ItemAtt;
        SoundManager.SE se = SoundManager.SE.AttackItem;
        switch (animeType) {
            case EquipData.AttributeType.Fire:
                spriteAnimation = attackAnimeFire;
                se = SoundManager.SE.Magic_Flame;
                break;
            case EquipData.AttributeType.Water:
                spriteAnimation = attackAnimeIce;
                se = SoundManager.SE.Magic_Ice;
                break;
            case EquipData.AttributeType.Dragon:
                spriteAnimation = attackAnimeThunder;
                se = SoundManager.SE.Magic_Thunder;
                break;  
        }

        spriteAnimation.PlayAnimation();
        soundManager.PlaySE( se);
        yield return new WaitForSeconds(spriteAnimation.GetAnimationSecond());

        //攻撃力計算
        //プレイヤーの攻撃は弱点を属性付の武器やアイテムでアップ
        float powerUpRate = 1; //上昇率
        //属性が一致したかどうか
        if(_MonsterData.MonsterAtt != 0 && itemData.ItemAtt == _MonsterData.MonsterAtt) {
            powerUpRate = AttackWeaponPlusRate; //武器やアイテムの属性攻撃の場合の攻撃力up
        }
        
        Debug.Log("powerUpRate:"+powerUpRate);

        // An attribute match multiplies the item's EffectVolume by AttackWeaponPlusRate before
        // truncation; MonsterAtt 0 never matches. Volume 40 with rate 1.5 deals 60, or 40 without
        // a match.
        int damage = (int)(itemData.EffectVolume * powerUpRate);

        SetMessage(string.Format("{0}に{1}のダメージをあたえた！",
                                    _MonsterData.MonsterName,
                                    damage));
        // HP is reduced after the message is built, and AddTurn later lets AddTurnAfter detect a
        // kill.
        _MonsterData.AddDamage(damage);
        UpdateMonsterHpGauge();

        yield return new WaitForSeconds(intervalEnemyAttackAfter);
        // Item use counts as the player's action for the turn.
        AddTurn();
    }

    /// <summary>
    /// 道具使用(逃走)
    /// </summary>
    public void UseItemEscape(ItemData itemData ,string msg1){
        StartCoroutine(UseItemEscapeStart(itemData,msg1));
     }

    private IEnumerator UseItemEscapeStart(ItemData itemData,string msg1)
    {
        SetMessage (msg1 + "\n" + itemData.ItemComment2);
        StartCoroutine(PlayerDamageAnimation(colorEscapeFlash));
        // The force flag is the negation of IsBossBattle; in a boss battle BattleEscape also
        // refuses escape, so the item leads to the enemy attack path.
        yield return new WaitForSeconds(intervalEnemyAttackPre);

        //ボス戦は強制脱出できない
        BattleEscape(!IsBossBattle());
    }

    #region セーブ＆ロード
    //IsInBattle
    private const string KEY_IS_IN_BATTLE = "";

    //バトル中
    //_MonsterData.MonsterName
    private const string KEY_MONSTERNAME = "Battle.MonsterName";
    //_MonsterData.Imagename
    private const string KEY_IMAGENAME = "Battle.Imagename";
    //_MonsterData.MonsterAtt
    private const string KEY_MONSTERATT = "Battle.MonsterAtt";
    //_MonsterData.Monsterate
    private const string KEY_MONSTERATE = "Battle.Monsterate";
    //_MonsterData.Turn
    private const string KEY_TURN = "Battle.Turn";
    //_MonsterData.Monsterhp
    private const string KEY_MONSTERHP = "Battle.Monsterhp";
    //_MonsterData.Monstermaxhp
    private const string KEY_MONSTERMAXHP = "Battle.Monstermaxhp";
    //_MonsterData.Monsteratk
    private const string KEY_MONSTERATK = "Battle.Monsteratk";
    //_MonsterData.Monsterdef
    private const string KEY_MONSTERDEF = "Battle.Monsterdef";
    //_MonsterData.Monstermag
    private const string KEY_MONSTERMAG = "Battle.Monstermag";
    //_MonsterData.Monsteragi
    private const string KEY_MONSTERAGI = "Battle.Monsteragi";
    //_MonsterData.Actrate01
    private const string KEY_ACTRATE01 = "Battle.Actrate01";
    //_MonsterData.Actrate02
    private const string KEY_ACTRATE02 = "Battle.Actrate02";
    //_MonsterData.Actrate03
    private const string KEY_ACTRATE03 = "Battle.Actrate03";
    //_MonsterData.Actrate04
    private const string KEY_ACTRATE04 = "Battle.Actrate04";
    //_MonsterData.Actrate05
    private const string KEY_ACTRATE05 = "Battle.Actrate05";
    //_MonsterData.Actrate06
    private const string KEY_ACTRATE06 = "Battle.Actrate06";
    //_MonsterData.Actrate07
    private const string KEY_ACTRATE07 = "Battle.Actrate07";
    //_MonsterData.Actrate08
    private const string KEY_ACTRATE08 = "Battle.Actrate08";
    //_MonsterData.Actrate09
    private const string KEY_ACTRATE09 = "Battle.Actrate09";
    //_MonsterData.Actrate10
    private const string KEY_ACTRATE10 = "Battle.Actrate10";
    //_MonsterData.Monstergold
    private const string KEY_MONSTERGOLD = "Battle.Monstergold";
    //_MonsterData.Monsterexp
    private const string KEY_MONSTEREXP = "Battle.Monsterexp";
    //_MonsterData.Monsterdrop
    private const string KEY_MONSTERDROP = "Battle.Monsterdrop";
    //_MonsterData.Droprate
    private const string KEY_DROPRATE = "Battle.Droprate";
    //_MonsterData.orgMonsterData
    private const string KEY_ORGMONSTERDATAID = "Battle.orgMonsterDataId";
    /// <summary>
    /// The only battle value stored as a float; the others are ints or strings.
    /// </summary>
    private const string KEY_DOWNDEFPERCENT = "Battle.DownDefPercent";

    public static void SaveBattleFlag(bool isInBattle) {
        // Static so the flag can be written without a BattleEvent instance; the bool is stored as
        // an int through Lib.GetIntValueByBool.
        PreviewLabs.PlayerPrefs.SetInt (KEY_IS_IN_BATTLE, Lib.GetIntValueByBool(isInBattle));
    }

    public void Save() {
        // The flag is written on every save, so Load uses its presence in the store to choose
        // between this store and the older UnityEngine.PlayerPrefs data.
        SaveBattleFlag(IsInBattle);
        // −1 marks no current monster; Load and LoadOldData rebuild a monster only for IDs above
        // −1.
        int orgDataId = -1;
        if(_MonsterData != null) {    
            PreviewLabs.PlayerPrefs.SetString (KEY_MONSTERNAME, _MonsterData.MonsterName);
            PreviewLabs.PlayerPrefs.SetString (KEY_IMAGENAME, _MonsterData.Imagename);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERATT, _MonsterData.MonsterAtt);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERATE, _MonsterData.Monsterate);
            PreviewLabs.PlayerPrefs.SetInt (KEY_TURN, _MonsterData.Turn);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERHP, _MonsterData.Monsterhp);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERMAXHP, _MonsterData.Monstermaxhp);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERATK, _MonsterData.Monsteratk);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERDEF, _MonsterData.Monsterdef);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERMAG, _MonsterData.Monstermag);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERAGI, _MonsterData.Monsteragi);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE01, _MonsterData.Actrate01);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE02, _MonsterData.Actrate02);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE03, _MonsterData.Actrate03);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE04, _MonsterData.Actrate04);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE05, _MonsterData.Actrate05);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE06, _MonsterData.Actrate06);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE07, _MonsterData.Actrate07);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE08, _MonsterData.Actrate08);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE09, _MonsterData.Actrate09);
            PreviewLabs.PlayerPrefs.SetInt (KEY_ACTRATE10, _MonsterData.Actrate10);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERGOLD, _MonsterData.Monstergold);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTEREXP, _MonsterData.Monsterexp);
            PreviewLabs.PlayerPrefs.SetInt (KEY_MONSTERDROP, _MonsterData.Monsterdrop);
            PreviewLabs.PlayerPrefs.SetInt (KEY_DROPRATE, _MonsterData.Droprate);
            PreviewLabs.PlayerPrefs.SetFloat (KEY_DOWNDEFPERCENT, _MonsterData.DownDefPercent);
            // Only the master record's ID is saved; on load the master record is fetched again and
            // the saved fields are copied over a fresh MonsterData.
            orgDataId = _MonsterData.orgMonsterData.Monsterid;
        }
        PreviewLabs.PlayerPrefs.SetInt (KEY_ORGMONSTERDATAID, orgDataId);
    }

    private void LoadOldData() {
        // Reads the same keys from UnityEngine.PlayerPrefs instead of the PreviewLabs store; Load
        // calls it only when the PreviewLabs store has no battle-flag key.
        IsInBattle = Lib.IsFlagByInt (UnityEngine.PlayerPrefs.GetInt (KEY_IS_IN_BATTLE, 0));
        int orgDataId = UnityEngine.PlayerPrefs.GetInt (KEY_ORGMONSTERDATAID, -1);
        // When no monster was saved, _MonsterData keeps its current value.
        if(orgDataId > -1) {
            MonsterData orgMonsterData = _MonsterStatus.GetMonsterData(orgDataId);
            _MonsterData = new MonsterData(orgMonsterData);
            // orgMonsterData is set explicitly so a later Save can write its Monsterid again.
            _MonsterData.orgMonsterData = orgMonsterData;
            _MonsterData.MonsterName = UnityEngine.PlayerPrefs.GetString (KEY_MONSTERNAME, string.Empty);
            _MonsterData.Imagename = UnityEngine.PlayerPrefs.GetString (KEY_IMAGENAME, string.Empty);
            _MonsterData.MonsterAtt = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERATT, 0);
            _MonsterData.Monsterate = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERATE, 0);
            _MonsterData.Turn = UnityEngine.PlayerPrefs.GetInt (KEY_TURN, 0);
            _MonsterData.Monsterhp = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERHP, 0);
            _MonsterData.Monstermaxhp = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERMAXHP, 0);
            _MonsterData.Monsteratk = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERATK, 0);
            _MonsterData.Monsterdef = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERDEF, 0);
            _MonsterData.Monstermag = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERMAG, 0);
            _MonsterData.Monsteragi = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERAGI, 0);
            _MonsterData.Actrate01 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE01, 0);
            _MonsterData.Actrate02 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE02, 0);
            _MonsterData.Actrate03 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE03, 0);
            _MonsterData.Actrate04 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE04, 0);
            _MonsterData.Actrate05 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE05, 0);
            _MonsterData.Actrate06 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE06, 0);
            _MonsterData.Actrate07 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE07, 0);
            _MonsterData.Actrate08 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE08, 0);
            _MonsterData.Actrate09 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE09, 0);
            _MonsterData.Actrate10 = UnityEngine.PlayerPrefs.GetInt (KEY_ACTRATE10, 0);
            _MonsterData.Monstergold = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERGOLD, 0);
            _MonsterData.Monsterexp = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTEREXP, 0);
            _MonsterData.Monsterdrop = UnityEngine.PlayerPrefs.GetInt (KEY_MONSTERDROP, 0);
            _MonsterData.Droprate = UnityEngine.PlayerPrefs.GetInt (KEY_DROPRATE, 0);
            _MonsterData.DownDefPercent = UnityEngine.PlayerPrefs.GetFloat (KEY_DOWNDEFPERCENT, 0);
        }
    }

    public void Load() {
        // Takes the older-store path on first run and then calls Save, copying the data into the
        // PreviewLabs store so later loads use the branch below.
        if(!PreviewLabs.PlayerPrefs.HasKey(KEY_IS_IN_BATTLE)) {
            LoadOldData();
            Save();
            return;
        }

        IsInBattle = Lib.IsFlagByInt (PreviewLabs.PlayerPrefs.GetInt (KEY_IS_IN_BATTLE, 0));
        int orgDataId = PreviewLabs.PlayerPrefs.GetInt (KEY_ORGMONSTERDATAID, -1);
        // Every saved field overwrites the fresh copy of the master record, so stat changes made
        // during the fight survive a reload.
        if(orgDataId > -1) {
            MonsterData orgMonsterData = _MonsterStatus.GetMonsterData(orgDataId);
            _MonsterData = new MonsterData(orgMonsterData);
            _MonsterData.orgMonsterData = orgMonsterData;
            _MonsterData.MonsterName = PreviewLabs.PlayerPrefs.GetString (KEY_MONSTERNAME, string.Empty);
            _MonsterData.Imagename = PreviewLabs.PlayerPrefs.GetString (KEY_IMAGENAME, string.Empty);
            _MonsterData.MonsterAtt = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERATT, 0);
            _MonsterData.Monsterate = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERATE, 0);
            _MonsterData.Turn = PreviewLabs.PlayerPrefs.GetInt (KEY_TURN, 0);
            _MonsterData.Monsterhp = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERHP, 0);
            _MonsterData.Monstermaxhp = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERMAXHP, 0);
            _MonsterData.Monsteratk = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERATK, 0);
            _MonsterData.Monsterdef = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERDEF, 0);
            _MonsterData.Monstermag = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERMAG, 0);
            _MonsterData.Monsteragi = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERAGI, 0);
            _MonsterData.Actrate01 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE01, 0);
            _MonsterData.Actrate02 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE02, 0);
            _MonsterData.Actrate03 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE03, 0);
            _MonsterData.Actrate04 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE04, 0);
            _MonsterData.Actrate05 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE05, 0);
            _MonsterData.Actrate06 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE06, 0);
            _MonsterData.Actrate07 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE07, 0);
            _MonsterData.Actrate08 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE08, 0);
            _MonsterData.Actrate09 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE09, 0);
            _MonsterData.Actrate10 = PreviewLabs.PlayerPrefs.GetInt (KEY_ACTRATE10, 0);
            _MonsterData.Monstergold = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERGOLD, 0);
            _MonsterData.Monsterexp = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTEREXP, 0);
            _MonsterData.Monsterdrop = PreviewLabs.PlayerPrefs.GetInt (KEY_MONSTERDROP, 0);
            _MonsterData.Droprate = PreviewLabs.PlayerPrefs.GetInt (KEY_DROPRATE, 0);
            _MonsterData.DownDefPercent = PreviewLabs.PlayerPrefs.GetFloat (KEY_DOWNDEFPERCENT, 0);
        }
    }
    #endregion

    /// <summary>
    /// 初期化：ロード時に必要な処理
    /// </summary>
    public void RestoreBattleStatus()
    {
        //BGM
        SetBGM();

        // Resume path after a load: hides the normal screen, redraws the battle screen and
        // background for the saved boss number, and re-announces the monster.
        _CardManager.ShowCardScreen(false,true);
        _NormalEvent.DeleteNormalImage ();
        ShowBattleImage();
        _NormalEvent.SetBackGround(playerData.StageNumber,GetBossNumber());
        // The stage-6 boss 5 image is placed directly at its end position, because the descent
        // animation runs only from the opening dialogue.
        if (playerData.StageNumber == 6 && GetBossNumber() == 5) {
            SetMonsterImage(true, true);
        };
        SetMessage(string.Format("{0}が現れた！",_MonsterData.MonsterName));
        // A player saved with zero HP goes straight to game over instead of getting a turn.
        if(playerData.IsDead()) {
            _NormalEvent.GameOver();
        } else {
            //状態異常メッセージをわかりやすく表示するために直前の最後のメッセージをスキップする
            ResetFirstBadStatusSkipFlag();
            //上で１メッセージ決められてしまうため、こちらは出さない
            _NormalEvent.SkippedFirstNormalEventFlag();
            // The skip flag was set just before, so this first turn after a load shows no status
            // damage, and the normal event's own first message is suppressed.
            StartPlayerTurn( intervalPlayerTurnMsg );
        }
    }

    //ステージごとの半分の歩数
    private int GetStageHalfMeter() {
        // Integer halving: a stage Length of 201 gives 100.
        return _StageDataStatus.GetData(playerData.StageNumber).Length / 2;
    }
    //半分いったかどうか
    private bool isStageHalfBefore() {
        // True while the meter is strictly below half: with Length 200, meter 99 counts as before
        // halfway and meter 100 as after.
        return GetStageHalfMeter() > playerData.MeterCount;
    }

    /// <summary>
    /// プレイヤーのターンによるメッセージ生成(無名で)
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>	
	public string CheckBadStatusAndGetMessage(string msg) 
	{
		// Used at the start of a player turn. It advances status counters; on curse or stone death
		// it drains all remaining HP and returns only the death text. Otherwise it appends poison
		// and bleed damage lines in colorDamageBadStatus to the given message.
		if (playerData.isBadStatusForTurnDamage()) 
        {
			playerData.ChangeStatusByTurn();
			_PlayerStatus.ShowStatus(false);

			if (playerData.IsCurseDead()) {
				// HP is drained through AddDamage, so the IsDead check in ShowPlayerTurnMessage
				// catches this death.
				playerData.AddDamage (playerData.PlayerHp);
				msg = "死の呪いにかかって死んでしまった...";
				return msg;
			}
            if (playerData.IsStoneDead()) {
				playerData.AddDamage (playerData.PlayerHp);
				msg = "完全に石化して死んでしまった...";
				return msg;
			}

			string msgDamage = string.Empty;
			if (playerData.IsPoison) 
			{
				msgDamage = AddDamageMessage(msgDamage, "猛毒", (int)(playerData.PlayerMaxHp * playerData.PoisonDamagePercent));
			}
			if (playerData.IsBleed) 
			{
				msgDamage = AddDamageMessage(msgDamage, "出血", Mathf.Max(1, (int)(playerData.PlayerHp * playerData.BleedDamagePercent)));
			}
            // With no damaging status active, the caller's message is returned unchanged.
            if (msgDamage.Length > 0) {
                msg += Lib.GetStringWithColorTag(msgDamage, colorDamageBadStatus);
            }
		}
		return msg;
	}

    //ボス戦の場合はモンスター画像を大きくする＆動かす＆暗くする
    private void SetMonsterImage(bool isLastBoss = false, bool isMoveEnd = false) {
        // Last-boss layout uses scale 8 at either the start or end height; every other monster
        // uses scale 4 at the height captured in Awake.
        RectTransform rectTransform = Monster.GetComponent<RectTransform>();
        if (isLastBoss) {
            rectTransform.localScale = new Vector3(8, 8, 1);
            float posY = isMoveEnd ? BossMonsterPosYEnd : BossMonsterPosYStart;
            rectTransform.anchoredPosition = new Vector2(2, posY);
        } else {
            rectTransform.localScale = new Vector3(4, 4, 1);
            rectTransform.anchoredPosition = new Vector2(2, MonsterPosY);
        }
    }

    //ラストボス用モンスター画像表示アニメ
    private IEnumerator LastBossImageAnimation() {
        // Starts the image at BossMonsterPosYStart and moves it down one unit per resume until it
        // reaches BossMonsterPosYEnd: 470 to 100 takes 370 steps.
        SetMonsterImage(true);
        RectTransform rectTransform = Monster.GetComponent<RectTransform>();
        Vector2 pos = rectTransform.anchoredPosition;
        float plus = -1f;
        do {
            // Mathf.Max stops the image exactly at the end height, so the loop condition ends
            // cleanly.
            pos.y = Mathf.Max(pos.y + plus, BossMonsterPosYEnd);
            rectTransform.anchoredPosition = pos;
            yield return new WaitForSeconds(0);
        }while(pos.y >BossMonsterPosYEnd);
    }

    //●魔王シーク戦前のセリフ
    //①「不死の者よ。待っていたぞ！」
    //②「随分とたくましくなったようだな。どれだけ強くなったのか確かめてやろう！」
    //③「さぁ、お前の全てを私にぶつけてみるがいい！」
    private void PlayMessageLastBoss1Pre() {
        //魔王シーク
        string[] messageArray = new string[]{
            "魔王シーク\n「不死の者よ。待っていたぞ！」",
            "「随分とたくましくなったようだな。どれだけ強くなったのか確かめてやろう！」",
            "「さぁ、お前の全てを私にぶつけてみるがいい！」"
        };
        // The opening dialogue and the descent animation run at the same time; the player turn
        // starts only after the last line is dismissed.
        PlayBattleMessage(messageArray, ()=> { StartPlayerTurn(intervalBattleStartWait); });
        StartCoroutine(LastBossImageAnimation());
    }

    //魔王シーク戦後第1セリフ(ラスボス戦の前)
    //①「...完敗だ」
    //②「立派になったな、我が息子○○よ...」
    //③「驚くのも無理はない...数百年も前のことだ...記憶も残っておらんだろう」
    //④「それに...お前が生まれてすぐに...我らは滅ぼされたからな...」
    //⑤「ある男が...私の腹心でありながら我らを裏切り...勇者を名乗った」
    //⑥「もう分かっているだろう...そうだ...その勇者の名前は...」
    //⑦「バトス！...今の国王だ...」
    //⑧「奴は...自らの子の体を乗っ取っては若返りを繰り返し...生き続けている」
    //⑨「バトスを倒さなければ...この世界に光は訪れない...」
    //⑩「さぁ...行け...闇の向こうへ...」
    //⑪「本当の...自由を手に...入れるのだ...」
    private void PlayMessageLastBoss1After() {
        //魔王シーク
        string[] messageArray = new string[]{
            "魔王シーク\n「...完敗だ」",
            "「立派になったな、我が息子" + playerData.PlayerName + "よ...」",
            "「驚くのも無理はない...数百年も前のことだ...記憶も残っておらんだろう」",
            "「それに...お前が生まれてすぐに...我らは滅ぼされたからな...」",
            "「ある男が...私の腹心でありながら我らを裏切り...勇者を名乗った」",
            "「もう分かっているだろう...そうだ...その勇者の名前は...」",
            "「バトス！...今の国王だ...」",
            "「奴は...自らの子の体を乗っ取っては若返りを繰り返し...生き続けている」",
            "「バトスを倒さなければ...この世界に光は訪れない...」",
            "「さぁ...行け...闇の向こうへ...」",
            "「本当の...自由を手に...入れるのだ...」"
        };
        // Closing dialogue for boss 5; victory processing starts only after the last line.
        PlayBattleMessage(messageArray,
            () => { StartCoroutine( BattleWin()); }
        );
    }
    //国王戦前セリフ(ラスボス)
    //①「どうしてお前がここにいる？...なぜあそこを出られた...？」
    //②「...そうか！魔王を、シークを倒したのだな？おお、よくやった！」
    //③「そうだ、褒美をやろう。わしがお前の一番望むものをくれてやる」
    //④「お前の望むもの...知っているぞ。それは...限りある命」                 
    //⑤「...つまり、死であろう？」
    //⑥「良かろう！ならば我がこの手でお前を跡形もなく消し去ってくれる」
    //⑦「親子共々、仲良くあの世で暮らすのだな！」
    private void PlayMessageLastBoss2Pre() {
        //国王
        string[] messageArray  = new string[]{
            "国王バトス\n「どうしてお前がここにいる？...なぜあそこを出られた...？」",
            "「...そうか！魔王を、シークを倒したのだな？おお、よくやった！」",
            "「そうだ、褒美をやろう。わしがお前の一番望むものをくれてやる」",
            "「お前の望むもの...知っているぞ。それは...限りある命」",                   
            "「...つまり、死であろう？」",
            "「良かろう！ならば我がこの手でお前を跡形もなく消し去ってくれる」",
            "「親子共々、仲良くあの世で暮らすのだな！」"
        };
        // Boss 6 has opening dialogue only; CheckBossDestroyedMessage does not match it, so its
        // victory goes straight to BattleWin.
        PlayBattleMessage(messageArray, ()=> { StartPlayerTurn(intervalBattleStartWait); });
    }
    //ラスボス第二戦前
    //国王戦前セリフの続き
    private void PlayMessageLastBoss3Pre() {
        //国王
        string[] messageArray = new string[]{
            "ラルヴァ・バトス\n「再び醜いこの姿をさらす事になろうとは...」",
            "「許さん...我の中に取り込んでやる！」"
        };
        // Boss 7 opens with two lines, then the normal player turn begins.
        PlayBattleMessage(messageArray, ()=> { StartPlayerTurn(intervalBattleStartWait); });
    }

    //国王撃破後のセリフ
    //①「バカな...勇者の血脈が、こんな汚れた血に破れるとは...」
    //②「ああ...ついに...私は...死ぬのか...」
    private void PlayMessageLastBoss3After() {
        string[] messageArray = new string[]{
            "ラルヴァ・バトス\n「バカな...勇者の血脈が、こんな汚れた血に破れるとは...」",
            "ラルヴァ・バトス\n「ああ...ついに...私は...死ぬのか...」",
        };
       // Closing dialogue for boss 7; BattleWin runs once the player has stepped through both
       // lines.
       PlayBattleMessage(messageArray,
            () => { StartCoroutine( BattleWin()); }
        );
    }



    /// <summary>
    /// バトル中の会話メッセージを表示する
    /// </summary>
    /// <param name="listMessage"></param>
    /// <param name="action"></param>
    public void PlayBattleMessage(string[] listMessage,System.Action action) {
        // Shows each line, then waits for the next-message button before the next line; when the
        // list is done, the callback runs.
        StartCoroutine(StartPlayBattleMessage(listMessage,action));
    }
    private IEnumerator StartPlayBattleMessage(string[] listMessage,System.Action action) {
        // The button screen and next button are shown and the option button disabled for the whole
        // dialogue, then restored before the callback runs.
        _NormalEvent.ButtonScreen.SetActive(true);
        _NormalEvent.EnableOptionButton(false);
        ButtonNextMessage.SetActive(true);
        textButtonNextMessage.text = "次へ";

        // Each line ignores input for its first half second: isPushNext is cleared only after this
        // delay, so a click during it is discarded.
        float intervalNoInput = 0.5f;

        foreach (string msg in listMessage)
        {
            SetMessage(msg);
            yield return new WaitForSeconds(intervalNoInput);
            // Reset after the delay so an early or earlier click cannot skip this line.
            isPushNext = false;
            yield return new WaitUntil(()=> {return isPushNext;});
        }
        ButtonNextMessage.SetActive(false);
        _NormalEvent.ButtonScreen.SetActive(false);
        _NormalEvent.EnableOptionButton(true);
        // The callback runs after the UI is restored, so it can start a new turn or BattleWin on a
        // clean screen.
        action();
    }
    
    private bool isPushNext;
    public void OnClickNextMessage(){
        // Wired to the next-message button; the flag is read by the WaitUntil in
        // StartPlayBattleMessage.
        isPushNext = true;
    }

    //ボス戦開始FadeInOut
    public void StartBossFade(){
        // BGM and screen fade out together over intervalBossFade. Then the text is cleared, the
        // boss background set, intervalBossBlackOut waited, the screen faded back in, and finally
        // the event is raised.
        soundManager.FadeOutBGM(intervalBossFade);
        //フィールドを背景をブラックアウトさせる演出
        SceneFadeManager.GetInstance().FadeOut(intervalBossFade,()=>{
        //黒くしてから通路のままだと違和感なので通路を非表示にする
            _NormalEvent.MainText.text = string.Empty;
            // The background changes while the screen is fully black, so the switch is never
            // visible.
            _NormalEvent.SetBackGround(playerData.StageNumber,GetBossNumber());
            soundManager.WaitCallback(intervalBossBlackOut,()=>{
                SceneFadeManager.GetInstance().FadeIn(intervalBossFade,()=>{
                // EventRaise runs only after the fade-in completes.
                _NormalEvent.EventRaise();
            });
            });
        });
    }

    private bool IsInTutorial(){
        // Tutorial state is read from the tutorial controller held by the normal event.
        return _NormalEvent._TutorialController.IsInTutorial();
    }
    private void TutorialPlay() {
        // Advances the tutorial script; AddTurnAfter calls this instead of its own turn logic
        // during a tutorial.
        _NormalEvent._TutorialController.PlayNext();
    }
}
