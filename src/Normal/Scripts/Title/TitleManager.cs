/*
 * Title screen. It plays the title music on Start. The start button sends a first launch to the
 * story scene after recording that launch, and any later launch to the game scene.
 */
using UnityEngine;

/// <summary>
/// タイトル画面
/// </summary>
public class TitleManager : MonoBehaviour
{
    [SerializeField] private bool isBetaVersion = false;
    [SerializeField] private SceneFadeManager sceneFadeManager;
    [SerializeField] private string sceneStory = "StoryScene";  // 初回起動時のストーリー

    public bool IsBetaVersion { get { return isBetaVersion; } }

    void Start()
    {
        SoundManager.GetInstance().PlayBGM(SoundManager.BGM.Title);
    }

    /// <summary>
    /// スタート：初回起動時はストーリーから、それ以外はゲームの続きから
    /// </summary>
    public void OnClickStart()
    {
        SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);

        if (PlayerData.IsFirstBoot())
        {
            PlayerData.SetFirstBooted();
            // Saved at once so the first-launch flag persists even if the app quits before the
            // next save.
            PreviewLabs.PlayerPrefs.Save();
            StoryManager.IsFirstPlay = true;
            sceneFadeManager.MoveScene(sceneStory);
        }
        else
        {
            sceneFadeManager.MoveScene("GameScene");
        }
    }
}
