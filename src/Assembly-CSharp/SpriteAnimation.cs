/*
 * Plays a frame-by-frame animation on a UI Image. A coroutine shows each sprite of clip in turn
 * and waits the entry of intervals at the same index; it then moves to the next sprite, wraps to
 * the first when looping, or ends at the last sprite or on a stop request. When a run ends it
 * raises onFinished, and Awake can subscribe a handler that destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sprite animation.
/// </summary>
[RequireComponent( typeof( SpriteRenderer ) )]
public class SpriteAnimation : MonoBehaviour
{
    // 初期化したか
    private bool isInited = false;
    //アニメーションさせる画像サイズ順番に追加していく
    public Sprite[] clip;
    /// <summary>
    /// Seconds each sprite stays on screen, matched to clip by index, so it needs at least as many
    /// entries as clip.
    /// </summary>
    public float[] intervals;
    public float   interval;

    // ループアニメーションなのかどうか
    public bool isLoop = false;

    //  アニメーションが完了したら削除するかどうか
    public bool destroyOnFinished = false;

    //  アニメーションを終了するかどうか
    public bool isBreak = false;


    public delegate void OnFinished();
    public OnFinished onFinished;

    [SerializeField]private Image                animTargetImage;           //アニメーション表示先のイメージ

    private int             currentClip = 0;           //現在の再生中のスプライト番号

    //--------------------------------------------
    //  初期化
    //--------------------------------------------
    private void Awake()
    {
        //  アニメーション完了時に、削除が設定されていれば削除する
        if ( destroyOnFinished == true )
        {
            // destroyOnFinished is read only here, so setting it after Awake does not add the
            // destroy handler.
            onFinished += () =>
            {
                Destroy( this.gameObject );
            };
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    public IEnumerator StartAnimation()
    {
        if ( isInited == false )
        {
            isInited = true;
        }

        //  最初の表示を行う
        currentClip = 0;
        ShowAnimationObject();

        //時間差でアニメーション
        while ( true )
        {
            //  表示位置が有効ならば、
            if ( currentClip < clip.Length )
            {
                // With three sprites and no loop: sprite 0 waits intervals[0], sprite 1 waits
                // intervals[1], sprite 2 waits intervals[2], then the index reaches 3 and the loop
                // ends. One run therefore lasts the sum that GetAnimationSecond returns.
                yield return new WaitForSeconds( intervals[currentClip] );
            }

            //  中断する場合はループを抜ける
            if ( isBreak == true )
            {
                // The flag is checked only after the current sprite's wait, so a stop takes effect
                // up to one interval later. It is cleared so the next run is not stopped at once,
                // and onFinished still fires.
                isBreak = false;

                //  アニメーションを終了する
                break;
            }

            //画像位置を一つ移動
            currentClip++;

            //  次の画像再生が最後まで（終了）したかどうか
            if ( currentClip >= clip.Length )
            {
                // ループさせる場合
                if ( isLoop == true )
                {
                    // 現在の画像を０に戻して再度、再生を行う
                    currentClip = 0;
                }
                else
                {
                    // 終了したのでループを抜ける
                    break;
                }
            }

            //  確定した番号で画像を再生する
            animTargetImage.sprite = clip[currentClip];
            animTargetImage.SetNativeSize();
        }

        //  終了時コールバック処理
        if ( onFinished != null )
        {
            onFinished();
        }
    }

    //再生停止（待機時間）
    public IEnumerator resetMain( float f_time )
    {
        yield return new WaitForSeconds( f_time );

        yield return null;
    }

    /// <summary>
    /// アニメーションを再生する
    /// </summary>
    public void PlayAnimation()
    {
        StartCoroutine( StartAnimation() );
    }

    /// <summary>
    /// 再生の停止を要請する
    /// </summary>
    public void StopAnimation()
    {
        // Only sets the flag that StartAnimation reads; nothing stops immediately.
        isBreak = true;
    }

    //  各種アニメーション処理
    //--------------------------------------------
    //  表示を行う
    //--------------------------------------------
    public void ShowAnimationObject()
    {
        // Always starts from the first sprite, so clip must not be empty.
        animTargetImage.sprite = clip[0];
        animTargetImage.SetNativeSize();

        animTargetImage.gameObject.SetActive( true );
    }

    //--------------------------------------------
    //  非表示にする
    //--------------------------------------------
    public void HideAnimationObject()
    {
        animTargetImage.gameObject.SetActive( false );
    }

    //--------------------------------------------
    //  アニメーション時間を取得する[秒]
    //--------------------------------------------
    public float GetAnimationSecond()
    {
        float   second  = 0;

        //  時間を全て積算する
        foreach ( var one in intervals )
        {
            // For example, intervals {0.1, 0.1, 0.2} give 0.4 seconds, the length of one
            // non-looping run when intervals has as many entries as clip.
            second  += one;
        }

        return ( second );
    }
}
