/*
 * Runs the treasure chest encounter. A chest appears either as a normal box or as a crystal box
 * that costs crystals to open. Inspecting a normal box makes a chain of random rolls that leads to
 * a trap, a mimic battle, an item, gold or equipment. Items and equipment are revealed, and after
 * a delay TreasureGet tries to add them. When the inventory is full, the state switches to a
 * replace mode, the item window opens, and CheckItemSlotAndGetTreasure retries afterwards. All
 * button handlers branch on the shared _eventType, which waitSecond resets to Normal. Start must
 * run before any handler, because it caches the player data and the sound manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TresureEvent : MonoBehaviour {
  /// <summary>
  /// The current step of the encounter. Every button handler and TreasureGet dispatch on it.
  /// </summary>
  public EventType _eventType;
  public enum EventType
  {
    Normal,
    Trap,
    TrapMonster,
    Itemget,
    Equipget,
    ItemReplace,
    EquipReplace,
    CrystalTreasureBox,
    BuyCrystal,
  };
  public Text ItemGetButtonText;
  public Text CancelButtonText;
  public Text TresureButton_LText;
  public Text TresureButton_RText;
  public Text TrapButton_LText;
  public Text TrapButton_RText;
  public GameObject ItemGetButton;
  public GameObject CancelButton;
  public GameObject TresureButton_L;
  public GameObject TresureButton_R;
  public GameObject TrapButton_L;
  public GameObject TrapButton_R;
  public GameObject ToutchCancelPanel;
  public GameObject TreasureChest;
  public GameObject TreasureChestOpen;
  public GameObject TreasureChestBomb;
  [SerializeField]
  private GameObject CrystalTreasureChest;
  [SerializeField]
  private GameObject CrystalTreasureChestOpen;
  [SerializeField]
  private StoneAddController _StoneAddController;
  public GameObject TrapMon;
  public GameObject Item;
  public GameObject Gold;
  public GameObject Equip;
  public NormalEvent _NormalEvent;
  public BattleEvent _BattleEvent;
  public ShopEvent _ShopEvent;
  public RandomEvent _RandomEvent;
  public ItemLoad _ItemLoad;
  public EquipLoad _EquipLoad;
  public ItemData _ItemData;
  public ItemStatus _ItemStatus;
  [SerializeField]
  private SpriteAnimation BombAnim;
  //
  private PlayerData playerData;
  private SoundManager soundManager;
  
  // 魔石使用魔石
  [SerializeField]
  private int UseCrystalToOpen = 5;
  // 宝箱から入手する防具レベルの範囲：min <= lv <= max
  [SerializeField]
  private int crystalTreasureLvMin = 3;
  [SerializeField]
  private int crystalTreasureLvMax = 5;
  [SerializeField]
  private Color colorNote = Color.yellow;
  
  // 宝箱Aの入手中メッセージ表示時間（ウェイト）
  [Header("宝箱入手時のメッセージウェイト")]
  [SerializeField]
  private float intervalTreasureGet = 2.5f;
  
  public void TresureEventRaise()
  {
    Debug.Log("TresureEventRaise");
    // About a quarter of encounters, if the roll succeeds with the given percent, become a crystal
    // box. Both kinds reuse the same two chest buttons.
    _eventType = Probability.DetectFromPercent(75) ? EventType.Normal : EventType.CrystalTreasureBox;  // 魔石宝箱一定確率でスポーン
    TresureButton_L.SetActive(true);
    TresureButton_R.SetActive(true);
    if (_eventType == EventType.Normal)
    {
      TreasureChest.SetActive(true);
      _NormalEvent.SetMessage("宝箱を発見した・・・どうする？");
      TresureButton_LText.text = "調べる";
      TresureButton_RText.text = "無視";
    }
    else if (_eventType == EventType.CrystalTreasureBox)
    {
      CrystalTreasureChest.SetActive(true);
      SetCrystalTreasureMessage();
    }
  }
  
  private void SetCrystalTreasureMessage()
  {
    string msg = "宝箱がある。魔石をはめ込むと開きそうだ。\n";
    string detail = string.Format("（魔石を{0}個消費します）", UseCrystalToOpen);
    _NormalEvent.SetMessage(msg + Lib.GetStringWithColorTag(detail, colorNote));
    TresureButton_LText.text = "はめる";
    TresureButton_RText.text = "無視";
  }

  /// <summary>
  /// A crystal box skips the roll chain entirely. Each else-if below makes a fresh roll, so a
  /// branch is reached only after every earlier roll failed. With percent-based rolls this gives
  /// trap 40%, mimic 12%, item 19.2%, gold 8.64% and equipment 20.16%.
  /// </summary>
  public void TresureInspectClick()
  {
    if (_eventType == EventType.CrystalTreasureBox)
    {
      // 魔石宝箱を開ける
      TreasureSetCrystalClick();
      return;
    }
    if (Probability.DetectFromPercent(40))
    {
      Debug.Log("EventType.Trap");
      _eventType = EventType.Trap;
      TresureButton_L.SetActive(false);
      TresureButton_R.SetActive(false);
      TrapButton_L.SetActive(true);
      TrapButton_R.SetActive(true);
      TreasureChest.SetActive(true);
      _NormalEvent.SetMessage("トラップがかけられているようだ");
      TrapButton_LText.text = "解除";
      TrapButton_RText.text = "諦める";
    }
    else if (Probability.DetectFromPercent(20))
    {
      // The battle system takes over, and _eventType is set to TrapMonster, which the buttons here
      // do not handle.
      _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Mimic);
      TreasureChest.SetActive(false);
      _eventType = EventType.TrapMonster;
    }
    else if (Probability.DetectFromPercent(40))
    {
      Debug.Log("EventType.Itemget");
      _eventType = EventType.Itemget;
      TreasureChest.SetActive(false);
      TreasureChestOpen.SetActive(true);
      Item.SetActive(true);
      _ItemLoad.ShowItem(playerData.StageNumber);
      WaitAndGetTreasure(string.Format("なんと「{0}」が入っていた！", _ItemLoad._ItemData.ItemName));
    }
    else if (Probability.DetectFromPercent(30))
    {
      Debug.Log("EventType.Itemget");
      // ゴールドを入手
      _eventType = EventType.Itemget;
      ItemGetButton.SetActive(true);
      CancelButton.SetActive(true);
      TreasureChest.SetActive(false);
      TreasureChestOpen.SetActive(true);
      Gold.SetActive(true);
      _ItemLoad.ShowItem(playerData.StageNumber);
      // Gold is ten times the player level, so level 7 gives 70G. It is added immediately,
      // whichever button is then pressed.
      _NormalEvent.SetMessage("なんと" + playerData.PlayerLv * 10 + "Gが入っていた！");
      playerData.AddGold(playerData.PlayerLv * 10);
      ItemGetButtonText.text = "入手";
      CancelButtonText.text = "無視";
      _NormalEvent.ButtonScreen.SetActive(true);
      soundManager.PlaySE(SoundManager.SE.TresureGet);
      // Returns to normal mode after three seconds regardless of input.
      StartCoroutine (waitSecond (3.0f));
    }
    else
    {
      Debug.Log("EventType.Itemget");
      _eventType = EventType.Equipget;
      TreasureChest.SetActive(false);
      TreasureChestOpen.SetActive(true);
      Equip.SetActive(true);
      _EquipLoad.ShowEquip(playerData.StageNumber);
      WaitAndGetTreasure(string.Format("なんと「{0}」が入っていた！", _EquipLoad._EquipItemInfo.Name));
    }
  }

  public void TresureIgnore()
  {
    _NormalEvent.SetMessage("諦めて先へ進むことにした。");
    _NormalEvent.ButtonScreen.SetActive(true);
    StartCoroutine(waitSecond(1.5f));
  }

  // 入手
  public void TreasureGet()
  {
    // 入手成功メッセージの共通フォーマット
    string getMessageFormat = "{0}を入手した。";
    string itemName = string.Empty;
    // Only the two replace states and BuyCrystal are reached by a second press. The get states
    // first try to add the goods.
    switch (_eventType)
    {
      case EventType.Itemget:  // アイテム
        itemName = _ItemLoad._ItemData.ItemName;
        if (_ItemLoad.IsCanAddItem())
        {
          _ItemLoad.GetItem();
          TreasureGetEnd(getMessageFormat, itemName);
        }
        else
        {
          SetItemFullMessage();
          // The goods stay revealed. Switching to ItemReplace makes the next press open the item
          // window instead of adding.
          _eventType = EventType.ItemReplace;
        }
        break;
      case EventType.Equipget: // 装備品
        itemName = _EquipLoad._EquipItemInfo.Name;
        if (_EquipLoad.IsCanAddItem())
        {
          _EquipLoad.GetItem();
          TreasureGetEnd(getMessageFormat, itemName);
        }
        else
        {
          SetItemFullMessage();
          _eventType = EventType.EquipReplace;
        }
        break;
      case EventType.ItemReplace: // 所持上限を超えたのでアイテム画面表示
        // Both replace states open the same window through the Button component on this object.
        // CheckItemSlotAndGetTreasure is the path back.
        gameObject.GetComponent<Button>().ItemButtonClick();
        break;
      case EventType.EquipReplace:
        gameObject.GetComponent<Button>().ItemButtonClick();
        break;
      case EventType.BuyCrystal:  // 魔石を購入する
        // The callback re-checks the crystal count when the add-stone screen returns.
        _StoneAddController.StoneAddMode(OnCallbackAddStoneScreen);
        break;
      default:
        Debug.LogError("TreasureGet no handling!");
        break;
    }
  }
  
  // Item full in my holding.
  private void SetItemFullMessage()
  {
    // Blocks general input and hides the button screen, so only the two shown buttons respond.
    _NormalEvent.EnableInput(false);
    _NormalEvent.SetMessage("しかしこれ以上アイテムを持てない\nアイテムを整理する？");
    ItemGetButtonText.text = "整理";
    CancelButtonText.text = "諦める";
    ItemGetButton.SetActive(true);
    CancelButton.SetActive(true);
    _NormalEvent.ButtonScreen.SetActive(false);
  }

  /// <summary>
  /// Only Trap and Itemget are handled. In every other state the press plays the sound and does
  /// nothing else.
  /// </summary>
  public void TresureEventButton_R()
  {
    soundManager.PlaySE(SoundManager.SE.ButtonPush);
    switch (_eventType)
    {
      case EventType.Trap:
        Debug.Log("トラップ解除を諦める");
        StartCoroutine(waitSecond(1.5f));
        break;
      case EventType.Itemget:
        Debug.Log("入手しない");
        StartCoroutine(waitSecond(1.5f));
        break;
      default:
        break;
    }
  }

  public void TresureEventButton_L()
  {
    soundManager.PlaySE(SoundManager.SE.ButtonPush);
    switch (_eventType)
    {
      case EventType.Trap:
        TrapDecision();
        Debug.Log("トラップ解除");
        break;
      case EventType.Itemget:
        break;
      default:
        break;
    }
  }
  /// <summary>
  /// The reset to Normal runs as soon as StartCoroutine is called, because it comes before the
  /// first yield. Only the return to normal mode is delayed.
  /// </summary>
  IEnumerator waitSecond(float sec){
    _eventType = EventType.Normal;
    yield return new WaitForSeconds(sec);
    _NormalEvent.GetNormalMode();
  }

  public void TrapDecision()
  {
    Debug.Log ("TrapDecision");
    // The status is recalculated first, so the avoid rate reflects the current stats.
    PlayerStatus playerStatus = PlayerStatus.GetInstance();
    playerStatus.StatusCalc ();
    //鍵開けスキルで判定
    if (!Probability.DetectFromPercent(playerStatus.TrapAvoidRate))
    {
      // On failure the bomb animation plays. Its onFinished event, hooked in Start, then applies
      // TresureTrapDamage.
      Debug.Log("解除失敗、爆発");
      ToutchCancelPanel.SetActive(true);
      TreasureChestBomb.SetActive(true);
      TreasureChest.SetActive(false);
      TreasureChestOpen.SetActive(false);
      StartCoroutine(BombAnim.StartAnimation());
      soundManager.PlaySE(SoundManager.SE.TresureBomb);
      _NormalEvent.SetMessage("宝箱が爆発した！");
      TresureButton_LText.text = "進む";
      TresureButton_RText.text = "魔石";
    }
    else if (Probability.DetectFromPercent(50))
    {
      Debug.Log("アイテム入手");
      TreasureChest.SetActive(false);
      TreasureChestOpen.SetActive(true);
      Item.SetActive(true);
      _ItemLoad.ShowItem(playerData.StageNumber);
      _eventType = EventType.Itemget;
      WaitAndGetTreasure(string.Format("トラップ解除成功！\n宝箱には「{0}」が入っていた！", _ItemLoad._ItemData.ItemName));
    }
    else
    {
      Debug.Log("装備入手");
      TreasureChest.SetActive(false);
      TreasureChestOpen.SetActive(true);
      Equip.SetActive(true);
      _EquipLoad.ShowEquip(playerData.StageNumber);
      _eventType = EventType.Equipget;
      WaitAndGetTreasure(string.Format("トラップ解除成功！\n宝箱には「{0}」が入っていた！", _EquipLoad._EquipItemInfo.Name));
    }
  }

  // 表示している画像を一斉削除
  public void DeleteTresureImage()
  {
    Item.SetActive(false);
    Equip.SetActive(false);
    Gold.SetActive(false);
    TreasureChest.SetActive(false);
    TreasureChestOpen.SetActive(false);
    TreasureChestBomb.SetActive(false);
    CrystalTreasureChest.SetActive(false);
    CrystalTreasureChestOpen.SetActive(false);
    TrapMon.SetActive(false);
    TresureButton_L.SetActive(false);
    TresureButton_R.SetActive(false);
    TrapButton_L.SetActive(false);
    TrapButton_R.SetActive(false);
    ItemGetButton.SetActive(false);
    CancelButton.SetActive(false);
  }

  //トラップでダメージ
  public void TresureTrapDamage()
  {
    int damage = 0;
    // Damage grows with the square of the stage number, so stage 3 deals 3 × 3 × 10 = 90.
    damage = playerData.StageNumber * playerData.StageNumber * 10;
    Debug.Log("トラップダメージ");
    _NormalEvent.SetMessage("" + playerData.PlayerName + "は" + damage + "ダメージを受けた。");
    playerData.AddDamage(damage);
    _NormalEvent.DisableInput();
    _BattleEvent.StartPlayerGuardAnimation();
    StartCoroutine(waitSecond(2.0f));
  }
  
  // アイテム画面へ遷移してアイテムをいくつ削除していると思うので改めてアイテム欄をチェックする
  public void CheckItemSlotAndGetTreasure()
  {
    // After the item window closes, the pickup is retried only if space was freed. Otherwise the
    // replace state stays, and the next press reopens the window.
    switch (_eventType) {
      case EventType.ItemReplace: // 所持上限でアイテム入手に失敗したので再度ゲットを試みる
        if (_ItemLoad.IsCanAddItem()) {
          _eventType = EventType.Itemget;
          TreasureGet();
        }
        break;
      case EventType.EquipReplace:
        if (_EquipLoad.IsCanAddItem()) {
          _eventType = EventType.Equipget;
          TreasureGet();
        }
        break;
      default:
        break;
    }
  }
  
  /// <summary>
  /// Shows the pickup message and returns to normal mode after intervalTreasureGet.
  /// </summary>
  private void TreasureGetEnd(string format, string itemName)
  {
    _NormalEvent.SetMessage(string.Format(format, itemName));
    _NormalEvent.ButtonScreen.SetActive(true);
    StartCoroutine(waitSecond(intervalTreasureGet));
  }
  
  // Use this for initialization
  void Start () {
    playerData = PlayerData.GetInstance();
    soundManager = SoundManager.GetInstance ();
    // Subscribed once here, so every bomb animation that finishes deals trap damage.
    BombAnim.onFinished += TresureTrapDamage;
  }
  
  // Update is called once per frame
  void Update () {
  
  }
  
  // MonsterDropItemGet 戦闘で入手するアイテム入手
  public void MonsterDropItemGet(MonsterData monsterData)
  {
    int itemNo = monsterData.Monsterdrop;
    string msgFormat = "{0}は{1}を持っていた。";
    string itemName = string.Empty;
    // A drop number below 100 is treated as an item ID, and any other as equipment. The matching
    // get state is set so a later TreasureGet adds it.
    if (itemNo < 100)
    {
      _ItemLoad.ShowItemForBattleEnd(itemNo);
      Item.SetActive(true);
      itemName = _ItemLoad._ItemData.ItemName;
      _eventType = EventType.Itemget;
    }
    else
    {
      _EquipLoad.ShowItemForBattleEnd(itemNo);
      Equip.SetActive(true);
      itemName = _EquipLoad._EquipItemInfo.Name;
      _eventType = EventType.Equipget;
    }
    soundManager.PlaySE(SoundManager.SE.TresureGet);
    _NormalEvent.SetMessage(string.Format(msgFormat, monsterData.MonsterName, itemName));
  }
  
  // 魔石を使って宝箱を開ける
  private void TreasureSetCrystalClick()
  {
    // Too few crystals switches to BuyCrystal. For example, holding 3 against a cost of 5 shows
    // the buy prompt, while holding 5 opens the box.
    if (playerData.CristalCount < UseCrystalToOpen)
    {
      // 魔石が足りないので購入してもらう
      _eventType = EventType.BuyCrystal;
      _NormalEvent.SetMessage("魔石が足りない。購入しますか？");
      ItemGetButton.SetActive(true);
      CancelButton.SetActive(true);
      ItemGetButtonText.text = "購入";
      CancelButtonText.text = "諦める";
    }
    else
    {
      // OK 魔石でレア装備ゲット
      playerData.MinusCrystal(UseCrystalToOpen);
      _eventType = EventType.Equipget;
      CrystalTreasureChest.SetActive(false);
      CrystalTreasureChestOpen.SetActive(true);
      Equip.SetActive(true);
      _EquipLoad.ShowCrystalTreasureBoxItem(playerData.StageNumber);
      WaitAndGetTreasure(string.Format("なんと「{0}」が入っていた！", _EquipLoad._EquipItemInfo.Name));
    }
  }
  
  // 魔石追加画面から帰ってきたときのコールバック
  public void OnCallbackAddStoneScreen()
  {
    // If enough crystals are now held, the box returns to its opening prompt. Otherwise the state
    // stays BuyCrystal and the buy buttons remain.
    if (playerData.CristalCount >= UseCrystalToOpen)
    {
      // OK 魔石が十分溜まったのでされに使っていいよ
      ItemGetButton.SetActive(false);
      CancelButton.SetActive(false);
      _eventType = EventType.CrystalTreasureBox;
      SetCrystalTreasureMessage();
    }
    else
    {
      // NG 魔石購入していないのでなかったことに
    }
  }
  
  /// <summary>
  /// Blocks input while the revealed goods are shown. StartWaitAndGetTreasure later calls
  /// TreasureGet, which adds them or shows the full prompt.
  /// </summary>
  private void WaitAndGetTreasure(string msg)
  {
    _NormalEvent.DisableInput();
    soundManager.PlaySE(SoundManager.SE.TresureGet);
    _NormalEvent.SetMessage(msg);
    StartCoroutine(StartWaitAndGetTreasure());
  }
  
  private IEnumerator StartWaitAndGetTreasure()
  {
    yield return new WaitForSeconds(intervalTreasureGet);
    TreasureGet();
  }
  
  // アクセサリだけを入手する
  public void GetAccessory()
  {
    // Uses the same delayed pickup as chest equipment, with only the selection of accessories
    // differing.
    Equip.SetActive(true);
    _EquipLoad.ShowEquipAccessory(playerData.StageNumber);
    _eventType = EventType.Equipget;
    WaitAndGetTreasure(string.Format("石棺には「{0}」が入っていた！", _EquipLoad._EquipItemInfo.Name));
  }
}
