/*
 * Runs a scripted battle tutorial as a linear sequence of Phase steps, persisting the current step
 * and a passed flag under two keys in PreviewLabs.PlayerPrefs. Load runs in Awake and restores
 * that state. NextPhase increments the phase, saves, and calls Play, which dispatches to one
 * handler per step. Handlers either play a message list whose callback advances again, or set up
 * cards, items or equipment, open one input area through the lock panels, and start the player's
 * turn. OnNone backs up the player's cards, items, equipment and data before swapping in tutorial
 * ones, and OnEnd restores them before loading GameScene.
 */
using PreviewLabs;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Current tutorial step; assigning it directly does not write it to storage, so SetPhase is
    /// the path that persists it.
    /// </summary>
    public Phase phase { get; set; }

    // チュートリアルを強制的に開始するか
    [Header("強制的にチュートリアルを開始する場合チェックする")]
    [SerializeField]
    private bool isTest = false;

    // チュートリアルを一度でもしたか
    private bool isPassed = false;
    /// <summary>
    /// The setter writes the flag to storage on every assignment, while Load assigns the backing
    /// field directly to avoid a write.
    /// </summary>
    public bool IsPassed
    {
        get { return isPassed; }
        set
        {
            isPassed = value;
            PreviewLabs.PlayerPrefs.SetInt(KEY_TUTORIAL_IS_PASSED, Lib.GetIntValueByBool(value));
        }
    }

    [SerializeField]
    private BattleEvent _BattleEvent;

    [SerializeField]
    private NormalEvent _NormalEvent;

    [SerializeField]
    private CardManager _CardManager;

    /// <summary>
    /// Passed to MonsterStatus.GetMonsterData in InitCommon to build the tutorial opponent.
    /// </summary>
    [Header("チュートリアルに登場する敵のID")]
    [SerializeField]
    private int TurotialCharacterId = 999;

    [SerializeField]
    private MonsterStatus _MonsterStatus;

    [SerializeField]
    private ItemLoad _ItemLoad;
    [SerializeField]
    private EquipLoad _EquipLoad;
    [SerializeField]
    private PlayerData playerData;
    [SerializeField]
    private UnityEngine.UI.Button ItemChangeButton1;
    [SerializeField]
    private UnityEngine.UI.Button ItemChangeButton2;
    [SerializeField]
    private UnityEngine.UI.Button EquipChangeButton1;
    [SerializeField]
    private UnityEngine.UI.Button EquipChangeButton2;

    [SerializeField]
    private Text ItemWindowMessage;
    [SerializeField]
    private Text EquipWindowMessage;

    /// <summary>
    /// Each lock object covers one input area; EnableObject shows all of them except one so that
    /// only the intended control can be used.
    /// </summary>
    [SerializeField]
    private GameObject TutorialLockPanel;
    [SerializeField]
    private GameObject CardLock;
    [SerializeField]
    private GameObject ItemLock;
    [SerializeField]
    private GameObject StatusLock;
    [SerializeField]
    private GameObject AdvanceLock;
    [SerializeField]
    private GameObject WarpLock;
    [SerializeField]
    private GameObject OptionLock;

    // デバッグ用に新データをクリアしてからロードするか
    [Header("デバッグ用に新データをクリアしてからロード")]
    [SerializeField]
    private bool isDebugResetNewData = false;

    // セーブデータのキー
    private static readonly string KEY_TUTORIAL_PHASE = "TutorialController.Phase";
    /// <summary>
    /// Together with KEY_TUTORIAL_PHASE, these are the only two keys this class reads and writes.
    /// </summary>
    private static readonly string KEY_TUTORIAL_IS_PASSED = "TutorialController.IsPassed";

    #region シングルトン
    // インスタンス情報の取得
    public static TutorialController GetInstance()
    {
        // Looks the object up by name on every call, so callers get null if no object named
        // GameManager exists or it has no TutorialController.
        GameObject gameManager = GameObject.Find("GameManager");
        if (gameManager != null)
        {
            return gameManager.GetComponent<TutorialController>();
        }
        return null;
    }
    #endregion

    void Awake()
    {
        // Awake runs before any Start, so phase and isPassed are already loaded when other
        // components query them there.
        Load();
    }

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
    }

    // ロード
    public void Load()
    {
        // セーブデータを持っていないとき
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_TUTORIAL_PHASE))
        {
            // When the PreviewLabs store lacks the key, the values are read from Unity's own
            // PlayerPrefs, defaulting to None and not passed, and then written back through
            // SetPhase and the IsPassed setter so the PreviewLabs store has them afterwards.
            phase = (Phase)UnityEngine.PlayerPrefs.GetInt(KEY_TUTORIAL_PHASE, (int)Phase.None);

            isPassed = Lib.IsFlagByInt(UnityEngine.PlayerPrefs.GetInt(KEY_TUTORIAL_IS_PASSED, 0));

            SetPhase(phase);
            IsPassed = isPassed;
        } else
        {
            phase = (Phase)PreviewLabs.PlayerPrefs.GetInt(KEY_TUTORIAL_PHASE, (int)Phase.None);
            isPassed = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_TUTORIAL_IS_PASSED, 0));
        }
    }

    // 指定フェーズに設定
    public void SetPhase(Phase phase)
    {
        this.phase = phase;

        // アイテム・装備が変動する時は保存しない
        switch (phase)
        {
            // For these four steps the stored phase stays at the previous saved one, e.g. entering
            // UseItemHealingHerb (13) leaves OpenItemBox (12) stored, and OpenEquipTab (15) or
            // EquipClub (16) leave OpenItemBox2 (14), so a reload resumes at the step that
            // reapplies SetTutorialItem or SetTutorialEquip.
            case Phase.UseItemHealingHerb:
            case Phase.OpenEquipTab:
            case Phase.EquipClub:
            case Phase.UseLevevUpCard:
                break;
            default:
                PreviewLabs.PlayerPrefs.SetInt(KEY_TUTORIAL_PHASE, (int)phase);
                break;
        }

    }


    // 次のフェーズに進む
    public void NextPhase(bool isPlay = true)
    {
        // Relies on the enum values being consecutive, so adding one moves to the next declared
        // step.
        phase += 1;
        SetPhase(phase);

        // Battle and player data are saved on every step, after the phase has been set.
        _BattleEvent.Save();
        playerData.Save(false);

        if (isPlay)
        {
            Play();
        }
        
    }

    public bool IsInTutorial()
    {
        // Also true in None, so a run that has not started yet counts as in the tutorial.
        return phase != Phase.Completed;
    }

    public void PlayNext()
    {
        NextPhase(true);
    }

    // フェーズを進める
    public void Play()
    {

        // MonsterAttack2 reuses the MonsterAttack handler, so both enemy-attack steps behave the
        // same.
        switch (phase)
        {
            case Phase.None:
                OnNone();
                break;

            case Phase.Start:
                OnStart();
                break;

            case Phase.UseAttackCard:
                OnUseAttackCard();
                break;

            case Phase.UseMagicCard:
                OnUseMagicCard();
                break;

            case Phase.UseDeffenceCard:
                OnUseDeffenceCard();
                break;

            case Phase.MonsterAttack:
                OnMonsterAttack();
                break;

            case Phase.MonsterAttackDescription:
                OnMonsterAttackDescription();
                break;

            case Phase.UseHealCard:
                OnUseHealCard();
                break;

            case Phase.LevelUpCard:
                OnLevelUpCard();
                break;

            case Phase.UseLevevUpCard:
                OnUseLevevUpCard();
                break;

            case Phase.MonsterAttack2:
                OnMonsterAttack();
                break;

            case Phase.UseSkill:
                OnUseSkill();
                break;

            case Phase.OpenItemBox:
                OnOpenItemBox();
                break;

            case Phase.UseItemHealingHerb:
                OnUseItemHealingHerb();
                break;

            case Phase.OpenItemBox2:
                OnOpenItemBox2();
                break;

            case Phase.OpenEquipTab:
                OnOpenEquipTab();
                break;

            case Phase.EquipClub:
                OnEquipClub();
                break;

            case Phase.LastDescription:
                OnLastDescription();
                break;

            case Phase.End:
                OnEnd();
                break;

            case Phase.Completed:
                OnCompleted();
                break;
        }
    }

    private void PlayScenerio(string[] list)
    {
        // Only the advance control stays usable while messages play; the callback then advances
        // and plays the next step, chaining scenario steps without outside input.
        EnableNextOnly();

        _BattleEvent.PlayBattleMessage(list, () => {
            NextPhase(true);
        });
    }

    private void OnNone()
    {
        // The backups must come before the tutorial items and equipment are set, otherwise the
        // player's real inventory would be lost; OnEnd restores them.
        _CardManager.Backup();
        _ItemLoad.Backup();
        _EquipLoad.Backup();
        playerData.Backup();

        _ItemLoad.SetTutorialItem();
        _EquipLoad.SetTutorialEquip();
        _NormalEvent._PlayerStatus.ChangeParamByEquip();

        InitCommon();

        // Advances straight to Start in the same call.
        NextPhase(true);
    }

    public void InitCommon()
    {
        _BattleEvent.IsInBattle = true;
        // Wraps the data fetched for TurotialCharacterId in a new MonsterData as the battle
        // opponent.
        _BattleEvent._MonsterData = new MonsterData(_MonsterStatus.GetMonsterData(TurotialCharacterId));
        _BattleEvent.SetBGM();
        _CardManager.ShowCardScreen(true,true);
        _CardManager.TutorialSetCard(0, 0, 0, 0, 0);
        _NormalEvent.DeleteNormalImage();
        _BattleEvent.ShowBattleImage();

        // Leaves only the advance and warp areas open until a step opens something else.
        EnableNextOnly();
    }



    private void OnStart()
    {
        string[] list = {
            "闇騎士\n「暗黒の血をひく者よ」",
            "闇騎士\n「ここはお前のような者が来るべきところではない」",
            "闇騎士\n「おびえているのか。だがいくら泣きわめこうが、ここから逃げ出すことはできない」",
            "闇騎士\n「助かる方法はただ一つ、それは魔王シークを倒すことだ」",
            "闇騎士\n「だが、ここは魔物が巣食う洞窟。何も持たざるお前には到底無理な話だ」",
            "闇騎士\n「良かろう。ここで会ったのも何かの縁だ。私が戦いの手ほどきをしてやろう」",
        };

        PlayScenerio(list);
    }

    private void OnUseAttackCard()
    {
        _CardManager.TutorialSetCard(0, 0, 33, 0, 0);

        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「それは打撃カードだ。敵にダメージを与えられる。私に向けて動かしてみるのだ」");

        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);

    }

    private void OnUseMagicCard()
    {
        _CardManager.TutorialSetCard(0, 0, 34, 0, 0);

        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「それは魔法カード。魔法アイテムを装備すれば使うことができる。使ってみよ」");

        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnUseDeffenceCard()
    {
        _CardManager.TutorialSetCard(0, 0, 36, 0, 0);

        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「それは防御カード。一時的に防御力を上げることができる。使ってみよ」");

        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnMonsterAttack()
    {
        // Input is shut off while the EnemyAttack coroutine runs; this handler does not advance
        // the phase itself.
        _NormalEvent.DisableInput();
        StartCoroutine(_BattleEvent.EnemyAttack(false));
    }

    private void OnMonsterAttackDescription()
    {
        string[] list = {
            "闇騎士\n「敵のターン数が０になるとこうして攻撃を受ける。ではHPを回復させてみよう」",
        };

        PlayScenerio(list);
    }

    private void OnUseHealCard()
    {
        _CardManager.TutorialSetCard(0, 0, 35, 0, 0);

        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「それは回復カード。HPを回復できる。使ってみよ」");

        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnLevelUpCard()
    {
        // Sets up two matching cards, because this step teaches merging them; IsDisableAttack also
        // reports true only in this step.
        _CardManager.TutorialSetCard(0, 33, 0, 33, 0);

        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「種類が同じで数字が同じカードは合成ができる。カードを横に動かして重ねてみよ」");

        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);
    }

    /// <summary>
    /// Sets no new cards, so the card produced by the previous merge step is the one the player
    /// uses.
    /// </summary>
    private void OnUseLevevUpCard()
    {
        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「合成したカードのレベルが１つ上がり、効果も上昇する。さぁ、使ってみよ」");

        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2f);

    }

    private void OnUseSkill()
    {
        _CardManager.TutorialSetCard(0, 13, 23, 33, 0);

        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("「同じ種類のカードが3枚以上そろうと、スキルが使えるようになる。光っているスキルボタンを押すのだ」");

        _BattleEvent.SkillCheck();
        // Unlike the card steps, this opens the advance area rather than the cards, matching the
        // message about pressing the skill button.
        EnableObject(AdvanceLock);

        _BattleEvent.StartPlayerTurn(2f);

    }

    private void OnOpenItemBox()
    {
        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「戦闘中にもアイテムを使うことができる。まず左下のアイテムボタンを押すのだ」");

        _BattleEvent.SkillCheck();
        EnableObject(ItemLock);

        // The tutorial items are applied again each time this step starts, so a reload here puts
        // the healing item back.
        _ItemLoad.SetTutorialItem();

        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnUseItemHealingHerb()
    {
        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessageWithEffect("闇騎士\n「そこにある薬草を選択して『使う』ボタンを押せば使用できる」", ItemWindowMessage);

        _BattleEvent.SkillCheck();

        // Ensures HP is below maximum before the player uses the healing item, so the heal has an
        // effect.
        if (playerData.isHpFull())
        {
            playerData.AddDamage(1);
        }

        // After EnableObject opens the advance area, the card area is opened as well, and both
        // change buttons are disabled so only the item can be used.
        EnableObject(AdvanceLock);
        CardLock.SetActive(false);
        ItemChangeButton1.interactable = false;
        ItemChangeButton2.interactable = false;

        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnOpenItemBox2()
    {
        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessage("闇騎士\n「武器がなければまともに戦えない。もう一度左下のアイテムボタンを押すのだ」");

        _BattleEvent.SkillCheck();
        EnableObject(ItemLock);

        // Reapplies the tutorial equipment that the following equip steps rely on.
        _EquipLoad.SetTutorialEquip();

        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnOpenEquipTab()
    {
        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessageWithEffect("闇騎士\n「右の『装備品』というところを押せば、現在の装備を確認できる」", ItemWindowMessage);

        _BattleEvent.SkillCheck();
        EnableObject(CardLock);
        CardLock.SetActive(false);
        ItemChangeButton1.interactable = false;
        // Only the second change button is enabled, matching the message about opening the
        // equipment tab.
        ItemChangeButton2.interactable = true;

        _BattleEvent.StartPlayerTurn(2f);
    }

    private void OnEquipClub()
    {
        _CardManager.ShowCardScreen(true, true);

        _NormalEvent.SetMessageWithEffect("闇騎士\n「そこにあるクラブを選択して、装備ボタンを押すのだ」", EquipWindowMessage);

        _BattleEvent.SkillCheck();
        EnableObject(AdvanceLock);
        CardLock.SetActive(false);
        EquipChangeButton1.interactable = false;
        EquipChangeButton2.interactable = false;

        _BattleEvent.StartPlayerTurn(2f);
    }


    private void OnLastDescription()
    {
        string[] list = {
            "闇騎士\n「これで以前より大きなダメージを与えられるはずだ」",
            "闇騎士\n「ちなみに装備する武器によって攻撃カードの種類が変わってくる」",
            "闇騎士\n「斧やハンマーは打撃カード、剣やナイフは斬撃カード、槍は刺突カードとなる」",
            "闇騎士\n「使えるスキルも変わってくるので、自分に適した武器を見つけることだ」",
            "闇騎士\n「敵の攻撃前には防御、そしてこまめな回復。最初はそれを徹底するのだ」",
            "闇騎士\n「以上が簡単な説明だ。戦い方は徐々にわかっていくだろう」",
            "闇騎士\n「闇の向こうは絶望ばかりだろう。だが決して希望を捨ててはならない」",
            "闇騎士\n「お前は不死なのだから、何度倒されても諦めずに立ち上がるのだ」",
            "闇騎士\n「またいずれ会うことになるだろう。その時は敵同士かもしれないが...待っているぞ」",
        };

        PlayScenerio(list);

    }

    private void OnEnd()
    {
        // Card, item and equipment backups from OnNone are restored before battle state is cleared
        // and saved, so the saved battle no longer counts as in progress.
        _CardManager.Restore();
        _ItemLoad.Restore();
        _EquipLoad.Restore();

        _BattleEvent.IsInBattle = false;
        _BattleEvent._MonsterData = null;
        _BattleEvent.Save();
        playerData.Restore();

        // Marks the tutorial passed before the final save, so IsSwitchToTutorial returns false
        // from then on.
        IsPassed = true;

        playerData.Save(true);

        // Moves to Completed, whose handler loads GameScene.
        NextPhase(true);
    }

    private void OnCompleted()
    {
        //フェードを使用
        SceneFadeManager.GetInstance().MoveScene("GameScene");
    }

    #region ロック関連
    /// <summary>
    /// 各画面のロック
    /// </summary>
    public void EnableInput()
    {
        // Only UseAttackCard reapplies its lock layout here; in every other phase this call
        // changes nothing.
        switch (phase)
        {
            case Phase.UseAttackCard:
                EnableCardOnly();
                break;
        }
    }

    private void EnableCardOnly()
    {
        // Opens only the card area and locks advance, warp, item, status and option.
        EnableObject(CardLock);
    }

    private void EnableNextOnly()
    {
        EnableObject(AdvanceLock);
        // Also opens warp, so both the advance and warp areas are usable.
        WarpLock.SetActive(false);
    }

    /// <summary>
    /// Shows the lock panel, then hides just the lock that matches the argument; e.g.
    /// EnableObject(ItemLock) leaves CardLock, StatusLock, AdvanceLock, WarpLock and OptionLock
    /// active.
    /// </summary>
    private void EnableObject(GameObject unlocked)
    {
        TutorialLockPanel.SetActive(true);
        CardLock.SetActive(CardLock != unlocked);
        ItemLock.SetActive(ItemLock != unlocked);
        StatusLock.SetActive(StatusLock != unlocked);
        AdvanceLock.SetActive(AdvanceLock != unlocked);
        WarpLock.SetActive(WarpLock != unlocked);
        OptionLock.SetActive(OptionLock != unlocked);
    }
    #endregion

    public bool IsDisableAttack()
    {
        // True only in the LevelUpCard step, whose message asks the player to merge matching
        // cards.
        return phase == Phase.LevelUpCard;
    }

    /// <summary>
    /// チュートリアルに飛ばすかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsSwitchToTutorial()
    {
        // チュートリアルをしたことあれば
        if (IsPassed)
        {
            // A passed tutorial is pinned to Completed in storage and never started again.
            SetPhase(Phase.Completed);
            return false;
        }

        // フェーズが0なら 一度もチュートリアルしていない
        if (phase != Phase.None)
        {
            // A stored phase other than None means a tutorial run is already in progress and is
            // resumed.
            return true;
        }
        // 未クリアでも戦闘中なら
        if (_BattleEvent.IsInBattle)
        {
            // A player who is mid-battle with phase None is marked as passed and finished instead
            // of being sent into the tutorial.
            SetPhase(Phase.Completed);
            IsPassed = true;
            return false;
        }
        // Otherwise the run starts from None, whose handler takes the backups and sets up the
        // battle.
        SetPhase(Phase.None);
        return true;
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void ResetTutorial()
    {
        // Both values are written to storage, so the next IsSwitchToTutorial check starts the
        // tutorial again.
        IsPassed = false;
        SetPhase(Phase.None);
    }

    /// <summary>
    /// 戦闘チュートリアルの状況
    /// </summary>
    public enum Phase
    {
        /// <summary>
        /// The declaration order is the play order that NextPhase follows, and the stored values
        /// depend on it, so inserting or reordering members changes which step a saved game resumes
        /// at.
        /// </summary>
        None = 0,
        Start,
        UseAttackCard,
        UseMagicCard,
        UseDeffenceCard,
        MonsterAttack,
        MonsterAttackDescription,
        UseHealCard,
        LevelUpCard,
        UseLevevUpCard,
        MonsterAttack2,
        UseSkill,
        OpenItemBox,
        UseItemHealingHerb,
        OpenItemBox2,
        OpenEquipTab,
        EquipClub,
        LastDescription,
        End,
        Completed,
    }

}
