/*
 * Keeps the player's owned equipment (a bag capped at maxItemCount) and the six equipped slots,
 * stores both as comma-separated "id:plusAtk" strings in the aliased PlayerPrefs store, and rolls
 * random items to show in the treasure chest. Awake calls Load, so both lists are filled before
 * any Start method in the scene runs. Every change to the bag made through AddItem, DropItem or
 * ReplaceItem calls Save at once, but setting a slot directly does not save. EquipItem moves an
 * item between the bag and a slot by putting the old slot item back into the same bag index. The
 * battle helpers read attributes and resistances from the equipped slots only.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;



// 装備ロード用
public class EquipLoad : MonoBehaviour
{
	// 装備の種類
	public enum EquipType
	{
		/// <summary>
		/// The values are used as indices into listEquip, so their order fixes where each slot is
		/// stored and in what order it is saved.
		/// </summary>
		Weapon = 0,
		Shield,
		Armor,
		Helm,
		AccessoryA,
		AccessoryB,
		/// <summary>
		/// Max equals the slot count (6) and sizes listEquip; GetEquipTypeByEquipItem also returns
		/// it to mean "no slot", which callers treat as failure.
		/// </summary>
		Max,
	}

	/// <summary>
	/// Used by Load only when no equipped-slot string is stored. Its six entries map one to one
	/// onto the slots: the weapon gets id 131, and each 0 becomes null, an empty slot.
	/// </summary>
	[SerializeField]
	private string DefaultEquipItems = "131,0,0,0,0,0";

	/// <summary>
	/// The storage keys for the bag and for the equipped slots; Backup and Restore append
	/// BACKUP_SUFFIX to them to get the snapshot keys.
	/// </summary>
	private const string KEY_ITEM_DATALIST = "EquipLoad.DataList";
	private const string KEY_ITEM_EQUIP_LIST = "EquipLoad.EquipList";
	private const string BACKUP_SUFFIX = "Backup";

	/// <summary>
	/// Source of every EquipData lookup by id and of the full equipment list used for the random
	/// rolls.
	/// </summary>
	public EquipStatus _EquipStatus;
	/// <summary>
	/// The item currently shown in the chest. The Show methods replace it, and GetItem adds it to
	/// the bag.
	/// </summary>
	public EquipItemInfo _EquipItemInfo;

	/// <summary>
	/// Resources folder prefix; the item's EquipImage name is appended to it to load the chest
	/// sprite.
	/// </summary>
	private string imagePath = "Images/Equip/";

	/// <summary>
	/// Upper limit on the bag size, checked by IsCanAddItem and used by GetCountEmptySlot.
	/// </summary>
	[SerializeField]
	private int maxItemCount = 24;

	// アイテムリスト
	private List<EquipItemInfo> listItem = new List<EquipItemInfo>();
    /// <summary>
    /// Equipped items, one entry per EquipType below Max; null marks an empty slot.
    /// </summary>
    private EquipItemInfo[] listEquip = new EquipItemInfo[(int)EquipType.Max];

	/// <summary>
	/// 装備品チェスト
	/// </summary>
	public GameObject Equip; // アイテム

	/// <summary>
	/// Gives the rarity level of each stage, which decides which items a chest can roll.
	/// </summary>
	[SerializeField]
	private StageDataStatus stageDataStatus;	// ステージ情報

	/// <summary>
	/// 装備イメージパス
	/// </summary>
	public string ImagePath
	{
		get { return imagePath; }
	}

	/// <summary>
	/// 最大所持装備品数
	/// </summary>
	public int MaxItemCount
	{
		get { return maxItemCount; }
	}

	/// <summary>
	/// 所持装備品リスト
	/// </summary>
	public List<EquipItemInfo> ListItem
	{
		get { return listItem; }
	}

	public EquipItemInfo[] ListEquip {
		get { return listEquip; }
	}

	//////////////////////////////////////////////
	//
	//  ドロップ装備チェスト
	//
	//////////////////////////////////////////////

	/// <summary>
	/// アイテムチェストに展開
	/// </summary>
	/// <param name="stageId">ステージ番号</param>
	public void ShowEquip( int stageId ){

		// Fallback when the stage has no item at its rarity: the chest then shows a
		// default-constructed EquipData.
		EquipData choiceEquipData = new EquipData();

		List<EquipData> list = CreateTreasureItemList(stageId);

		int cnt = list.Count;
		int roll = 0;

		if( cnt > 0 ){
			// Random.Range with int arguments excludes the upper bound, so roll always stays a
			// valid index from 0 to cnt-1.
			roll = Random.Range(0, cnt);
			choiceEquipData = list[roll];
		}
		
		_EquipItemInfo = new EquipItemInfo(choiceEquipData, 0);
		_EquipItemInfo.SetInitPlusAtk();

		ShowItemImage();
		
		Debug.Log( choiceEquipData.EquipID + ","
		          + choiceEquipData.EquipImage );
	}

	/// <summary>
	/// アイテム画像設定
	/// </summary>
	private void ShowItemImage() {
		// 装備品設定
		Equip.GetComponent<Image> ().sprite = Resources.Load<Sprite> (imagePath + _EquipItemInfo.EquipData.EquipImage);
	}


	//////////////////////////////////////////////
	//
	//  ゲットしたアイテムをチェストに表示
	//
	//////////////////////////////////////////////

	/// <summary>
	/// 取得装備情報をチェストに展開
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public void ShowItemForBattleEnd( int itemId ){
		
		// The item id comes from outside, and no rarity roll is made; the item is built and
		// displayed the same way as in ShowEquip.
		EquipData itemData = _EquipStatus.GetItemData(itemId);

		_EquipItemInfo = new EquipItemInfo(itemData, 0);
		_EquipItemInfo.SetInitPlusAtk();

		ShowItemImage();
	}


	/// <summary>
	/// 所持装備データ読み込み
	/// </summary>
	void Awake () {
		// 所持装備リスト読み込み
		Load();
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// 保有可能か判定する
	/// </summary>
	/// <returns><c>true</c>, if can add bag was ised, <c>false</c> otherwise.</returns>
	public bool IsCanAddItem() {
		// Example: with the default cap of 24, a bag holding 23 items can take one more, and a bag
		// holding 24 cannot.
		return listItem.Count < maxItemCount;
	}

	/// <summary>
	/// 指定アイテムを保有リストへ追加
	/// </summary>
	/// <param name="equipItemInfo">Equip item info.</param>
	public bool AddItem(EquipItemInfo equipItemInfo) {
		bool isAdded = false;

		// When the bag is full nothing is added and nothing is saved, and the caller gets false.
		if ( IsCanAddItem() ) {
			listItem.Add(equipItemInfo);
			isAdded = true;
			Save();
		}

		return isAdded;
	}

	/// <summary>
	/// 装備品をゲット
	/// </summary>
	public void GetItem(){
		// The bool from AddItem is dropped, so the caller must check IsCanAddItem first to learn
		// whether the chest item was kept.
		AddItem( _EquipItemInfo );
	}

	/// <summary>
	/// 装備品を捨てる
	/// </summary>
	/// <param name="index">Index.</param>
	public void DropItem( int index ){
		// The index must be inside the bag; items after it shift down by one.
		listItem.RemoveAt(index);
		Save();
	}

	/// <summary>
	/// index の装備を置き換える
	/// </summary>
	/// <param name="index"></param>
	/// <param name="equipItemInfo"></param>
	public void ReplaceItem( int index, EquipItemInfo equipItemInfo ){
		// A null replacement removes the entry instead of storing a null. EquipItem relies on
		// this: when the slot it filled was empty, the bag gets shorter by one.
		if (equipItemInfo == null) {
			listItem.RemoveAt(index);
		} else {
			listItem [index] = equipItemInfo;
		}
		Save();
	}

	/// <summary>
	/// 装備品情報の取得
	/// </summary> 
	/// <returns>装備品情報</returns>
	/// <param name="equipId">装備品ID</param>
	public EquipData GetEquipData( int equipId ) {
		return _EquipStatus.GetItemData(equipId);
	}

	/// <summary>
	/// 所持装備品をセーブ
	/// </summary>
	public void Save(bool isFlush = false) {
		// Writes both lists on every call. Slots are written with "0:0" for null, so the equipped
		// string always has six entries.
		PlayerPrefs.SetString(KEY_ITEM_DATALIST, GetStringEquipItemInfoList(listItem));
		PlayerPrefs.SetString(KEY_ITEM_EQUIP_LIST, GetStringEquipItemInfoList(new List<EquipItemInfo>(listEquip)));

		// Without isFlush the values are only set in the store; PlayerPrefs.Save, which writes
		// them to disk, is called only when isFlush is true.
		if (isFlush) {
			PlayerPrefs.Save ();
			Debug.Log ("EquipLoad.Save: isFlush = " + isFlush);
		}
	}

	/// <summary>
	/// バックアップする.
	/// </summary>
	public void Backup() {
		// A snapshot is taken only while the backup key is empty, so calling Backup again before
		// Restore keeps the first snapshot.
		string result = PlayerPrefs.GetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
		if (result.Length == 0) {
			PlayerPrefs.SetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX, GetStringEquipItemInfoList(listItem));
			PlayerPrefs.SetString (KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX, GetStringEquipItemInfoList (new List<EquipItemInfo> (listEquip)));
		}
	}

	/// <summary>
	/// リストアする.
	/// </summary>
	public void Restore() {
		// When the aliased store has no backup key, the backup strings are read from Unity's
		// built-in PlayerPrefs; otherwise they are read from the aliased store.
		if (! PlayerPrefs.HasKey (KEY_ITEM_DATALIST + BACKUP_SUFFIX)) {
			PlayerPrefs.SetString (KEY_ITEM_DATALIST, UnityEngine.PlayerPrefs.GetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX));
			PlayerPrefs.SetString (KEY_ITEM_EQUIP_LIST, UnityEngine.PlayerPrefs.GetString (KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX));
		} else {
			PlayerPrefs.SetString (KEY_ITEM_DATALIST, PlayerPrefs.GetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX));
			PlayerPrefs.SetString (KEY_ITEM_EQUIP_LIST, PlayerPrefs.GetString (KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX));
		}
		// Clearing the backups lets the next Backup call take a fresh snapshot. The in-memory
		// lists are left as they are until Load parses the restored strings.
		PlayerPrefs.SetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
		PlayerPrefs.SetString (KEY_ITEM_EQUIP_LIST + BACKUP_SUFFIX, string.Empty);
	}

	/// <summary>
	/// チュートリアル用の初期装備をセットする。
	/// </summary>
	public void SetTutorialEquip() {
		// The bag becomes the single item 131 with plusAtk 0, and all slots are emptied before
		// saving.
		SetEquipItemInfoListByString (listItem, "131");
		for (int i = 0, max = (int)EquipType.Max; i < max; i++) {
			listEquip [i] = null;
		}
        Save();
	}

	/// <summary>
	/// 装備アイテムのリストから文字列を取得する。
	/// </summary>
	/// <returns>The string equip item info list.</returns>
	/// <param name="list">List.</param>
	public string GetStringEquipItemInfoList(List<EquipItemInfo> list) {
		// Example: a bag holding item 131 with PlusAtk 2 followed by a null entry gives
		// "131:2,0:0"; an empty list gives an empty string.
		string result = string.Empty;
		foreach (EquipItemInfo itemInfo in list) {
			if (result.Length > 0) {
				result += ",";
			}
			result += itemInfo == null ? "0:0" : string.Format ("{0}:{1}", itemInfo.Id, itemInfo.PlusAtk);
		}

		return result;
	}

	/// <summary>
	/// 文字列から装備アイテムのリストを取得する。
	/// </summary>
	/// <param name="list"> List. </param>
	/// <param name="data"> Data.</param>
	private void SetEquipItemInfoListByString (List<EquipItemInfo> list, string data) {
		// The target list is cleared first, so it ends up holding only what the string describes.
		// int.Parse throws on a part that is not numeric.
		list.Clear();
		string[] dataList = data.Split (new char[]{ ',' });
		foreach (string d in dataList) {
			// An empty string splits into one empty part, which is skipped here, so empty data
			// gives an empty list.
			if (d.Length > 0) {
				string[] param = d.Split (new char[]{ ':' });
				if (param.Length > 0) {
					int equipId = int.Parse(param[0]);

					int plusAtk = 0;
					// A part with no colon, such as "131" in the tutorial data, gets plusAtk 0.
					if (param.Length > 1) {
						plusAtk = int.Parse(param[1]);
					}

					// Id 0 is kept as a null entry. This keeps slot positions in the equipped
					// string, and in the bag it stores a null item.
					list.Add(
						equipId == 0 ? null : new EquipItemInfo(GetEquipData(equipId), plusAtk)
					);
				}
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Load() {
		string data;
		List<EquipItemInfo> listSlotEquipItemInfo = new List<EquipItemInfo> ();
		bool isNewData = false;

		// 所持装備品リスト読み込み
		if (! PlayerPrefs.HasKey(KEY_ITEM_DATALIST)) {
			// When the aliased store lacks the bag key, both strings are read from Unity's
			// built-in PlayerPrefs instead; isNewData then makes Save copy them into the aliased
			// store.
			data = UnityEngine.PlayerPrefs.GetString (KEY_ITEM_DATALIST, string.Empty);
			SetEquipItemInfoListByString (listItem, data);

			data = UnityEngine.PlayerPrefs.GetString (KEY_ITEM_EQUIP_LIST, DefaultEquipItems);
			SetEquipItemInfoListByString (listSlotEquipItemInfo, data);

			isNewData = true;
		} else {
			// A missing equipped-slot key falls back to DefaultEquipItems, giving the starting
			// weapon.
			data = PlayerPrefs.GetString (KEY_ITEM_DATALIST, string.Empty);
			SetEquipItemInfoListByString (listItem, data);

			data = PlayerPrefs.GetString (KEY_ITEM_EQUIP_LIST, DefaultEquipItems);
			SetEquipItemInfoListByString (listSlotEquipItemInfo, data);
		}

		int max = (int)EquipType.Max;
		// An empty slot list leaves every slot null. A non-empty one is copied entry by entry, so
		// it needs at least six entries.
		if (listSlotEquipItemInfo.Count == 0) {
			for (int i = 0; i < max; i++) {
				listEquip [i] = null;
			}
		} else {
			for (int i = 0; i < max; i++) {
				listEquip [i] = listSlotEquipItemInfo [i];
			}
		}

		// Only the fallback path saves, so a normal load never writes back.
		if (isNewData) {
			Save();
		}
	}

	/// <summary>
	/// テスト用にランダム装備を追加する。
	/// </summary>
	/// <returns>The random item for test.</returns>
	private IEnumerator AddRandomEquipForTest() {
		// The loop waits until _EquipStatus has loaded its list, because rolling against an empty
		// list would leave no index to pick.
		yield return new WaitUntil( ()=> {
			return _EquipStatus.listEquip.Count > 0;
		});

		// Makes maxItemCount attempts, but AddItem refuses once the bag is full. Each accepted
		// item saves on its own.
		for (int index = 0; index < maxItemCount; index++) {
			int roll = Random.Range (0, _EquipStatus.listEquip.Count);
			AddItem(new EquipItemInfo(_EquipStatus.listEquip[roll], 0));
		}
	}

	//////////////////////////////////////////////////////////////
	// 装備スロット関連

	/// <summary>
	/// 指定したスロット番号の装備品を取得する。
	/// </summary>
	/// <param name="type">スロット番号.</param>
	public EquipItemInfo GetEquipSlotItem(EquipType type) {
		// Returns null for an empty slot. Passing Max would index past the end of the array.
		return listEquip[(int)type];
	}

	/// <summary>
	/// 指定したスロット番号の装備品情報を取得する。
	/// </summary>
	/// <param name="type">スロット番号.</param>
	public EquipItemInfo GetEquipDataSlotItem(EquipType type) {
		return GetEquipSlotItem(type);
	}

	/// <summary>
	/// 指定したスロット番号に装備品をセットする。
	/// </summary>
	/// <param name="type"> スロット番号. </param>
	/// <param name="equipItemInfo"> 装備アイテム. </param>
	public void SetEquipSlotItem(EquipType type, EquipItemInfo equipItemInfo) {
		// Only sets the slot; nothing is saved here.
		listEquip[(int)type] = equipItemInfo;
	}

	/// <summary>
	/// アイテムの空きスロットの数を取得する。
	/// </summary>
	/// <returns>The count empty slot.</returns>
	public int GetCountEmptySlot(){
		// Example: a cap of 24 with 20 items owned gives 4.
		return MaxItemCount - ListItem.Count;
	}

	/// <summary>
	/// 装備が解除できるかどうかを返す。
	/// </summary>
	/// <param name="type">スロット番号.</param>
	public bool isRemoveEquip(EquipType type) {
		// Unequipping needs a filled slot and a free bag space to receive the item.
		if (isEmptyEquipSlot(type)) {
			return false;
		}

		return (GetCountEmptySlot() >= 1);
	}

	/// <summary>
	/// 指定した装備スロットの解除。
	/// </summary>
	/// <param name="type">スロット番号.</param>
	/// <param name="isAdd">アイテムをストック欄に移すか.</param>
	public EquipItemInfo RemoveEquipSlotItem(EquipType type, bool isAdd = false, bool isForceRemove = false)
	{
		// isForceRemove skips the space check. EquipItem uses it because it then places the
		// removed item itself.
		if (!isForceRemove && !isRemoveEquip(type)) {
			return null;
		}

		EquipItemInfo result = GetEquipSlotItem(type);
		SetEquipSlotItem (type, null);

		// With isAdd the item is appended to the bag, which AddItem refuses if the bag is full.
		// The slot is cleared either way and the item is still returned.
		if (isAdd) {
			AddItem (result);
		}
			
		return result;
	}

	/// <summary>
	/// 指定したスロットのアイテムが空かどうか返す。
	/// </summary>
	/// <param name="type">スロット番号.</param>
	public bool isEmptyEquipSlot(EquipType type) {
		return (GetEquipSlotItem (type) == null);
	}

	/// <summary>
	/// 指定したアイテムが装備可能かどうか.
	/// </summary>
	/// <returns><c>true</c>, if equip item was caned, <c>false</c> otherwise.</returns>
	/// <param name="equipId">Equip identifier.</param>
	public bool isCanEquipItem(int equipId) {
		// 盾、武器装備の場合
        if ( isTwoHandedWeapon(equipId) ) {
			// 現在盾、武器に装備品が装備されているかチェック
			if ( !isEmptyEquipSlot(EquipType.Weapon) && !isEmptyEquipSlot(EquipType.Shield) ) {
				// 所持アイテムにスペースがない場合は装備できない
				if (GetCountEmptySlot () < 1) {
					// This is the only refusal. Equipping a two-handed weapon while both weapon
					// and shield are worn sends two items back to the bag, which needs one extra
					// free space.
					return false;
				}
			}
		}

		// Every other case returns true: one-handed items and shields swap one for one with the
		// bag entry they come from.
		return true;
	}

	/// <summary>
	/// 指定したインデックスの装備品IDを取得する
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public EquipItemInfo GetEquipDataBySlotIndex(int index) {
		// Returns the bag entry at that index, which may be null if parsed data held an id of 0.
		return listItem [index];
	}

	/// <summary>
	/// 指定したインデックスの装備品を装備する。
	/// </summary>
	/// <param name="index">Index.</param>
	public bool EquipItem(int index) {
		EquipItemInfo equipItemInfo = GetEquipDataBySlotIndex (index);
		if (equipItemInfo == null || equipItemInfo.EquipData == null) {
			return false;
		}

		EquipData equipData = equipItemInfo.EquipData;

		// Unknown or missing data gives Max, and the method stops before anything is changed.
		EquipType type = GetEquipTypeByEquipItem (equipData.EquipID);
		if (type == EquipType.Max) {
			return false;
		}

		int equipId = equipData.EquipID;

		EquipItemInfo checkWeapon	= GetEquipSlotItem (EquipType.Weapon);
		// An empty weapon slot gives id 0. isTwoHandedWeapon returns false for it because no data
		// is found.
		int checkEquipId = (checkWeapon == null) ? 0 : checkWeapon.Id;

		EquipData checkWeaponData = (checkWeapon == null) ? null : checkWeapon.EquipData;
		EquipItemInfo checkEquipItemInfo = GetEquipSlotItem (type);

		bool isChangeWeapon = false;

		switch (type) {
		// 盾の場合
		case EquipType.Shield:
			// A shield cannot be held with a two-handed weapon, so the weapon is forced out and
			// takes the shield's bag index.
			if (isTwoHandedWeapon (checkEquipId)) {
				RemoveEquipSlotItem (EquipType.Weapon, false, true);
				SetEquipSlotItem (type, equipItemInfo);
				// The previous content of the shield slot is not put back into the bag on this
				// path.
				ReplaceItem (index, checkWeapon);
					
				// Reported as a weapon change because the weapon slot is now empty.
				isChangeWeapon = true;

			} else {
				SetEquipSlotItem (type, equipItemInfo);
				ReplaceItem (index, checkEquipItemInfo);
			}
			break;

		// 武器の場合
		case EquipType.Weapon:

			// 両手武器
            if (isTwoHandedWeapon(equipId)) {
				bool isEmptyWeapon = isEmptyEquipSlot (EquipType.Weapon);
				bool isEmptyShield = isEmptyEquipSlot (EquipType.Shield);

				// 両方とも空
				if (isEmptyWeapon && isEmptyShield) {
					// With both slots empty, checkEquipItemInfo is null, so ReplaceItem removes
					// the bag entry.
					SetEquipSlotItem (type, equipItemInfo);
					ReplaceItem (index, checkEquipItemInfo);

				// 片方しか空でなければ空でないほうを外す
				} else if (!isEmptyWeapon && isEmptyShield) {
					// The old weapon takes the new weapon's bag index, and the empty shield slot
					// needs no handling.
					SetEquipSlotItem (type, equipItemInfo);
					ReplaceItem (index, checkEquipItemInfo);

				// 片方しか空でなければ空でないほうを外す
				} else if (isEmptyWeapon && !isEmptyShield) {
					// The shield is removed and takes the weapon's bag index; checkEquipItemInfo
					// held the empty weapon slot, so it is replaced.
					SetEquipSlotItem (type, equipItemInfo);
					checkEquipItemInfo = RemoveEquipSlotItem (EquipType.Shield, false, true);
					ReplaceItem (index, checkEquipItemInfo);

				// 両方とも使われている場合
				} else {
					// Both slots are filled: the old weapon takes the bag index, and the shield is
					// appended. isCanEquipItem makes sure there is room for it.
					checkEquipItemInfo = RemoveEquipSlotItem (EquipType.Weapon, false, true);
					SetEquipSlotItem (type, equipItemInfo);
					ReplaceItem (index, checkEquipItemInfo);

					checkEquipItemInfo = RemoveEquipSlotItem (EquipType.Shield, false, true);
					AddItem (checkEquipItemInfo);
				}

				// Returns true when there was no weapon before or the weapon category differs, for
				// example a sword replaced by a two-handed axe.
				if (checkWeaponData == null || checkWeaponData.EquipType != equipData.EquipType) {
					isChangeWeapon = true;
				}
				
            // 片手武器の場合
			} else {
				// A one-handed weapon leaves the shield slot alone and simply swaps with the old
				// weapon.
				SetEquipSlotItem (type, equipItemInfo);
				ReplaceItem (index, checkEquipItemInfo);

				if (checkWeaponData == null || checkWeaponData.EquipType != equipData.EquipType) {
					isChangeWeapon = true;
				}
            }
			break;

		// 盾、武器以外の場合
		default:
			// Armor, helm and accessories swap one for one with the slot's previous item.
			SetEquipSlotItem (type, equipItemInfo);
			ReplaceItem (index, checkEquipItemInfo);
			break;
		}

		// Reports only whether the weapon changed; whether the move happened at all is not
		// returned.
		return isChangeWeapon;
	}

	/// <summary>
	/// 装備アイテムの装備タイプを取得する。
	/// </summary>
	/// <returns>The equip type by equip item.</returns>
	/// <param name="equipId">Equip identifier.</param>
	public EquipType GetEquipTypeByEquipItem (int equipId) {
		// GetEquipData may give null for an unknown id, which leaves the result at Max.
		EquipData data = GetEquipData (equipId);
		EquipType result = EquipType.Max;

		if (data != null) {
			switch (data.GetEquipType ()) {
			case EquipData.Type.Dagger:
			case EquipData.Type.Sword:
			case EquipData.Type.Spear:
			case EquipData.Type.Axe:
			case EquipData.Type.TwoHandedSword:
			case EquipData.Type.TwoHandedAxe:
			case EquipData.Type.TwoHandedNuckle:
				result = EquipType.Weapon;
				break;
			case EquipData.Type.Shield:
				result = EquipType.Shield;
				break;
			case EquipData.Type.Armor:
				result = EquipType.Armor;
				break;
			case EquipData.Type.Helm:
				result = EquipType.Helm;
				break;
			case EquipData.Type.AccessoryA:
				result = EquipType.AccessoryA;
				break;
			case EquipData.Type.AccessoryB:
				result = EquipType.AccessoryB;
				break;
			// Wands use the weapon slot but are not treated as two-handed.
			case EquipData.Type.Wand:	// 杖は武器扱い
				result = EquipType.Weapon;
				break;
			}
		}

		// Reaching Max means the id has no data or a type with no slot, and it is logged as an
		// error.
		if (result == EquipType.Max) {
			Debug.LogError ("GetEquipTypeByEquipItem: invalid equipId = " + equipId);
		}

		return result;
	}

	/// <summary>
	/// 装備IDから武器盾かどうか判定する。
	/// </summary>
	/// <returns>The item param.</returns>
	public bool isTwoHandedWeapon(int equipId) {
		// Only the three TwoHanded types count. Missing data, including id 0, gives false.
		EquipData data = GetEquipData (equipId);

		if (data != null) {
			switch (data.GetEquipType ()) {
			case EquipData.Type.TwoHandedSword:
			case EquipData.Type.TwoHandedAxe:
			case EquipData.Type.TwoHandedNuckle:
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 宝箱の中身一覧。
	/// </summary>
	/// <returns>The treasure item list.</returns>
	/// <param name="stageId">Stage identifier.</param>
	public List<EquipData> CreateTreasureItemList(int stageId){

		// A chest's item pool is every item whose rarity equals the stage's ShopItemRareLv.
		int rareLv = stageDataStatus.GetData(stageId).ShopItemRareLv;
		return CreateTreasureItemListByRareLv (rareLv);
	}

	/// <summary>
	/// レアリティで抽選する。
	/// </summary>
	/// <returns>The treasure item list by rare lv.</returns>
	/// <param name="rareLv">Rare lv.</param>
	public List<EquipData> CreateTreasureItemListByRareLv(int rareLv){

		List<EquipData> list = new List<EquipData>();

		// Rarity must match exactly; items of lower rarity are not included.
		foreach( EquipData data in _EquipStatus.listEquip ){
			if( data.EquipRare == rareLv ){
				list.Add(data);
			}
		}

		return list;
	}

	/// <summary>
	/// クリスタルボックス用の装備抽選を行う。
	/// </summary>
	/// <param name="stageId">Stage identifier.</param>
	public void ShowCrystalTreasureBoxItem(int stageId) {
		int rareLv = stageDataStatus.GetData(stageId).ShopItemRareLv;
		// The crystal box rolls one rarity level higher, capped at 5: level 3 becomes 4, and both
		// 4 and 5 become 5.
		int crystalRareLv = Mathf.Min (rareLv + 1, 5);
		List<EquipData> list = CreateTreasureItemListByRareLv (crystalRareLv);
		// Expects at least one item at that rarity, since the list is indexed directly.
		EquipData choiceEquipData = list[Random.Range (0, list.Count)];

		_EquipItemInfo = new EquipItemInfo(choiceEquipData, 0);
		_EquipItemInfo.SetInitPlusAtk();

		ShowItemImage();
	}

	/// <summary>
	/// モンスターの属性と武器防具の属性チェックにより、攻撃倍率を算出する。
	/// </summary>
	/// <returns>The attribute power.</returns>
	/// <param name="monsterAtt">Monster att.</param>
	/// <param name="weaponPlusRate">武器の属性倍率.</param>
	/// <param name="otherPlusRate">武器以外の装備品の属性倍率.</param>
	public float GetAttributePower(int monsterAtt, float weaponPlusRate, float otherPlusRate) {
		float result = 1f;

		// モンスターの属性が無属性の場合は倍率を返さない。
		if (monsterAtt == 0) {
			// Monster attribute 0 always gives a multiplier of 1, whatever is equipped.
			return result;
		}

		// 武器の属性チェック
		if (IsMatchAttribute (monsterAtt, EquipType.Weapon)) {
			// The armor bonuses apply only when the weapon matches. Example: with weapon rate 1.5,
			// other rate 0.1, and matching armor and helm, the result is 1.5 + 0.1 + 0.1 = 1.7; if
			// the weapon does not match, the result stays 1.
			result = weaponPlusRate;

			// 武器以外の属性チェック
			result += IsMatchAttribute (monsterAtt, EquipType.Shield) ? otherPlusRate : 0f;
			result += IsMatchAttribute (monsterAtt, EquipType.Armor) ? otherPlusRate : 0f;
			result += IsMatchAttribute (monsterAtt, EquipType.Helm) ? otherPlusRate : 0f;
			result += IsMatchAttribute (monsterAtt, EquipType.AccessoryA) ? otherPlusRate : 0f;
			result += IsMatchAttribute (monsterAtt, EquipType.AccessoryB) ? otherPlusRate : 0f;
		}

		Debug.Log ("GetAttributePower:" + result);
		return result;
	}
	
	/// <summary>
	/// 指定した属性が一致するかどうかを返す。
	/// </summary>
	/// <returns><c>true</c>, if match attribute was ised, <c>false</c> otherwise.</returns>
	/// <param name="attribute">Attribute.</param>
	/// <param name="type">Type.</param>
	private bool IsMatchAttribute(int attribute, EquipType type) {
		EquipItemInfo itemInfo = GetEquipSlotItem (type);
		// An empty slot never matches; a filled slot compares its EquipAtt with the attribute.
		return (itemInfo != null && itemInfo.EquipData.EquipAtt == attribute);
	}

	/// <summary>
	/// 装備品の属性情報の取得
	/// </summary>
	/// <returns>The equip attribute status desc.</returns>
	/// <param name="weaponPlusRate">武器の属性倍率.</param>
	/// <param name="otherPlusRate">武器以外の装備品の属性倍率.</param>
	public string GetEquipAttributeStatusDesc(float weaponPlusRate, float otherPlusRate) {
		string result = string.Empty;
		EquipItemInfo itemInfo = GetEquipSlotItem (EquipType.Weapon);
		// Empty when no weapon is worn or the weapon has no attribute above 0.
		if (itemInfo != null && itemInfo.EquipData.EquipAtt > 0) {
			string attributeName = string.Empty;
			// An AttackAttribute with no case here leaves the name empty, but the line is still
			// built.
			switch (itemInfo.EquipData.AttackAttribute) {
			case EquipData.AttributeType.Fire: attributeName = "炎属性"; break;
			case EquipData.AttributeType.Water: attributeName = "水属性"; break;
			case EquipData.AttributeType.Dragon: attributeName = "竜族"; break;
			case EquipData.AttributeType.Light: attributeName = "闇属性"; break;
			}

			// The weapon's own attribute stands in for the monster's, so the multiplier assumes a
			// monster that matches the weapon.
			float power = GetAttributePower (itemInfo.EquipData.EquipAtt, weaponPlusRate, otherPlusRate);
			result = string.Format ("攻撃補正：{0}へのダメージが{1}倍", attributeName, power);
		}

		return result;
	}

	/// <summary>
	/// 各状態異常に対する装備の状態異常耐性をチェックする
	/// </summary>
	/// <returns>耐性がある場合trueを返す</returns>
	public bool IsResistPoison() {
		bool result = false;
		// Enum.GetValues also yields Max, which has no slot, so it is skipped. One resisting item
		// in any slot is enough.
		foreach (EquipType type in System.Enum.GetValues(typeof(EquipType))) {
			if (type == EquipType.Max) {
				continue;
			}
			var itemInfo = GetEquipSlotItem (type);
			result |= (itemInfo != null && itemInfo.EquipData.IsResistPoison ());
		}
		return result;
	}

	/// <summary>
	/// Same scan as IsResistPoison, checking paralysis resistance.
	/// </summary>
	public bool IsResistPalysis() {
		bool result = false;
		foreach (EquipType type in System.Enum.GetValues(typeof(EquipType))) {
			if (type == EquipType.Max) {
				continue;
			}
			var itemInfo = GetEquipSlotItem (type);
			result |= (itemInfo != null && itemInfo.EquipData.IsResistParalysis ());
		}
		return result;
	}

	/// <summary>
	/// Same scan, checking bleed resistance.
	/// </summary>
	public bool IsResistBleed() {
		bool result = false;
		foreach (EquipType type in System.Enum.GetValues(typeof(EquipType))) {
			if (type == EquipType.Max) {
				continue;
			}
			var itemInfo = GetEquipSlotItem (type);
			result |= (itemInfo != null && itemInfo.EquipData.IsResistBleed ());
		}
		return result;
	}

	/// <summary>
	/// Same scan, checking stone resistance.
	/// </summary>
	public bool IsResistStone() {
		bool result = false;
		foreach (EquipType type in System.Enum.GetValues(typeof(EquipType))) {
			if (type == EquipType.Max) {
				continue;
			}
			var itemInfo = GetEquipSlotItem (type);
			result |= (itemInfo != null && itemInfo.EquipData.IsResistStone ());
		}
		return result;
	}

	/// <summary>
	/// Same scan, checking curse resistance.
	/// </summary>
	public bool IsResistCurse() {
		bool result = false;
		foreach (EquipType type in System.Enum.GetValues(typeof(EquipType))) {
			if (type == EquipType.Max) {
				continue;
			}
			var itemInfo = GetEquipSlotItem (type);
			result |= (itemInfo != null && itemInfo.EquipData.IsResistCurse ());
		}
		return result;
	}

	// 装飾品のドロップ
	public void ShowEquipAccessory(int stageId)
	{
		EquipData data = new EquipData ();

		List<EquipData> baseList = CreateTreasureItemList(stageId);
		List<EquipData> list = new List<EquipData>();

		// The inclusive id range, from 240 to 273, narrows the stage's rarity pool down to
		// accessories.
		const int ACCESSORY_ID_MIN = 240;
		const int ACCESSORY_ID_MAX = 273;
		foreach (EquipData equipData in baseList) {
			// Example: ids 240 and 273 are kept, and 239 and 274 are dropped.
			if (ACCESSORY_ID_MIN <= equipData.EquipID && equipData.EquipID <= ACCESSORY_ID_MAX) {
				list.Add (equipData);
			}
		}

		int cnt = list.Count;
		if (cnt > 0)
		{
			int roll = Random.Range(0, cnt);
			data = list[roll];
		}
		
		// When no accessory matches, the chest shows a default-constructed EquipData, as ShowEquip
		// does.
		_EquipItemInfo = new EquipItemInfo(data, 0);

		ShowItemImage();
	}
}
