/*
 * Shows one of four tutorial panels at a time and moves between them on button clicks, playing a
 * button sound on each click. Start caches the sound manager and opens the first panel, and each
 * page handler routes through SwitchPanel. Other handlers return to the title scene through the
 * fade manager or destroy this object.
 */
using UnityEngine;

/// <summary>
/// チュートリアルを表示
/// </summary>
public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    private SceneFadeManager sceneFadeManager;

    /// <summary>
    /// チュートリアル１
    /// </summary>
    [SerializeField]
    private GameObject tutorial01;
    /// <summary>
    /// チュートリアル２
    /// </summary>
    [SerializeField]
    private GameObject tutorial02;
    /// <summary>
    /// チュートリアル３
    /// </summary>
    [SerializeField]
    private GameObject tutorial03;
    /// <summary>
    /// チュートリアル４
    /// </summary>
    [SerializeField]
    private GameObject tutorial04;
    /// <summary>
    /// サウンドマネージャー
    /// </summary>
    private SoundManager soundManager;
    // Use this for initialization

    void Start()
    {
        soundManager = SoundManager.GetInstance();

        // Opens on panel one whatever active states the scene was saved with, since SwitchPanel
        // sets all four.
        SwitchPanel(tutorial01);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// ボタン押下時のSEを慣らす
    /// </summary>
    private void PlaySE()
    {
        // The cached instance may be null, and then clicks stay silent instead of throwing.
        if(soundManager != null)
        {
            soundManager.PlaySE(SoundManager.SE.ButtonPush);
        }
    }

    private void SwitchPanel(GameObject showObject)
    {
        // A panel is active only when it is the one passed in, so passing anything else hides all
        // four.
        tutorial01.SetActive(tutorial01 == showObject);
        tutorial02.SetActive(tutorial02 == showObject);
        tutorial03.SetActive(tutorial03 == showObject);
        tutorial04.SetActive(tutorial04 == showObject);
    }

    public void OnClickBackTitle()
    {
        PlaySE();
        sceneFadeManager.MoveScene(NormalEvent.SceneTitle);
    }

    public void OnClickNextTo1()
    {
        PlaySE();
        SwitchPanel(tutorial01);
    }
    public void OnClickNextTo2()
    {
        PlaySE();
        SwitchPanel(tutorial02);
    }
    public void OnClickNextTo3()
    {
        PlaySE();
        SwitchPanel(tutorial03);
    }
    public void OnClickNextTo4()
    {
        PlaySE();
        SwitchPanel(tutorial04);
    }
    public void OnClickNextToTitle()
    {
        // Reuses the back-to-title path, so the sound and scene change stay the same.
        OnClickBackTitle();
    }
    public void OnClickBackTo1()
    {
        PlaySE();
        SwitchPanel(tutorial01);
    }
    public void OnClickBackTo2()
    {
        PlaySE();
        SwitchPanel(tutorial02);
    }

    public void OnClickBack()
    {
        PlaySE();
        // Removes the GameObject carrying this component instead of changing scene.
        Destroy(this.gameObject);
    }

}
