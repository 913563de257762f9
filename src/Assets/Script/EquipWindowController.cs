/*
 * Drives the equipment window: it maps named child objects into parallel lists, draws the six
 * equip slots followed by the inventory, and turns a clicked slot into a cursor position, a
 * stat-difference description and button states. The same two buttons act by mode: in normal mode
 * they equip, unequip or discard; in shop mode the main button sells; in blacksmith mode it spends
 * crystals to power up the item. Every action reads the EquipSelect stored by OnClickItem, so a
 * click must come first. After a change during battle, the window closes itself after a delay and
 * advances the turn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class EquipWindowController : MonoBehaviour {

	//--------------------------------------------------------
	//UIオブジェクト
	[SerializeField] private EquipLoad equipLoad;
	[SerializeField] private GameObject cursorObject;
	[SerializeField] private Text textItemDescription;
	[SerializeField] private UnityEngine.UI.Button buttonEquip;
	[SerializeField] private UnityEngine.UI.Button buttonDrop;
	[SerializeField] private Text textButtonEquip;
	[SerializeField] private Text textButtonDrop;
	[SerializeField] private Color colorPrice;

	//--------------------------------------------------------
	[SerializeField] private Button button;
	[SerializeField] private ItemWindowController itemWindowController;
	// 選択されたアイテムの情報
	private EquipSelect equipSelect;
	private BattleEvent battleEvent;
	private SoundManager soundManager;
	private PlayerData playerData;

	private const string DUMMY_IMAGE = "Equip000";			// スロットが空の時につけるダミー画像
	private const int MAX_EQUIP_SLOT_COUNT = 6;

	// パラメータ色設定
	[SerializeField] private string colorParamEqual = "white";
	[SerializeField] private string colorParamPlus = "#20ff20";
	[SerializeField] private string colorParamMinus = "#ff8080";

	// 武器種別が変更された時のメッセージ
	const string ChangeCardMessage = "\n武器タイプの変更により、所持カードがリセットされた。";

	/// <summary>
	/// Window mode. IsShop and IsBlacksmith share this one field, so setting either one to false
	/// returns to Normal even if the other mode was active.
	/// </summary>
	enum Type { 
		Normal,
		Shop,
		Blacksmith,
	}
	private Type type;
	public bool IsShop
	{
		get { return type == Type.Shop; }
		set { type = value ? Type.Shop : Type.Normal; }
	}
	public bool IsBlacksmith
	{
		get { return type == Type.Blacksmith; }
		set { type = value ? Type.Blacksmith : Type.Normal; }
	}

	[SerializeField]
	private Color colorBlackSmith = Color.green;
	[SerializeField]
	private int PriceCrystalForBlackSmith = 1;

    void Awake()
    {
        Initialize();
    }

    // Use this for initialization
    void Start () {
		ResetSelectCursor();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The singleton lookups run on every call, before the guard; the slot lists are filled only
	/// once, so a second call adds no duplicate entries.
	/// </summary>
	void Initialize()
	{
		battleEvent = BattleEvent.GetInstance();
		soundManager = SoundManager.GetInstance();
		playerData = PlayerData.GetInstance();

        // 初期化済みなら終了
        if (listItemImage.Count > 0)
        {
            return;
        }

		// アイテムの表示用の配列
		for (int i = 0; i <= 4; i++)
		{
			for (int j = 1; j <= 6; j++)
			{
				string name = string.Format("Equip{0}_{1}", j, i);
				Transform itemTransform = this.gameObject.transform.Find(name);
				if (itemTransform)
				{
					// オブジェクトとイメージの追加
					GameObject item = itemTransform.gameObject;
					listItemObject.Add(item);
					listItemImage.Add(item.GetComponent<Image>());
					// アイテムの選択後のコンポーネントを取得
					EquipSelect itemSelect = item.GetComponent<EquipSelect>();
					listItemSelect.Add(itemSelect);
					// 0：市販アイテム　1：持ち物アイテム
					if (i == 0)
					{
						itemSelect.SlotType = EquipSelect.Type.EquipSlot;
					}
					else
					{
						itemSelect.SlotType = EquipSelect.Type.ItemSlot;
					}
				}
			}
		}

		// カーソル選択を初期化
		ResetSelectCursor();
	}

	// アイテムの画面表示を更新
	private List<GameObject> listItemObject = new List<GameObject>();
	private List<Image> listItemImage = new List<Image>();
	private List<EquipSelect> listItemSelect = new List<EquipSelect>();
	/// <summary>
	/// The equip-slot index i is cast straight to EquipLoad.EquipType, so the first six list
	/// entries must follow that enum's order.
	/// </summary>
	public void UpdateItemList()
	{
		const int firstItemIndex = MAX_EQUIP_SLOT_COUNT;
		int fillIndex = 0;
		// 装備SLOT アイテム表示
		for (int i = 0; i < MAX_EQUIP_SLOT_COUNT; i++)
		{
			// An empty slot still gets a sprite, the placeholder image, so the cell is never left
			// blank.
			string textureName = DUMMY_IMAGE;

			EquipItemInfo item = equipLoad.GetEquipSlotItem((EquipLoad.EquipType)i);
			if (item != null)
			{
				textureName = equipLoad._EquipStatus.GetItemData(item.Id).EquipImage;
			}
			listItemSelect[i].ItemInfo = item;
			// スロットリストを更新
			listItemSelect[i].ItemIndex = i;
			// アイテム画像を更新
			listItemImage[i].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + textureName);
		}

		// ドロップ＆プレゼント アイテム表示
		int maxItemCount = equipLoad.MaxItemCount;
		// List position and ItemIndex differ here: list entry 8 holds ListItem[2] with ItemIndex
		// 2, which DropItem and EquipItem later use as the inventory index.
		for (int i = 0; i < maxItemCount; i++)
		{
			fillIndex = i + firstItemIndex;
			string textureName = DUMMY_IMAGE;

			EquipItemInfo item = null;
			// Positions past the end of the inventory get null ItemInfo and the placeholder
			// sprite.
			if(equipLoad.ListItem.Count > i)
			{
				item = equipLoad.ListItem[i];
				EquipData data = equipLoad._EquipStatus.GetItemData(item.Id);
				if (data != null)
				{
					textureName = data.EquipImage;
				}
				else
				{
               		Debug.LogError("Invalidate EquipID:" + item);
				}
			}
			listItemSelect[fillIndex].ItemInfo = item;
			// スロットリストを更新
			listItemSelect[fillIndex].ItemIndex = i;
			// アイテム画像を更新
			listItemImage[fillIndex].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + textureName);
		}
	}

	// カーソルの選択を解除
	public void ResetSelectCursor(bool isResetDescription = true)
	{
		cursorObject.SetActive(false);
		equipSelect = null;
		if (isResetDescription)
		{
			UpdateItemDescription();
		}
		// With nothing selected the main button is off; the drop button stays on only in
		// blacksmith mode, where it reads "やめる" and leaves the smith.
		EnableButton(false, IsBlacksmith ? true : false);
		SetButtonText(false);
	}

	/// <summary>
	/// ボタンの有効/無効
	/// </summary>
	/// <param name="isEnableEquip"></param>
	/// <param name="isEnableDrop"></param>
	private void EnableButton(bool isEnableEquip, bool isEnableDrop)
	{
		buttonEquip.interactable = isEnableEquip;
		buttonDrop.interactable = isEnableDrop;
		textButtonEquip.color = isEnableEquip ? button.colorButtonTextEnable : button.colorButtonTextDisable;
		textButtonDrop.color = isEnableDrop ? button.colorButtonTextEnable : button.colorButtonTextDisable;
	}

	// アイテムクリック時の処理
	public void OnClickItem(GameObject gameObject, EquipItemInfo itemInfo)
	{
		//カーソル位置を更新
		cursorObject.transform.localPosition = gameObject.transform.localPosition;
		cursorObject.SetActive(true);
		equipSelect = gameObject.GetComponent<EquipSelect>();
		// ボタンテキストを変更
		UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);

		// ボタンの有効無効を設定
		bool equip = false;
		bool trash = false;
		// In an equip slot the main button means unequip, allowed only when isRemoveEquip says so,
		// and discard needs an occupied slot; in the inventory, equip depends on isCanEquipItem
		// and discard is always allowed.
		switch (equipSelect.SlotType)
		{
			case EquipSelect.Type.EquipSlot:
				equip = equipLoad.isRemoveEquip((EquipLoad.EquipType)equipSelect.ItemIndex);
				trash = !equipLoad.isEmptyEquipSlot((EquipLoad.EquipType)equipSelect.ItemIndex);
				break;
			case EquipSelect.Type.ItemSlot:
				equip = equipLoad.isCanEquipItem(itemInfo.Id);
				trash = true;
				break;
		}
		// The mode checks run after the slot checks and override them: in shop mode selling is
		// always enabled.
		if (IsShop)
		{
			equip = true;
		}
		if (IsBlacksmith)
		{
			// Powering up needs a selected item that can still be upgraded and enough crystals for
			// GetPriceBlackSmith.
			equip = equipSelect.ItemInfo == null ? false : equipSelect.ItemInfo.IsCanPowerUp() && playerData.CristalCount >= GetPriceBlackSmith();
			trash = true;
		}
		EnableButton(equip, trash);
		SetButtonText(equipSelect.SlotType == EquipSelect.Type.EquipSlot);
	}

	/// <summary>
	/// アイテム説明を表示
	/// </summary>
	/// <param name="itemInfo"></param>
	/// <param name="type"></param>
	private void UpdateItemDescription(EquipItemInfo itemInfo = null, EquipSelect.Type type = EquipSelect.Type.ItemSlot)
	{
		string nameEquip = "装備品名 ", commentType = "種別", commentExplain = "説明", price = string.Empty;
		int addAtkEquip = 0, addDefEquip = 0, addMagEquip = 0, addAgiEquip = 0;
		int atkEquip = 0, defEquip = 0, magEquip = 0, agiEquip = 0;
		if (itemInfo != null)
		{
			nameEquip = itemInfo.Name;
			commentType = itemInfo.EquipData.EquipComment1;
			commentExplain = itemInfo.EquipData.EquipComment2;
			//装備品攻撃力取得
			addAtkEquip = itemInfo.Atk;
			addDefEquip = itemInfo.Def;
			addMagEquip = itemInfo.Mag;
			addAgiEquip = itemInfo.EquipData.EquipAgi;
			//今つけている装備品攻撃力取得
			EquipItemInfo equippedItem = equipLoad.GetEquipSlotItem(equipLoad.GetEquipTypeByEquipItem(itemInfo.Id));
			// Stats are shown as a difference from the item already in the slot this one would
			// fill, and only for inventory items; for example an inventory sword with Atk 12
			// against an equipped Atk 8 shows 4 in the plus color.
			if (equippedItem != null && type == EquipSelect.Type.ItemSlot)
			{
				atkEquip = equippedItem.Atk;
				defEquip = equippedItem.Def;
				magEquip = equippedItem.Mag;
				agiEquip = equippedItem.EquipData.EquipAgi;
			}

			//情報マスにゴールドもつける
			if (IsShop)
			{
				price = string.Format("<color={0}>売値 {1}</color>", Lib.GetColorString(colorPrice), itemInfo.EquipData.SellPrice);
			}
			if (IsBlacksmith)
			{
				string message = "強化不可";
				if (itemInfo.IsCanPowerUp())
				{
					message = string.Format("費用 魔石{0}個", GetPriceBlackSmith());
				}
				price = Lib.GetStringWithColorTag(message, colorPrice);
			}
		}
		string format = string.Empty;
        // Each format leaves out one argument: Normal has no price {7}, Shop has no explanation
        // {6}, Blacksmith has no type comment {1}. string.Format ignores arguments that are never
        // referenced.
        switch (this.type)
        {
            case Type.Normal:
				format = "{0} {1}\n攻撃 {2}／防御 {3}／魔法 {4}／俊敏 {5}\n{6}\n";
				break;
			case Type.Shop:
				format = "{0}  {7}\n{1}\n攻撃 {2}／防御 {3}／魔法 {4}／俊敏 {5}";
				break;
			case Type.Blacksmith:
				format = "{0} {7}\n攻撃 {2}／防御 {3}／魔法 {4}／俊敏 {5}\n{6}\n";
                break;
        }
		textItemDescription.text = string.Format(format,
			nameEquip, commentType, GetColorStringParameter(addAtkEquip - atkEquip, type), GetColorStringParameter(addDefEquip - defEquip, type), GetColorStringParameter(addMagEquip - magEquip, type), GetColorStringParameter(addAgiEquip - agiEquip, type), commentExplain, price);
	}
	/// <summary>
	/// パラメータ差分の色付け
	/// </summary>
	/// <param name="plus"></param>
	/// <param name="type"></param>
	/// <returns></returns>
	private string GetColorStringParameter(int plus, EquipSelect.Type type)
	{
		// Equipped items show their own values, so they always use the neutral color.
		string color = plus == 0 ? colorParamEqual : plus > 0 ? colorParamPlus : colorParamMinus;
		if (type == EquipSelect.Type.EquipSlot)
		{
			color = colorParamEqual;
		}
		return string.Format("<color={0}>{1}</color>", color, plus.ToString());
	}

	// ドロップ確認時に前のアイテムステータスウィンドウ表示
	public void CancelDropItem()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);
	}

	// アイテムを捨てる
	public void DropItem()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		// The item is read first because ResetSelectCursor below clears equipSelect.
		EquipItemInfo item = equipSelect.ItemInfo;
		bool isCancelWeapon = false;
		// 装備スロットは装備を外す
		switch (equipSelect.SlotType)
		{
			case EquipSelect.Type.EquipSlot:
				// 装備を外す
				equipLoad.RemoveEquipSlotItem(
					(EquipLoad.EquipType)equipSelect.ItemIndex,
					false,
					true);
				// 両手を持ちかえたらリセット！
				if ((EquipLoad.EquipType)equipSelect.ItemIndex == EquipLoad.EquipType.Weapon)
				{
					isCancelWeapon = true;
				}
				break;
			case EquipSelect.Type.ItemSlot:
				// アイテムを捨てる
				equipLoad.DropItem(equipSelect.ItemIndex);
				break;
		}
		// ステータス画面変更
		PlayerStatus.GetInstance().ChangeParamByEquip();
		// Stats, list and cursor are refreshed first; ResetSelectCursor rewrites the description,
		// so ShowMessage must come after it.
		UpdateItemList();
		ResetSelectCursor();
		string cardResetMessage = string.Empty;
		if(isCancelWeapon)
		{
            CardManager.GetInstance().ResetCardAll();
			cardResetMessage = ChangeCardMessage;
		}
		// アイテム使用メッセージ
		ShowMessage(string.Format("{0}を捨てた。{1}", item.Name, cardResetMessage));

        if (battleEvent.IsInBattle)
        {
			StartCloseWindowInBattle();
        }
	}

	// 持ち物タブをクリックしたら装備情報と同じにする
	public void OnClickItemTab()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		//何か選択されていたら選択情報表示
		if (equipSelect)
		{
			UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);
			return;
		}
		//何も選ばれていなかったら選択してろ
		ResetSelectCursor();
	}

	// 装備ボタンクリック
	public void OnClickEquip()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		if (equipSelect == null)
		{
			return;
		}
		//売る場合はここで終わらせる
		if (IsShop)
		{
			// 売却処理
			SellItem();
			return;
		}
		if(IsBlacksmith)
        {
			PowerUpItem();
			return;
        }

		// These values are captured before any change because equipSelect is cleared by
		// ResetSelectCursor further down.
		EquipItemInfo item = equipSelect.ItemInfo;
		int index = equipSelect.ItemIndex;
		EquipLoad.EquipType slotType = (EquipLoad.EquipType)equipSelect.ItemIndex;
		EquipData data = item.EquipData;
        string message = string.Empty;
		bool isCancelWeapon = false;
		// 装備スロットは装備を外す
		switch (equipSelect.SlotType)
		{
			case EquipSelect.Type.EquipSlot:
				// 装備を外す
				equipLoad.RemoveEquipSlotItem(slotType, true, false);
				// アイテム使用メッセージ
				message = "{0}を外した。";
				// 両手を持ちかえたらリセット！
				if (slotType == EquipLoad.EquipType.Weapon)
				{
					isCancelWeapon = true;
				}
				break;
			case EquipSelect.Type.ItemSlot:
				// 装備可能なら
				isCancelWeapon = equipLoad.EquipItem(index);
				message = "{0}を装備した。";
				break;
		}
		// ステータス画面変更
		PlayerStatus.GetInstance().ChangeParamByEquip();
		UpdateItemList();
		ResetSelectCursor();
        if (isCancelWeapon)
        {
            CardManager.GetInstance().ResetCardAll();
			message += ChangeCardMessage;
        }
        // アイテム使用メッセージ
        ShowMessage(string.Format(message, data.EquipName));

        if (battleEvent.IsInBattle)
        {
			StartCloseWindowInBattle();
        }
	}

	/// <summary>
	/// ボタンの表示テキスト変更
	/// </summary>
	/// <param name="isModeEquipSlot"></param>
	public void SetButtonText(bool isModeEquipSlot)
	{
		string txtEquip = string.Empty;
		string txtDrop = string.Empty;
		switch (type)
        {
            case Type.Normal:
				txtEquip =  isModeEquipSlot ? "外す" : "装備";
				txtDrop = "捨てる";
                break;
            case Type.Shop:
				txtEquip = "売る";
				txtDrop = "やめる";
				break;
			case Type.Blacksmith:
				txtEquip = "渡す";
				txtDrop = "やめる";
				break;
        }
		textButtonEquip.text = txtEquip;
		textButtonDrop.text = txtDrop;
	}
	// ドロップ・捨てるボタンクリック
	public void OnClickDropButton()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		switch(type)
        {
            // Normal mode asks for a final confirmation before discarding; shop and blacksmith
            // modes use ItemButtonClick, the call the battle auto-close also uses.
            case Type.Normal:
				button.EquipFinalConfirm();
                break;
            case Type.Shop:
            case Type.Blacksmith:
				button.ItemButtonClick();
                break;
        }
	}

	// アイテム売却
	private void SellItem()
	{
		// Gold is added before DropItem clears the selection. SellPrice is EquipPrice / 5 with
		// integer division, so 99 gives 19. The thank-you message then replaces DropItem's discard
		// message.
		PlayerData.GetInstance().AddGold(equipSelect.ItemInfo.EquipData.SellPrice);
		DropItem();
		//毎度メッセージ
		ShowMessage("毎度あり。");
	}

	/// <summary>
	/// メッセージ表示
	/// </summary>
	/// <param name="message"></param>
	private void ShowMessage(string message)
	{
		textItemDescription.text = message;
	}

	/// <summary>
	/// バトル中はウインドウを自動で閉じてターンを進める
	/// </summary>
	public void StartCloseWindowInBattle()
    {
		StartCoroutine(CloseWindowAndAddTurn());
    }
    private IEnumerator CloseWindowAndAddTurn()
    {
		// Input is disabled for the whole delay so nothing can be clicked before the window closes
		// and one turn is added.
		button._NormalEvent.DisableInput();
		yield return new WaitForSeconds(itemWindowController.intervalCloseWindowInBattle);
		button.ItemButtonClick();
		battleEvent.AddTurn(1);
	}

	private void PowerUpItem()
    {
		PlayerData player = PlayerData.GetInstance();

		int price = GetPriceBlackSmith();
		// Cost is checked again because the crystal count may have changed since the button was
		// enabled.
		if (player.CristalCount < price)
		{
			return;
		}

		// The name is read before PowerUp so the message shows the name from before the upgrade.
		string name = equipSelect.ItemInfo.Name;
		equipSelect.ItemInfo.PowerUp();
		// The upgrade is saved before the crystals are deducted.
		equipLoad.Save(false);

		player.MinusCrystal(price);

		string message = "鍛冶屋のサイクロプス\n「ほらよ。武具を強化してやったぞ」\n";
		// An item with PlusAtk 0 shows "0" instead of PlusNumber.
		string plusString = equipSelect.ItemInfo.PlusAtk == 0 ? "0" : equipSelect.ItemInfo.PlusNumber;
		string status = string.Format("{0}は{1}に強化された！", name, plusString);
		battleEvent._NormalEvent.SetMessage(message + Lib.GetStringWithColorTag(status, colorBlackSmith));
		button.ItemButtonClick();
		soundManager.PlaySE(SoundManager.SE.BlackSmith);
		button.EnableButton(button.RandomButton_L, false);
		//情報を変更して表示
		PlayerStatus.GetInstance().ChangeParamByEquip();
		PlayerStatus.GetInstance().ShowStatus(false);
	}

	/// <summary>
	/// Returns 0 when nothing is selected; otherwise rarity times PriceCrystalForBlackSmith, so
	/// rarity 4 costs 4 at the default rate.
	/// </summary>
	private int GetPriceBlackSmith()
    {
		if(equipSelect == null)
        {
			return 0;
        }
		return equipSelect.ItemInfo.EquipData.EquipRare * PriceCrystalForBlackSmith;
    }
}
