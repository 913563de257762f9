/*
 * Makes its GameObject a clickable item slot. A pointer click plays the button sound and, for a
 * positive ItemId, passes this object and the id to the item window if one is assigned, otherwise
 * to the shop.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSelect : MonoBehaviour
{

    [SerializeField]
    private ItemWindowController itemWindowController;
    [SerializeField]
    private ShopEvent shopEvent;

    public int ItemId { get; set; }
    public int ItemIndex { get; set; }

    private SoundManager soundManager;

    // Use this for initialization
    void Start()
    {

        // The trigger is created in code and routes PointerClick to OnClickImage.
        EventTrigger trigger = this.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry click = new EventTrigger.Entry();
        click.eventID = EventTriggerType.PointerClick;
        click.callback.AddListener((eventData) => OnClickImage());
        trigger.triggers.Add(click);

        soundManager = SoundManager.GetInstance();

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickImage()
    {

        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // An ItemId of 0 or less still plays the sound but reaches neither handler.
        if (ItemId > 0)
        {
            if (itemWindowController != null)
            {
                itemWindowController.OnClickItem(gameObject, ItemId);
            }
            else
            {
                shopEvent.OnClickItem(gameObject, ItemId);
            }
        }
    }
}
