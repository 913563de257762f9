/*
 * Makes a slot object clickable and forwards each click to whichever window holds it. Start adds a
 * PointerClick trigger that calls OnClickImage and caches the SoundManager. A click plays the
 * button sound, then passes this object and its ItemInfo to the equip window if one is assigned,
 * or to the shop event if not.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class EquipSelect : MonoBehaviour
{
    public enum Type {
        EquipSlot,
        ItemSlot
    }

    [SerializeField] EquipWindowController equipWindowController;
    [SerializeField] ShopEvent shopEvent;

    public int ItemIndex { get; set; }
    public Type SlotType { get; set; }
    public EquipItemInfo ItemInfo;
    SoundManager soundManager;

    // Start is called before the first frame update
    void Start()
    {
        EventTrigger trigger = this.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((eventData) => { OnClickImage(); });
        trigger.triggers.Add(entry);
        soundManager = SoundManager.GetInstance();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickImage() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Equip slots forward clicks even when empty (ItemInfo null), while item slots forward
        // them only when they hold an item.
        if(SlotType == Type.EquipSlot || ItemInfo != null) {
            if(equipWindowController != null) {
                equipWindowController.OnClickItem(this.gameObject,ItemInfo);
            } else {
                shopEvent.OnClickEquip(this.gameObject,ItemInfo);
            }
        }
    }
}
