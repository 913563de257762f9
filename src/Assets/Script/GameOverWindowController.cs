/*
 * Runs the game-over flow. ShowWindow stops the music, plays the game-over sound, saves battle and
 * player state, and starts a coroutine that dims the screen and then shows the window with the
 * distance record. Each button ends in GameOverEnd with three flags. Rebirth spends
 * countRestartCrystal and keeps position and gold. RestartNoMinusGold spends
 * countRestartCrystalFromStartPoint and returns to the start point. Restart is free but halves
 * gold and returns to the start point. BackTitle resets and goes to the title. isButtonSelected
 * blocks a second choice until the next ShowWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GameOverWindowController : MonoBehaviour
{
	[SerializeField] NormalEvent _NormalEvent;
	[SerializeField] StageDataStatus _StageDataStatus;
	[SerializeField] private GameObject gameOverWindow;
	[SerializeField] private GameObject BuyStone;
	[SerializeField] private Text textMessage;
	private PlayerData playerData;
	private SoundManager soundManager;
	private FadeWindowController fadeWindowController;
	// 多重入力
    private bool isButtonSelected = false;

    /// <summary>
    /// The same value is both the fade duration and the coroutine's wait, so the window appears
    /// just as the fade finishes.
    /// </summary>
    [SerializeField]
	private float intervalShowGameOver = 2.5f;
	[SerializeField]
	private float fadeColorAlpha = 0.7f;
	[SerializeField]
	private int countRestartCrystal = 10;
	[SerializeField]
	private int countRestartCrystalFromStartPoint = 3;
	[SerializeField]
	private float intervalErrorMsg = 1.5f;

	public GameOverWindowController()
    {
	}

	void Awake ()
	{
		playerData = PlayerData.GetInstance();
		soundManager = SoundManager.GetInstance();
		fadeWindowController = FadeWindowController.GetInstance();
    }
	void Start ()
    {
    }

	void Update ()
    {
	}

	/// <summary>
	/// The flag is cleared first so every new game over allows one fresh choice. State is saved
	/// before anything is shown, so the moment of defeat is stored even if the player quits here.
	/// </summary>
	public void ShowWindow()
	{
		// 多重入力防止
		isButtonSelected = false;

		soundManager.StopBGM();
		soundManager.PlaySE(SoundManager.SE.Gameover);
		// 現状保存
		BattleEvent.GetInstance().Save();
		playerData.Save(true);

		_NormalEvent.SetMessage(string.Format("{0}は力尽きた...", playerData.PlayerName));
		StartCoroutine(ShowGameOverWindow());
	}

	void SetColorFade(float alpha)
    {
		_NormalEvent.ToutchCancelPanel.GetComponent<Image>().color = new Color(
			0, 
			0, 
			0,
			alpha);
	}

	IEnumerator ShowGameOverWindow()
    {
		// 入力を防止
		_NormalEvent.DisableInput();

		// フェードアウト
		fadeWindowController.FadeOut(fadeColorAlpha, intervalShowGameOver);
		yield return new WaitForSeconds(intervalShowGameOver);

		gameOverWindow.SetActive(true);
		BuyStone.SetActive(true);

		_NormalEvent.EnableInput(false);
		textMessage.text = string.Format("{0}は倒れた...", playerData.PlayerName);
		SetRecordText();
	}
	/// <summary>
	/// The comparison is strict. With a best of 120 and MeterCount 150, 150 is stored and "(New
	/// Record！)" is added. With MeterCount 120, nothing is stored and the suffix is empty.
	/// </summary>
	private void SetRecordText()
    {
		// ゲームオーバーの途中結果を表示
		bool isBestRecord = playerData.GetMaxStageWalkLength(playerData.StageNumber) < playerData.MeterCount;
		if (isBestRecord)
		{
			playerData.SetMaxStageWalkLength(playerData.StageNumber, playerData.MeterCount);
		}
		string bestRecordMessage = string.Format("今回の到達地点\n{0}  {1}m {2}", _StageDataStatus.GetStageName(playerData.StageNumber), playerData.MeterCount, (isBestRecord ? "(New Record！)" : string.Empty));
		_NormalEvent.SetMessage(bestRecordMessage);
	}



	/// <summary>
	/// The message stays for intervalErrorMsg seconds, then the record text replaces it and input
	/// comes back.
	/// </summary>
	IEnumerator ShowErrorMsg(string msg)
    {
        // 入力を防止
        _NormalEvent.DisableInput();

        _NormalEvent.SetMessage(msg);
        yield return new WaitForSeconds(intervalErrorMsg);
		SetRecordText();

        _NormalEvent.EnableInput(false);
    }

	public void OnClickRebirth()
	{
		// 2重入力防止
		if (isButtonSelected)
		{
			Debug.LogError("OnClickRebirth: already selected!");
			return;
		}
		// プレイヤー操作を無効
		_NormalEvent.DisableInput();

		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		// For example, with CristalCount 9 against a price of 10, no crystals are taken and
		// isButtonSelected stays false, so the player can still pick another option.
		if (playerData.CristalCount < countRestartCrystal)
		{
			StartCoroutine(ShowErrorMsg("魔石が足りません。"));
			// プレイヤー操作を有効
			_NormalEvent.EnableInput(false);
			return;
		}
		// The lock is set only after the price check passes, so a refused purchase never disables
		// the other buttons.
		isButtonSelected = true;

		//有料持ち込み消費
		playerData.MinusCrystal(countRestartCrystal);
		// 所持金の表示を更新
		_NormalEvent._PlayerStatus.ShowStatus(false);
		GameOverEnd(false, false, false);
	}

	public void OnClickRestartNoMinusGold()
	{
        // 2重入力防止
        if (isButtonSelected)
        {
            Debug.LogError("OnClickRestartNoMinusGold: already selected!");
            return;
        }
        // プレイヤー操作を無効
        _NormalEvent.DisableInput();

        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        if (playerData.CristalCount < countRestartCrystalFromStartPoint)
        {
            StartCoroutine(ShowErrorMsg("魔石が足りません。"));
            // プレイヤー操作を有効
            _NormalEvent.EnableInput(false);
            return;
        }
        isButtonSelected = true;

        //有料持ち込み消費
        playerData.MinusCrystal(countRestartCrystalFromStartPoint);
		// 所持金の表示を更新
		_NormalEvent._PlayerStatus.ShowStatus(false);
		GameOverEnd(false, true, false);
	}

	public void OnClickRestart()
	{
		// 2重入力防止
		if (isButtonSelected)
		{
			Debug.LogError("OnClickRestartNoMinusGold: already selected!");
			return;
		}
		// There is no cost check, so the lock is taken at once.
		isButtonSelected = true;

		// プレイヤー操作を無効
		_NormalEvent.DisableInput();

		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		GameOverEnd(true, true, false);
	}

	// タイトルへ戻るボタン
	public void OnClickBackTitle()
	{
		GameOverEnd(true, true, true);
	}

	private void CloseWindow()
    {
		gameOverWindow.SetActive(false);
		BuyStone.SetActive(false);
	}
	// ゲームオーバー処理を終了する
	public void GameOverEnd(bool isHalfGoldLost, bool isStageReset, bool isReturnTitle)
	{
		// Rebirth passes (false,false,false), RestartNoMinusGold passes (false,true,false),
		// Restart passes (true,true,false) and BackTitle passes (true,true,true). Every path fully
		// heals, adds a play count and saves.
		SetColorFade(0);
		// プレイヤー操作を無効
		_NormalEvent.DisableInput();
		// 現在値を最大値までに回復
		playerData.RecoveryComplete();
		// 通常復活時は所持金が半分減る
		if (isHalfGoldLost)
		{
			playerData.LostHalfGold();
		}
		// プレイ回数加算
		playerData.AddPlayCount();
		// 初期地点へ戻る
		if (isStageReset)
		{
			// Distance, game-over state, the battle flag and all cards are cleared before the save
			// below, so the saved data already holds the reset.
			playerData.ResetMeter();
			playerData.ResetGameOver();
			// ステージリセットならバトルフラグも解除
			BattleEvent.GetInstance().IsInBattle = false;
            CardManager.GetInstance().ResetCardAll();
		}
		BattleEvent.GetInstance().Save();
		playerData.Save(true);

		// タイトルへ戻るか
		if (isReturnTitle)
		{
			// This returns early, so the music, window and input are left for the scene change to
			// replace.
			StartMoveTitle(0f);
			return;
		}

		soundManager.RestartBGM();
		// プレイヤー操作を有効
		_NormalEvent.EnableInput(false);

		//Hide ウインドウフェードアウト
		fadeWindowController.Hide();
		// Window非表示
		gameOverWindow.SetActive(false);
		BuyStone.SetActive(false);
		// Clearing the first-event flag makes the stage's opening text run again after a reset.
		if (isStageReset)
		{
			// 最初のテキスト読み込みを行うステージにするための処理
			_NormalEvent.ResetFirstNormalEventFlag();
			_NormalEvent.GetNormalMode();
            return;
		}
		// Only Rebirth reaches this check, because every other button resets the stage. A fight
		// that was running resumes instead of normal mode.
		if (BattleEvent.GetInstance().IsInBattle)
		{
			// 強敵戦闘の場合
			BattleEvent.GetInstance().RestoreBattleStatus();
            return;
        }
		_NormalEvent.GetNormalMode();
	}

	// タイトルへ戻る処理
	public void StartMoveTitle(float wait = 0f)
    {
		// シーンのフェードアウト開始
		SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }
}
