using UnityEngine;
using UnityEngine.UI;

public class WarpSelect : MonoBehaviour
{
    [SerializeField]
    private WarpWindowController warpWindowController;

    public int StageNumber { get; set; }
    public bool IsHalf { get; set; }
    public Text Text { get; set; }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// クリック時のイベント
    /// </summary>
    public void OnClick()
    {
        warpWindowController.OnClickStageButton(this);
    }
}
