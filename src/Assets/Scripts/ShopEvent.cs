/*
 * Runs the merchant encounter. ShopEventRaise shows the merchant. The first ShopMode call opens
 * the shop window and fills up to six item slots and six equipment slots, drawn at random from the
 * current stage's pools; each later call buys the selected slot. Clicking a slot moves the cursor,
 * shows the description and enables the buy button only when gold covers the price. A purchase
 * adds the goods to the inventory, deducts the price, empties the slot and redraws every slot.
 * Start must run first, because Initialize collects the slot references that stocking and
 * redrawing index into.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopEvent : MonoBehaviour
{
  public GameObject DeadMan01;
  public GameObject ShopWindow;
  public GameObject ShopButton_L;
  public GameObject ShopButton_R;
  public GameObject CancelButton;
  public Text ShopButton_LText;
  public Text ShopButton_RText;
  public Text CancelButtonText;
  public NormalEvent _NormalEvent;
  public TresureEvent _TresureEvent;
  public BattleEvent _BattleEvent;
  public RandomEvent _RandomEvent;
  public PlayerStatus _PlayerStatus;
  public Button button;
  [SerializeField]
  private GameObject cursorObject;
  [SerializeField]
  private ItemLoad itemLoad;
  [SerializeField]
  private EquipLoad equipLoad;
  [SerializeField]
  private Text textItemDescription;
  [SerializeField]
  private Color colorPrice = Color.white;
  [SerializeField]
  private Color colorButtonTextNormal = Color.white;
  [SerializeField]
  private Color colorButtonTextDisable = Color.gray;
  //
  // Equip/Item Color
  [SerializeField]
  private string colorParamEqual = "white";
  [SerializeField]
  private string colorParamPlus = "#20ff20";  // light green
  [SerializeField]
  private string colorParamMinus = "#ff8080";  // light red
  //
  private const string DUMMY_IMAGE_ITEM = "Item000";  // 売却品のないスロットの穴
  private const string DUMMY_IMAGE_EQUIP = "Equip000";  // 売却品のないスロットの穴
  //
  private PlayerData playerData;
  /// <summary>
  /// False until ShopMode opens the window. While it is true, the left button buys instead of
  /// reopening. IgnoreMode clears it, so the next visit restocks.
  /// </summary>
  private bool inShop;
  //
  // Items
  private List<GameObject> listItemObject = new List<GameObject>();
  private List<Image> listItemImage = new List<Image>();
  private List<ItemSelect> listItemSelect = new List<ItemSelect>();
  /// <summary>
  /// Stock drawn by InitializeShopItem. It can be shorter than the slot list when the pool runs
  /// out. A bought entry is set to 0 rather than removed, so positions keep matching slot indices.
  /// </summary>
  private List<int> listItemId = new List<int>();
  /// <summary>
  /// The item slot clicked last. OnClickEquip clears it, and the buy path checks it before
  /// equipSelect.
  /// </summary>
  private ItemSelect itemSelect;
  // Equips
  private List<GameObject> listEquipObject = new List<GameObject>();
  private List<Image> listEquipImage = new List<Image>();
  private List<EquipSelect> listEquipSelect = new List<EquipSelect>();
  /// <summary>
  /// Equipment stock, where null marks an empty or sold slot; the same positional rule as
  /// listItemId applies.
  /// </summary>
  private List<EquipItemInfo> listEquipId = new List<EquipItemInfo>();
  private EquipSelect equipSelect;
  //
  private int maxSellItem = 6;
 
  /// <summary>
  /// Shows the merchant with its two choices and leaves the left button enabled, so the first
  /// ShopMode call can open the shop.
  /// </summary>
  public void ShopEventRaise()
  {
     _NormalEvent.SetMessage("亡者の商人\n「何か買っていくか？・・・今ならいい物があるぜ」");
     ShopButton_LText.text = "買う";
     ShopButton_RText.text = "無視";
     DeadMan01.SetActive(true);
     ShopButton_L.SetActive(true);
     ShopButton_R.SetActive(true);
    // 購入ボタンの初期化
    EnableButton(true);
  }

  public void DeleteShopImage()
  {
     DeadMan01.SetActive(false);
     ShopButton_L.SetActive(false);
     ShopButton_R.SetActive(false);
  }
  
  /// <summary>
  /// The same entry point serves both phases, with the button labels switched on entry: the first
  /// call stocks and resets the selection, and every later call while inShop is true makes a
  /// purchase.
  /// </summary>
  public void ShopMode()
  {
    if (!inShop)
    {
      _NormalEvent.MainText.text = "アイテム名";
      ShopWindow.SetActive(true);
      ShopButton_RText.text = "やめる";
      
      // ショップメニュー
      InitializeShopItem();
      // アイテム欄
      ResetSelectCursor();
      //
      UpdateMessage("欲しいものを選びな・・・\n売りたいものがあれば買ってやるよ・・・", true);
      inShop = true;
    }
    else
    {
      OnClickBuyItem();
    }
  }

  /// <summary>
  /// Shows the farewell, then waits two seconds before handing control back to normal mode. The
  /// window hides at once, and clearing inShop makes the next visit start fresh.
  /// </summary>
  public void IgnoreMode()
  {
    _NormalEvent.SetMessage("亡者の商人\n「そうかい・・・また頼むよ」");
    _NormalEvent.ButtonScreen.SetActive(true);
    StartCoroutine(waitSecond(2.0f));
    ShopWindow.SetActive(false);
    inShop = false;
  }
  
  IEnumerator waitSecond(float sec){
    yield return new WaitForSeconds(sec);
    _NormalEvent.GetNormalMode();
  }

  /// <summary>
  /// Marks both inventory windows as shop mode before opening the item window, so that selling
  /// rather than normal handling applies there.
  /// </summary>
  public void OnClickSellItem()
  {
      _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = true;
      _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = true;
      button.ItemButtonClick();
  }

  // Use this for initialization
  void Start () {
    Initialize();
  }
  
  // Update is called once per frame
  void Update () {
    
  }

  // 初期化処理
  private void Initialize()
  {
    // プレイヤーデータ取得
    playerData = PlayerData.GetInstance();
    //
    if (this.listItemImage.Count > 0)
    {
      return;  // 既に画像参照を取得済み
    }
    //
    int columnCount = 6;
    // Slots are found by child name, Item1_2 through Item6_2 under ShopWindow. A missing child is
    // skipped, so the three lists stay aligned but may hold fewer entries.
    int lineCount = 2;
    // アイテム入れ子取得
    for (int i = 1; i <= columnCount; ++i)  // 列
    {
      string key = string.Format("Item{0}_{1}", i, lineCount);
      Transform childTransform = this.ShopWindow.transform.Find(key);
      if (childTransform)
      {
        GameObject itemChild = childTransform.gameObject;
        listItemObject.Add(itemChild);
        listItemImage.Add(itemChild.GetComponent<Image>());
        listItemSelect.Add(itemChild.GetComponent<ItemSelect>());
      }
    }
    //
    // 装備品欄
    lineCount = 3;
    for (int i = 1; i <= columnCount; ++i)
    {
      string key = string.Format("Equip{0}_{1}", i, lineCount);
      Transform childTransform = this.ShopWindow.transform.Find(key);
      if (childTransform)
      {
        GameObject itemChild = childTransform.gameObject;
        listEquipObject.Add(itemChild);
        listEquipImage.Add(itemChild.GetComponent<Image>());
        EquipSelect es = itemChild.GetComponent<EquipSelect>();
        // Tagged as a shop slot, so UpdateEquipDescription shows stat differences against the gear
        // currently equipped.
        es.SlotType = EquipSelect.Type.ItemSlot;
        listEquipSelect.Add(es);
      }
    }
  }

  //　ショップアイテムの初期化
  public void InitializeShopItem()
  {
    //　現在のステージNの取得
    int stageN= PlayerData.GetInstance().StageNumber;
    //
    // アイテムの初期化
    List<ItemData> itemList = itemLoad.CreateTreasureItemList(stageN);
    listItemId.Clear();
    // Draws without replacement, since each pick is removed from the pool. For example, a pool of
    // 4 fills slots 0 to 3, slots 4 and 5 keep ID 0, and listItemId ends with 4 entries.
    for (int i = 0; i < maxSellItem; ++i)
    {
      int itemMax = itemList.Count;
      int itemId = 0;  // 売却品がない場合は0のまま
      if (itemMax > 0)
      {
        ItemData itemData = itemList[Random.Range(0, itemMax)];
        itemId = itemData.ItemID;
        listItemId.Add(itemId);
        itemList.Remove(itemData);
      }
      listItemSelect[i].ItemId = itemId;
      listItemSelect[i].ItemIndex = i;
    }
    //
    // 装備品の初期化
    List<EquipData> equipList = equipLoad.CreateTreasureItemList(stageN);
    // 名前だけを対象とした掘り出し物アイテムは除外
    List<EquipData> accessoryList = new List<EquipData>();
    // Matching equipment is collected first and removed in a second loop, because removing from
    // equipList inside its own foreach would throw.
    foreach (EquipData item in equipList)
    {
      switch (item.EquipID)
      {
        case 257:  // 力の装飾品
        case 258:  // 力の装飾品
        case 259:  // 力の装飾品
        case 260:  // 力の装飾品
        case 261:  // 力の装飾品
        case 262:  // 力の装飾品
        case 263:  // 力の装飾品
        case 264:  // 力の装飾品
          accessoryList.Add(item);
          break;
      }
    }
    foreach (EquipData item in accessoryList)
    {
      equipList.Remove(item);
    }
    //
    listEquipId.Clear();
    // The same draw without replacement as for items. Slots beyond the pool size get a null
    // ItemInfo.
    for (int i = 0; i < maxSellItem; ++i)
    {
      int equipMax = equipList.Count;
      EquipItemInfo itemInfo = null;  // 売却品がない場合はnullのまま
      if (equipMax > 0)
      {
        EquipData itemData = equipList[Random.Range(0, equipMax)];
        itemInfo = new EquipItemInfo(itemData, 0);
        listEquipId.Add(itemInfo);
        equipList.Remove(itemData);
      }
      listEquipSelect[i].ItemInfo = itemInfo;
      listEquipSelect[i].ItemIndex = i;
    }
    //
    // Re-Calc status
    UpdateItemList();
    // Setup selector
    ResetSelectCursor();
  }
  
  /// <summary>
  /// Hides the cursor, drops the item selection and disables buying, so nothing can be bought until
  /// a slot is clicked again. Passing false keeps the current description text.
  /// </summary>
  public void ResetSelectCursor(bool isResetDescription = true)
  {
    cursorObject.SetActive(false);
    itemSelect = null;
    if (isResetDescription)
    {
      UpdateItemDescription(-1);  // Reset description
    }
    EnableButton(false);
  }
  
  // アイテム画像一覧の更新
  public void UpdateItemList()
  {
    // Items
    for (int i = 0; i < listItemObject.Count; ++i)
    {
      string imageFileName = DUMMY_IMAGE_ITEM;
      int itemId = 0;
      // The stock can be shorter than the slot list. A missing entry and an ID of 0 both fall back
      // to the empty-slot sprite.
      if (listItemId.Count > i)
      {
        itemId = listItemId[i];
        if (itemId > 0)
        {
          imageFileName = itemLoad._ItemStatus.GetItemData(itemId).ItemImage;
        }
      }
      listItemSelect[i].ItemId = itemId;
      listItemSelect[i].ItemIndex = i;
      // The path is the loader's ImagePath followed by the file name; Resources.Load yields null
      // when no sprite asset matches.
      listItemImage[i].sprite = Resources.Load<Sprite>(itemLoad.ImagePath + imageFileName);
    }
    //
    // Equips
    for (int i = 0; i < listEquipObject.Count; ++i)
    {
      string imageFileName = DUMMY_IMAGE_EQUIP;
      EquipItemInfo myItemInfo = null;
      if (listEquipId.Count > i)
      {
        myItemInfo = listEquipId[i];
        if (myItemInfo != null)
        {
          imageFileName = equipLoad._EquipStatus.GetItemData(myItemInfo.Id).EquipImage;
        }
      }
      listEquipSelect[i].ItemInfo = myItemInfo;
      listEquipSelect[i].ItemIndex = i;
      listEquipImage[i].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + imageFileName);
    }
  }
  
  // アイテム詳細の更新
  private void UpdateItemDescription(int itemId)
  {
    // A lookup that returns null, as can happen for the -1 sent by ResetSelectCursor, leaves the
    // placeholder name and effect text.
    ItemData itemData = itemLoad._ItemStatus.GetItemData(itemId);
    string itemName = "アイテム名";
    string itemText = "アイテム効果";
    if (itemData != null)
    {
      itemName = string.Format("{0}  <color={1}>売値 {2}</color>",
                               itemData.ItemName,
                               Lib.GetColorString(colorPrice),
                               itemData.ItemPrice);
      itemText = itemData.ItemComment1;
    }
    UpdateMessage(itemName + "\n" + itemText);
  }
  
  // 装備品詳細のステータス更新
  //  type  此の装備品の配置場所(スロット or アイテム欄）
  private void UpdateEquipDescription(int itemId, EquipSelect.Type type = EquipSelect.Type.ItemSlot)
  {
    EquipData eqData = equipLoad.GetEquipData(itemId);
    string equipName  = "装備品名 ";
    string equipType  = "種別";
    string equipText  = "説明";
    string equipPrice = string.Empty;
    int atk = 0;
    int def = 0;
    int mag = 0;
    int agi = 0;
    // いま装備している装備品のステータスを足し引きして表示したいからスロットを取得
    int atkSlot = 0;
    int defSlot = 0;
    int magSlot = 0;
    int agiSlot = 0;
    if (eqData != null)
    {
      equipName = eqData.EquipName;
      equipType = eqData.EquipComment1;
      equipText = eqData.EquipComment2;
      atk = eqData.EquipAtk;
      def = eqData.EquipDef;
      mag = eqData.EquipMag;
      agi = eqData.EquipAgi;
      // 足し引き基準の装備情報
      EquipItemInfo eqSlot = equipLoad.GetEquipSlotItem(equipLoad.GetEquipTypeByEquipItem(eqData.EquipID));
      // The comparison uses only the equipped piece of the same equipment type, and only for shop
      // slots. Otherwise the slot values stay 0 and the raw stats show.
      if (eqSlot != null
          && type == EquipSelect.Type.ItemSlot)
      {
        atkSlot = eqSlot.Atk;
        defSlot = eqSlot.Def;
        magSlot = eqSlot.Mag;
        // 装備品にはまだ「躰」ステータスが無いから
        agiSlot = eqSlot.EquipData.EquipAgi;
      }
      equipPrice = string.Format("<color={0}>売値 {1}</color>", Lib.GetColorString(colorPrice), eqData.EquipPrice);
    }
  
    // Each stat shows the difference from the equipped piece. For example, attack 12 against an
    // equipped 9 shows 3 in the plus colour, and against 15 shows -3 in the minus colour.
    UpdateMessage(string.Format("{0}  {7}\n{1}\n攻撃 {2}／防御 {3}／魔法 {4}／俊敏 {5}",
                               equipName,
                               equipType,
                               GetColorStringParameter(atk - atkSlot, type),
                               GetColorStringParameter(def - defSlot, type),
                               GetColorStringParameter(mag - magSlot, type),
                               GetColorStringParameter(agi - agiSlot, type), equipText, equipPrice));
  }
  
  // メッセージの更新
  private void UpdateMessage(string msg, bool isEffect = false)
  {
    // With the effect flag the text goes through NormalEvent's effect routine on the description
    // label; without it the label is set directly.
    if (isEffect)
    {
      NormalEvent.GetInstance().SetMessageWithEffect(msg, textItemDescription);
    }
    else
    {
      textItemDescription.text = msg;
    }
  }
  

  // 購入ボタンの活性状態
  private void EnableButton(bool isEnable)
  {
    // Sets both interactability and the label colour, so a disabled button also looks disabled.
    ShopButton_L.GetComponent<UnityEngine.UI.Button>().interactable = isEnable;
    ShopButton_LText.color = isEnable ? colorButtonTextNormal : colorButtonTextDisable;
  }
  
  // ステータス変化値のカラー付き文字列取得
  // plus  ステータス変化値
  // 変化値にプラスの色を付けて文字列にして返す
  private string GetColorStringParameter(int plus, EquipSelect.Type type)
  {
    // Zero uses the equal colour, positive values the plus colour and negative values the minus
    // colour. No explicit plus sign is added, so 3 renders as "3".
    string colorStr = (plus == 0 ? colorParamEqual
                       : (plus > 0 ? colorParamPlus : colorParamMinus));
    return string.Format("<color={0}>{1}</color>", colorStr, plus.ToString());
  }
  
  // Item clicked
  public void OnClickItem(GameObject gameObject, int itemId)
  {
    // カーソルを指定位置に表示させる
    cursorObject.transform.localPosition = gameObject.transform.localPosition;
    cursorObject.SetActive(true);
    // アイテム詳細表示更新
    UpdateItemDescription(itemId);
    // 此処のID を記録しておいて売却（入手）する時に選択した Index を記録消去
    itemSelect = gameObject.GetComponent<ItemSelect>();
    equipSelect = null;
    //
    // 所持金と価格の比較
    int itemPrice = itemLoad._ItemStatus.GetItemData(itemId).ItemPrice;
    // Buying is enabled only when gold covers the price. With 100 gold, a price of 120 disables
    // the button, while a price of 100 enables it.
    EnableButton(playerData.GoldCount >= itemPrice);
  }
  
  // Equip clicked
  public void OnClickEquip(GameObject gameObject, EquipItemInfo itemInfo)
  {
    // カーソルを指定位置に表示させる
    cursorObject.transform.localPosition = gameObject.transform.localPosition;
    cursorObject.SetActive(true);
    // 此処の ID を記録しておいて売却（入手）する時に選択した Index を記録消去
    equipSelect = gameObject.GetComponent<EquipSelect>();
    itemSelect = null;
    // アイテム詳細表示更新
    UpdateEquipDescription(equipSelect.ItemInfo.Id, equipSelect.SlotType);
    //
    // 所持金と価格の比較
    int equipPrice = equipLoad._EquipStatus.GetItemData(itemInfo.Id).EquipPrice;
    EnableButton(playerData.GoldCount >= equipPrice);
  }
  
  // アイテム購入
  public void OnClickBuyItem()
  {
    SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
    const string MSG_FULL = "所持品がいっぱいのようだ。\n先に何かを手放そう。";
    const string MSG_THANK = "毎度あり。";
    // An item selection takes priority over an equipment selection. If neither is set, the click
    // only plays the sound.
    if (itemSelect)
    {
      // アイテム入手数チェック
      if (!itemLoad.IsCanAddItem())
      {
        // Belongings are full
        UpdateMessage(MSG_FULL, true);
        // A full inventory stops the purchase before any gold is spent, and the selection is kept.
        return;
      }
      //
      itemLoad.AddItem(itemSelect.ItemId);
      // 所持金を減らして
      playerData.MinusGold(itemLoad._ItemStatus.GetItemData(itemSelect.ItemId).ItemPrice);
      // 売却品欄の品物は消去する
      listItemId[itemSelect.ItemIndex] = 0;
      listItemSelect[itemSelect.ItemIndex].ItemId = 0;
      //
      // 表示を更新
      UpdateItemList();
      ResetSelectCursor();
      //
      UpdateMessage(MSG_THANK, true);
    }
    else if (equipSelect)
    {
      // 装備品入手数チェック
      if (!equipLoad.IsCanAddItem())
      {
        // Belongings are full
        UpdateMessage(MSG_FULL, true);
        return;
      }
      //
      equipLoad.AddItem(equipSelect.ItemInfo);
      // 所持金を減らして
      playerData.MinusGold(equipLoad._EquipStatus.GetItemData(equipSelect.ItemInfo.Id).EquipPrice);
      // 売却品欄の品物は消去する
      listEquipId[equipSelect.ItemIndex] = null;
      listEquipSelect[equipSelect.ItemIndex].ItemInfo = null;
      //
      // 表示を更新
      UpdateItemList();
      ResetSelectCursor();
      //
      UpdateMessage(MSG_THANK, true);
    }
  }
}
