/*
 * Builds a two-button modal dialog in code under a given parent. Show creates a full-size Image
 * panel that covers the parent and takes clicks meant for what lies beneath. It then adds the
 * message text and two buttons, and stores the id and callback on a UIDialog component on that
 * panel. Either button destroys the dialog and reports the id together with the button that was
 * pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ２択のダイアログ
/// </summary>
public class UIDialog : MonoBehaviour
{
    public enum Result
    {
        Button1,
        Button2,
        Cancel,
    }

    private int dialogId;
    private Action<int, Result> callback;

    /// <summary>
    /// parentの一番上に、全体を覆うパネルとメッセージと２つのボタンを表示する（閉じるまで下は押せない）
    /// </summary>
    public static void Show(int dialogId, GameObject parent, string message, string button1, string button2, Action<int, Result> callback)
    {
        GameObject dialog = new GameObject("UIDialog");
        dialog.transform.SetParent(parent.transform, false);
        RectTransform panel = dialog.AddComponent<Image>().rectTransform;
        panel.anchorMin = Vector2.zero;
        panel.anchorMax = Vector2.one;
        // Anchors at the parent's corners with a zero size delta stretch the panel to exactly the
        // parent's rect.
        panel.sizeDelta = Vector2.zero;
        AddText(dialog, "Message", message);

        UIDialog uiDialog = dialog.AddComponent<UIDialog>();
        uiDialog.dialogId = dialogId;
        uiDialog.callback = callback;
        AddButton(dialog, "Button1", button1, -190).onClick.AddListener(uiDialog.OnClickButton1);
        AddButton(dialog, "Button2", button2, 190).onClick.AddListener(uiDialog.OnClickButton2);
    }

    static void AddText(GameObject dialog, string name, string text)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(dialog.transform, false);
        obj.AddComponent<Text>().text = text;
    }

    static UnityEngine.UI.Button AddButton(GameObject dialog, string name, string text, float x)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(dialog.transform, false);
        RectTransform rect = obj.AddComponent<Image>().rectTransform;
        rect.anchoredPosition = new Vector2(x, -200);
        rect.sizeDelta = new Vector2(300, 100);
        AddText(obj, "Text", text);
        return obj.AddComponent<UnityEngine.UI.Button>();
    }

    public void OnClickButton1()
    {
        Close(Result.Button1);
    }

    public void OnClickButton2()
    {
        Close(Result.Button2);
    }

    void Close(Result result)
    {
        Destroy(gameObject);
        // The callback runs after Destroy, which only takes effect at the end of the frame, so the
        // dialog still exists while the callback runs.
        callback(dialogId, result);
    }
}
