/*
 * Fades a full-screen image between clear and opaque black by stepping its alpha in a coroutine,
 * then runs an optional callback. FadeOut and FadeIn share StartFade with reversed endpoints.
 * MoveScene chains a fade-out of intervalMoveScene seconds with the scene load. GetInstance finds
 * the object by its GameObject name and returns null when none matches.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 画面全体の黒いイメージでフェードイン/アウトし、シーンを切り替える
/// </summary>
public class SceneFadeManager : MonoBehaviour
{
    [SerializeField] private Image imageFade;                   // 画面全体を覆う黒いイメージ
    [SerializeField] private float intervalTick = 0.025f;       // フェード更新間隔
    [SerializeField] private float intervalMoveScene = 1.0f;    // シーン切り替え時のフェードアウト時間

    //--------------------------------------------
    // シーン上のインスタンスを取得する
    //--------------------------------------------
    public static SceneFadeManager GetInstance()
    {
        GameObject obj = GameObject.Find("SceneFadeManager");
        if (obj != null)
        {
            return obj.GetComponent<SceneFadeManager>();
        }
        return null;
    }

    //--------------------------------------------
    // 黒くしていく
    //--------------------------------------------
    public void FadeOut(float interval, Action done)
    {
        StartCoroutine(StartFade(0f, 1f, interval, done));
    }

    //--------------------------------------------
    // 黒から戻していく
    //--------------------------------------------
    public void FadeIn(float interval, Action done)
    {
        StartCoroutine(StartFade(1f, 0f, interval, done));
    }

    //--------------------------------------------
    // フェードアウトしてからシーンを切り替える
    //--------------------------------------------
    public void MoveScene(string sceneName)
    {
        FadeOut(intervalMoveScene, () =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }

    IEnumerator StartFade(float from, float to, float interval, Action done)
    {
        // For example, with interval 1.0 and tick 0.025, the loop sets about 40 alphas, starting
        // exactly at from. If interval is 0 or less, the loop is skipped, which avoids the
        // division: alpha jumps straight to to and done runs at once.
        for (float time = 0; time < interval; time += intervalTick)
        {
            SetAlpha(from + (to - from) * time / interval);
            yield return new WaitForSeconds(intervalTick);
        }
        // The loop stops before time reaches interval, so this call is what lands the alpha
        // exactly on the end value.
        SetAlpha(to);

        if (done != null)
        {
            done();
        }
    }

    void SetAlpha(float alpha)
    {
        // The color stays black; only the alpha changes.
        imageFade.color = new Color(0f, 0f, 0f, alpha);
    }
}
