/*
 * Plays a story scene as a sequence of panels, then moves on to another scene. Start plays the
 * BGM, hides every panel and starts the ShowStory coroutine. For each entry, ShowStory puts the
 * player name into the panel text, shows the panel and fades it in. An entry without
 * panelLastInput waits for OnClickForSkip, fades out and waits until the panel is hidden. An entry
 * with panelLastInput shows that panel and moves on at once. At the end, a first play goes to
 * GameScene, otherwise the title scene loads unless a last-input panel is waiting for
 * OnClickCredits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryManager : MonoBehaviour
{

    /// <summary>
    /// Cleared before each panel and set by OnClickForSkip; it is shared only between that handler
    /// and the ShowStory loop.
    /// </summary>
    private bool isSkipped = false;
    /// <summary>
    /// Static, so it survives scene loads; ShowStory clears it once it has been used to route to
    /// GameScene.
    /// </summary>
    static public bool IsFirstPlay = false;

    [SerializeField]SceneFadeManager sceneFadeManager = null;
	[SerializeField] SoundManager.BGM bgm = SoundManager.BGM.Title;
	
    /// <summary>
    /// Entries are shown in list order, and every panelStory must be assigned, because Start and
    /// ShowStory use it without a null check.
    /// </summary>
    [SerializeField]
    public List<StoryData> listStoryData = new List<StoryData>();

    /// <summary>
    /// Optional; it is hidden only when an entry with panelLastInput is reached.
    /// </summary>
    [SerializeField]private GameObject	panelForSkip		= null;

    /// <summary>
    /// Matched as a plain substring, and every occurrence in the panel text is replaced.
    /// </summary>
    [SerializeField]private string  replcePlayerNameTag    = "playername";

    //--------------------------------------------
    //  フェードイン/アウトの再生データ[Start]
    //--------------------------------------------
    [System.Serializable]
    public class StoryData
    {
        public GameObject   panelStory;
        public GameObject   panelLastInput;

        /// <summary>
        /// A value of zero or less skips the fade-in wait, so the panel appears at once.
        /// </summary>
        public float        intervalFadeIn      = 1.0f;
        public float        intervalShow        = 5.0f;
        /// <summary>
        /// Passed to FadeOut only for entries that wait for a skip.
        /// </summary>
        public float        intervalFadeOut     = 0.5f;
    }
    //  フェードイン/アウトの再生データ[End]
    //--------------------------------------------

    void Start()
    {
		SoundManager	soundManager	= SoundManager.GetInstance();
		if ( null != soundManager )
		{
			soundManager.PlayBGM( bgm, false );	// BGM再生
		}

		// アニメーションに必要なアイテムを非表示にしておく
		foreach( var story in listStoryData )
        {
            // Hiding every panel first means each one becomes visible only when ShowStory reaches
            // it.
            story.panelStory.SetActive( false );
        }

        // 登録の順番を表示する
        StartCoroutine(ShowStory());
    }

    void Update()
    {
    }

    //--------------------------------------------
    //  ストーリーを表示する
    //--------------------------------------------
    IEnumerator ShowStory()
    {
        bool    isWaitInput = false;
        bool    isEnd       = false;

        foreach ( var storyData in listStoryData )
        {
            //--------------------------------------------
            //  テキストを取得して、名前を置き換え
            //--------------------------------------------
            Transform   transform   = storyData.panelStory.transform.Find( "StoryText" );
            // Transform.Find without a path looks only at direct children, so the text is found
            // only if StoryText sits right under the panel.
            Text        text        = ( transform != null ) ? transform.GetComponent<Text>() : null;
            if ( text != null )
            {
                string  strTemp = text.text;

                //--------------------------------------------
                //  名前のタグを置き換える
                //--------------------------------------------
                if (strTemp.Contains(replcePlayerNameTag))
                {
                    string  name    = PlayerData.GetPlayerName();

                    // The replacement writes back into the Text component, so the tag is gone for
                    // the rest of this scene instance.
                    text.text = strTemp.Replace( replcePlayerNameTag, name );
                }
            }

            //--------------------------------------------
            // イメージを有効化
            //--------------------------------------------
            storyData.panelStory.SetActive( true );

            //--------------------------------------------
            //  フェードインを行う
            //--------------------------------------------
            if ( storyData.intervalFadeIn > 0 )
            {
                // isEnd is reused by every entry, so it must be reset before each fade, or a
                // leftover true would skip the wait.
                isEnd   = false;
                sceneFadeManager.FadeIn( storyData.intervalFadeIn, () =>
                {
                    isEnd   = true;
                });

                // The coroutine stays here until the fade manager calls back, so a fade that never
                // completes stops the story.
                yield return new WaitUntil( () => isEnd == true );
            }

            //--------------------------------------------
            //  表示させる
            //--------------------------------------------
            isSkipped = false;
            if ( storyData.panelLastInput == null )
            {
                //--------------------------------------------
                // スキップされるまで待つ
                //--------------------------------------------
                while (!isSkipped)
                {
                    // WaitForSeconds(0) yields until a later frame, so the skip flag is polled
                    // about once per frame.
                    yield return new WaitForSeconds(0);
                }

                //--------------------------------------------
                //  フェードアウトを行う
                //--------------------------------------------
                sceneFadeManager.FadeOut( storyData.intervalFadeOut, () =>
                {
                    //画像非表示化
                    storyData.panelStory.SetActive( false );
                } );

                //--------------------------------------------
                //  画像が非表示化するまで待つ
                //--------------------------------------------
                while( storyData.panelStory.activeSelf == true )
                {
                    // The loop ends only after the fade-out callback deactivates the panel, so the
                    // next entry never overlaps this one.
                    yield return new WaitForSeconds(0);
                }
            }
            else
            {
                // Unity's object-to-bool conversion is false for an unassigned or destroyed
                // object, so a missing skip panel is ignored.
                if ( panelForSkip )
                {
                    panelForSkip.SetActive(false);
                }
                storyData.panelLastInput.SetActive( true );
                // The loop continues without waiting, so any later entries play while this panel
                // stays visible and is never faded out.
                isWaitInput = true;
            }
        }

        //--------------------------------------------
        //  終了処理
        //--------------------------------------------
        Debug.Log("Finished!");

        //--------------------------------------------
        //  初回プレイ時はすぐにゲームシーンに移る
        //--------------------------------------------
        if ( IsFirstPlay == true )
        {
            IsFirstPlay = false;

            // On a first play, this runs even if a last-input panel was shown.
            sceneFadeManager.MoveScene( "GameScene" );
        }
        else
        {
            //--------------------------------------------
            //  操作待ちでなければタイトルに戻る
            //--------------------------------------------
            if ( isWaitInput == false )
            {
                // When a last-input panel was shown, the scene stays until OnClickCredits is
                // pressed.
                sceneFadeManager.MoveScene( NormalEvent.SceneTitle );
            }
        }
    }

    //--------------------------------------------
    //  タイトルに戻る
    //--------------------------------------------
    public void OnClickCredits()
    {
        // Usually wired to the last-input panel, since ShowStory does not leave the scene on its
        // own in that case.
        sceneFadeManager.MoveScene( NormalEvent.SceneTitle );
    }

    /// <summary>
    /// タッチされた（スキップを行う）
    /// </summary>
    public void OnClickForSkip()
    {
        // Has an effect only while ShowStory is waiting on an entry without panelLastInput; the
        // flag is cleared again before the next entry.
        isSkipped = true;
    }
}
