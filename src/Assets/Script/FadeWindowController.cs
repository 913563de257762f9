/*
 * Fades a full-screen black Image found at "CanvasGame/FadeWindow". FadeOut raises alpha from 0 to
 * a target in steps of intervalTick; FadeIn lowers it from the current alpha to 0 and then runs an
 * optional callback. Both run as coroutines on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeWindowController : MonoBehaviour {

	public delegate void OnCallback();

	[SerializeField] private float intervalTick = 0.025f;

	private Image imageBG;

	const float intervalDefaultFade = 0.5f;

	/// <summary>
	/// シーン上のフェードウインドウを取得
	/// </summary>
	/// <returns></returns>
	public static FadeWindowController GetInstance()
	{
		GameObject fadeWindow = GameObject.Find("CanvasGame/FadeWindow");
		if (fadeWindow != null)
		{
			return fadeWindow.GetComponent<FadeWindowController>();
		}
		return null;
	}

	// Use this for initialization
	void Awake () {
		imageBG = GetComponent<Image>();
	}
	
	void Start () {
	}

	void Update () {
	}

	void SetFadeAlpha(float alpha)
	{
		imageBG.color = new Color(0f, 0f, 0f, alpha);
	}

	/// <summary>
	/// フェードアウト処理
	/// </summary>
	/// <param name="percent"></param>
	/// <param name="interval"></param>
	public void FadeOut(float percent, float interval)
	{
		gameObject.SetActive(true);
		StartCoroutine(StartFadeOut(percent, interval));
	}
	private IEnumerator StartFadeOut(float percent, float interval)
	{
		SetFadeAlpha(0);
		gameObject.SetActive(true);
		// 表示設定
		int count = (int)(interval / intervalTick);
		float alphaStep = percent / count;
		for(int i = 0; i < count; i++)
		{
			SetFadeAlpha(alphaStep * i);
			yield return new WaitForSeconds(intervalTick);
		}
		SetFadeAlpha(percent);
	}

	/// <summary>
	/// 即座にフェードを解除
	/// </summary>
	/// <param name="interval"></param>
	public void Hide(float interval = intervalDefaultFade)
	{
		FadeIn(interval);
	}
	/// <summary>
	/// フェードイン処理
	/// </summary>
	public void FadeIn(float interval, OnCallback callback = null)
	{
		StartCoroutine(StartFadeIn(interval, callback));
	}

	private IEnumerator StartFadeIn(float interval, OnCallback callback)
	{
		// It starts from the current alpha, so a partial fade returns smoothly; Max keeps alpha
		// from going below 0.
		float currentAlpha = imageBG.color.a;
		gameObject.SetActive(true);
		// 表示設定
		int count = (int)(interval / intervalTick);
		float alphaStep = currentAlpha / count;
		for (int i = 0; i < count; i++)
		{
			SetFadeAlpha(Mathf.Max(0, currentAlpha - alphaStep * i));
			yield return new WaitForSeconds(intervalTick);
		}
		SetFadeAlpha(0);
		if (callback != null)
		{
			callback();
		}
	}
}
