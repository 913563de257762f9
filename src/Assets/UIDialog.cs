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
    /// parentの下にメッセージと２つのボタンを表示する
    /// </summary>
    public static void Show(int dialogId, GameObject parent, string message, string button1, string button2, Action<int, Result> callback)
    {
        GameObject dialog = new GameObject("UIDialog");
        dialog.transform.SetParent(parent.transform, false);
        AddText(dialog, "Message", message);
        AddText(dialog, "Button1", button1);
        AddText(dialog, "Button2", button2);

        UIDialog uiDialog = dialog.AddComponent<UIDialog>();
        uiDialog.dialogId = dialogId;
        uiDialog.callback = callback;
    }

    static void AddText(GameObject dialog, string name, string text)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(dialog.transform, false);
        obj.AddComponent<Text>().text = text;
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
        callback(dialogId, result);
    }
}
