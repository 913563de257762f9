/*
 * Runs the dungeon's random encounters, such as the potion seller, rest stop, chase, statues,
 * coffin, blacksmith and floor find. SelectEvent rolls an event type, and RandomEventRaise shows
 * its picture, message and two button labels. The left and right buttons then go to RandomEvent_L
 * and RandomEvent_R, which branch on the shared _eventType. Most accepted offers wait two seconds
 * in a coroutine, then call a *Decision method that rolls the outcome and sets _eventType to
 * EventEnd or EventBattle. A later waitSecond call or button press then returns to normal mode
 * through NormalEvent.GetNormalMode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using static BattleEvent;

public class RandomEvent : MonoBehaviour {

	public Text RandomButton_LText;
	public Text RandomButton_RText;
	public GameObject RandomButton_L;
	public GameObject RandomButton_R;
	public GameObject LeftButton;
	public GameObject RightButton;
	public GameObject Monster;
	public GameObject DeadMan02;
	public GameObject DeadMan03;
	public GameObject FloorTrap;
	public GameObject Devilstatue;
	public GameObject Godstatue;
	public GameObject Cemetary;
	public GameObject Gold;
	public GameObject Stone;
	public GameObject Blacksmith;

	public NormalEvent _NormalEvent;
	public TresureEvent _TresureEvent;
	public ShopEvent _ShopEvent;
	public BattleEvent _BattleEvent;
	public WarpWindowController  _WarpWindowController;
	public ItemData _ItemData;
	public Button _Button;

	[SerializeField]
	private SpriteAnimation dugeonAnim01;
	[SerializeField]
	private SpriteAnimation TrapAnim01;

	public enum EventType
	{
		Normal,
		Powerup,
		Heal,
		Chase,
		Floor,
		Warp,
		Skill,
		EventEnd,
		EventBattle,
		Devilstatue,
		Godstatue,
		Cemetary,
		Blacksmith,
	}
	/// <summary>
	/// Shared state between the raise, button and decision methods: RandomEventRaise sets it to the
	/// offered event, and the decisions move it to EventEnd or EventBattle. The next button press
	/// then ends the event instead of repeating it.
	/// </summary>
	public EventType	_eventType;
	/// <summary>
	/// These percentages are separate rolls tried in the order SelectEvent checks them, not shares
	/// of one total. A later value only applies when every earlier roll has failed.
	/// </summary>
	[SerializeField]
	[Header("イベント発生確率")]
	private int percentPowerup = 10;
	[SerializeField]
	private int percentHeal    = 15;
	[SerializeField]
	private int percentChase   = 15;
	[SerializeField]
	private int percentDevilstatue = 20;
	[SerializeField]
	private int percentGodstatue   = 30;
	[SerializeField]
	private int percentCemetary    = 35;
	[SerializeField]
	private int percentBlacksmith  = 40;

	/// <summary>
	/// Both are fetched in Start, so the button handlers need Start to have run before their first
	/// use.
	/// </summary>
	private PlayerData		playerData;
	private SoundManager	soundManager;

	/// <summary>
	/// Each roll is tried only if every earlier one failed, so the real odds shrink down the chain.
	/// Assuming DetectFromPercent(p) succeeds p% of the time, the defaults give Powerup 10%, Heal
	/// 13.5%, Chase about 11.5%, Devilstatue 13%, Godstatue about 15.6%, Cemetary about 12.7%,
	/// Blacksmith about 9.5%, and the Floor fallback about 14.2%. Normal is never returned.
	/// </summary>
	public EventType SelectEvent()
	{
		EventType eventType = EventType.Normal;
		
		if (Probability.DetectFromPercent(percentPowerup))
		{
			eventType = EventType.Powerup;
		}
		else if (Probability.DetectFromPercent(percentHeal))
		{
			eventType = EventType.Heal;
		}
		else if (Probability.DetectFromPercent(percentChase))
		{
			eventType = EventType.Chase;
		}
		else if (Probability.DetectFromPercent(percentDevilstatue))
		{
			eventType = EventType.Devilstatue;
		}
		else if (Probability.DetectFromPercent(percentGodstatue))
		{
			eventType = EventType.Godstatue;
		}
		else if (Probability.DetectFromPercent(percentCemetary))
		{
			eventType = EventType.Cemetary;
		}
		else if (Probability.DetectFromPercent(percentBlacksmith))
		{
		  eventType = EventType.Blacksmith;
		}
		else
		{
			eventType = EventType.Floor;
		}


		return eventType;
	}

	//　ランダムイベント
	public void RandomEventRaise (RandomEvent.EventType eventType)
	{
		// The type is stored first because RandomEvent_L and RandomEvent_R branch on it later. The
		// lines below hide the images of the other event kinds before this event's own sprite is
		// shown.
		_eventType = eventType;
		RandomButton_L.SetActive (true);
		RandomButton_R.SetActive (true);
		_NormalEvent.DeleteNormalImage();
		_TresureEvent.DeleteTresureImage();
		_ShopEvent.DeleteShopImage();
		_BattleEvent.DeleteBattleImage();
		_NormalEvent.ShopWindow.SetActive (false);
		_NormalEvent.ToutchCancelPanel.SetActive (false);
		Devilstatue.SetActive (false);
		Godstatue.SetActive (false);
		Cemetary.SetActive (false);
		DeadMan02.SetActive (false);
		DeadMan03.SetActive (false);

		switch (eventType)
		{
		case EventType.Powerup:
			int priceLevelUpPotion = 0;
			// The price shown here comes from the same formula that RandomEvent_L charges. The two
			// agree as long as the player's level does not change between the offer and the button
			// press.
			priceLevelUpPotion = GetPriceLevelUpPotion();
			_NormalEvent.SetMessage("亡者の薬師\n「力に飢えているな？...さらなる力を得られるこの薬、" + priceLevelUpPotion + "Ｇでどうだ？」");
			RandomButton_LText.text = "飲む";
			RandomButton_RText.text = "無視";
			DeadMan03.SetActive (true);
			break;
		case EventType.Heal:
			_NormalEvent.SetMessage("亡者の僧侶\n「少し休んでいくか？...オレが見張っててやるぜ」");
			RandomButton_LText.text = "休む";
			RandomButton_RText.text = "無視";
			DeadMan02.SetActive (true);
			break;
		// Chase shows no sprite. Accepting it starts a battle right away through ChaseDecision.
		case EventType.Chase:
			_NormalEvent.SetMessage("一瞬、何かが横切ったような...どうする？");
			RandomButton_LText.text = "追う";
			RandomButton_RText.text = "無視";
			break;

		case EventType.Devilstatue:
			_NormalEvent.SetMessage("邪神像\n「ナンジノ\u3000チヲ ワレニ\u3000ササゲヨ...」");
			RandomButton_LText.text = "捧げる";
			RandomButton_RText.text = "無視";
			Devilstatue.SetActive (true);
			break;
		case EventType.Godstatue:
			_NormalEvent.SetMessage("微笑みを浮かべた女神の石像だ...");
			RandomButton_LText.text = "祈る";
			RandomButton_RText.text = "無視";
			Godstatue.SetActive (true);
			break;
		case EventType.Cemetary:
			_NormalEvent.SetMessage("石棺がある。墓標によると高貴な者が眠っているようだ...");
			RandomButton_LText.text = "調べる";
			RandomButton_RText.text = "無視";
			Cemetary.SetActive (true);
			break;
		case EventType.Blacksmith:
			_NormalEvent.SetMessage("鍛冶屋のサイクロプス\n「持っている武具を鍛錬してやるぜ\n（本来の倍の強さまで強化可能）」");
			RandomButton_LText.text = "選ぶ";
			RandomButton_RText.text = "去る";
			Blacksmith.SetActive (true);
			break;
		// Floor also shows no sprite until FloorDecision picks the crystal or the trap.
		case EventType.Floor:
			_NormalEvent.SetMessage("床に光るものがある...どうする？");
			RandomButton_LText.text = "調べる";
			RandomButton_RText.text = "無視";
			Debug.Log("EventType.Floor");
			break;
		}
	}

	public void RandomEvent_L()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		// Accepting an offer usually shows ButtonScreen and starts a delayed coroutine that calls
		// the matching *Decision method. EventEnd and EventBattle are the states those decisions
		// leave behind, so pressing the button in those states only returns to normal mode.
		switch (_eventType)
		{
		case EventType.Normal:
			// For Normal, the return to normal mode happens in GetNormalMode, which Start hooked
			// to the end of dugeonAnim01.
			playerData.CountUpMeter (10);
			StartCoroutine (dugeonAnim01.StartAnimation());
			_NormalEvent.ToutchCancelPanel.SetActive (true);
			break;
		case EventType.Powerup:
			_NormalEvent.ButtonScreen.SetActive (true);
			int priceLevelUpPotion = 0;
			priceLevelUpPotion = GetPriceLevelUpPotion();
			// If the player cannot afford the potion, no gold is taken and the event closes after
			// two seconds. If they can, the gold is taken now and the level roll happens in
			// PowerupDecision.
			if (playerData.GoldCount >= priceLevelUpPotion)
			{
				_NormalEvent.SetMessage("薬を飲むと体が熱くなってきた...");
				DeadMan03.SetActive (false);
				playerData.MinusGold( priceLevelUpPotion );
				PlayerStatus.GetInstance().ShowStatus(false);
				StartCoroutine(waitforpowerup(2f));
			}
			else
			{
				_NormalEvent.SetMessage("なんだ...金が足りないじゃないか");
				StartCoroutine(waitSecond(2f));
			}
			break;
		case EventType.Heal:
			_NormalEvent.SetMessage( "しばらく横になった..." );
			_NormalEvent.ButtonScreen.SetActive(true);
			DeadMan02.SetActive (false);
			StartCoroutine(waitforheal(2f));
			break;
		case EventType.Chase:
			ChaseDecision ();
			break;

		case EventType.Godstatue:
			_NormalEvent.SetMessage( "女神像に祈りを捧げた..." );
			_NormalEvent.ButtonScreen.SetActive(true);
			StartCoroutine(waitforgoddess( 2f ));
			break;
		case EventType.Devilstatue:
			_NormalEvent.SetMessage( "邪神像に血を捧げた..." );
			_NormalEvent.ButtonScreen.SetActive (true);
			soundManager.PlaySE(SoundManager.SE.Monster_Cut);
			// Costs half of the current HP at once, before the outcome is rolled, with integer
			// division. For example, 37 HP gives 18 damage.
			playerData.AddDamage( playerData.PlayerHp / 2 );
			PlayerStatus.GetInstance().ShowStatus(false);
			StartCoroutine(waitfordevil(2f));
			break;
		case EventType.Cemetary:
			_NormalEvent.SetMessage("石棺の中を調べてみた...");
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine(waitforcemetary(2f));
			break;
		case EventType.Blacksmith:
			OnClickBlackSmith();
			break;

		case EventType.Floor:
			_NormalEvent.SetMessage("近づいて床を調べてみた...");
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine (waitforfloor (2f));
			break;
		// Both end states close the event from either button. The right button's EventEnd branch
		// opens warp mode instead.
		case EventType.EventEnd:
			_NormalEvent.GetNormalMode ();
			break;
		case EventType.EventBattle:
			_NormalEvent.GetNormalMode ();
			break;

	
		}
	}

	
	public void RandomEvent_R()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		// Declining an offer mostly closes the event after one second with no effect. Skill and
		// Warp are cases that other windows set, and they close those windows instead.
		switch (_eventType)
		{
		case EventType.Normal:
			break;
		case EventType.Powerup:
			_NormalEvent.SetMessage("亡者の薬師\n「チッ。意気地無しめ」");
			_NormalEvent.ButtonScreen.SetActive (true);

			StartCoroutine(waitSecond(1f));
			break;
		case EventType.Heal:
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine(waitSecond(1f));
			break;
		case EventType.Chase:
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine(waitSecond(1f));
			break;
		case EventType.Cemetary:
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine(waitSecond(1f));
			break;
		case EventType.Godstatue:
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine(waitSecond(1f));
			break;
		case EventType.Devilstatue:
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine(waitSecond(1f));
			break;
		case EventType.Blacksmith:
			// Clears the blacksmith flag that OnClickBlackSmith sets, so the equipment window goes
			// back to its usual behaviour.
			_NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsBlacksmith = false;
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine(waitSecond(1f));
			break;
		case EventType.Floor:
			_NormalEvent.ButtonScreen.SetActive (true);
			StartCoroutine (waitSecond (1f));
			break;
		case EventType.Skill:
			_NormalEvent.SetMessage ("どうする？");
			_NormalEvent.SkillWindow.SetActive (false);
			_BattleEvent.BattleEventRaise ();
			break;
		case EventType.Warp:
			_WarpWindowController.WarpWindow.SetActive (false);
			_NormalEvent.GetNormalMode ();
			break;
		case EventType.EventEnd:
			_WarpWindowController.WarpMode ();
			break;
		case EventType.EventBattle:
			_NormalEvent.GetNormalMode ();
			break;


		
		}

	}

	/// <summary>
	/// The roll only counts while the player is below PlayerLvMax. At the cap, the "tricked"
	/// message always appears, even though the gold is already spent.
	/// </summary>
	public void PowerupDecision()
	{
		_eventType = EventType.EventEnd;
		if(Probability.DetectFromPercent( 75)
		&& playerData.PlayerLv < PlayerData.PlayerLvMax)
		{
			playerData.LevelUpByItem();
			_NormalEvent.SetMessage("全身から力がみなぎる！\n" + playerData.PlayerName + "はレベルアップした！");
			soundManager.PlaySE(SoundManager.SE.LvUp);
			StartCoroutine(waitSecond(2f));
		}
		else
		{
			_NormalEvent.SetMessage("全身から力が抜けていく・・・\nどうやら騙されたようだ");
			StartCoroutine(waitSecond(2f));
		}
	}
		
		IEnumerator waitforpowerup( float sec )
		{
			yield return new WaitForSeconds( sec );
			PowerupDecision();
		}

	/// <summary>
	/// With a 60% roll, HP is fully restored. Otherwise half the gold is lost. In both cases the
	/// event ends through waitSecond.
	/// </summary>
	public void HealDecision()
	{
		_eventType = EventType.EventEnd;
		if(Probability.DetectFromPercent( 60))
		{
			_NormalEvent.SetMessage("目がさめると・・・\nなんと体力が全快していた！");
			playerData.RecoveryHpFull();
			soundManager.PlaySE(SoundManager.SE.HpRecoverry);
			StartCoroutine(waitSecond(2f));
		}
		else
		{
			_NormalEvent.SetMessage("目がさめると・・・\nなんと所持金が盗まれていた！");
			playerData.LostHalfGold();
			PlayerStatus.GetInstance().ShowStatus(false);
			StartCoroutine(waitSecond(2f));
		}
	}

		IEnumerator waitforheal( float sec )
		{
			yield return new WaitForSeconds( sec );
			HealDecision();
		}

	public void ChaseDecision()
	{
		// Sets EventBattle, so after the fight a press of either button returns to normal mode.
		_eventType = EventType.EventBattle;
		_BattleEvent.ShowEnemy (playerData.StageNumber, BattleEvent.EnemyType.Cross);
	}
	/// <summary>
	/// With a 70% roll, the card screen opens and the card level rises by one. If LevelUp returns
	/// false, only the "nothing happened" message is shown. The other 30% applies a curse.
	/// </summary>
	public void DevilStatueDecision()
	{
		_eventType = EventType.EventEnd;
		if(Probability.DetectFromPercent( 70 ))
		{
			CardManager.GetInstance().ShowCardScreen(false, true);
			string strMessage = "オマエ\u3000ニ\u3000チカラ\u3000ヲ\u3000アタエヨウ\nなんとカードが強化された！";
			if(CardManager.GetInstance().LevelUp(1))
			{
				soundManager.PlaySE(SoundManager.SE.CardMatch);
			}
			else
			{
				strMessage = "しかし、なにも起こらなかった...";
			}
			_NormalEvent.SetMessage(strMessage);
			StartCoroutine(waitSecond(2f));
		}
		else
		{
			_eventType = EventType.EventEnd;
			_NormalEvent.SetMessage("オマエ\u3000ノ\u3000イノチモ\u3000イタダコウ\nなんと呪われてしまった！");
			soundManager.PlaySE(SoundManager.SE.Monster_Curse);
			playerData.SetCurse();
			playerData.IsCursedInThisBattle = false;
			StartCoroutine(waitSecond(2f));
		}

	}
		IEnumerator waitfordevil( float sec )
		{
			yield return new WaitForSeconds( sec );
			DevilStatueDecision();
		}

	/// <summary>
	/// Rolls are chained: 45% status cure, then 15% of the rest (8.25% overall) level-up plus cure.
	/// The remaining 46.75% hides the statue and starts a goddess battle with no waitSecond, so the
	/// battle takes over the screen.
	/// </summary>
	public void PrayDecision()
	{
		_eventType = EventType.EventEnd;
		if(Probability.DetectFromPercent( 45))
		{
			_NormalEvent.SetMessage("優しい光が全身を包み込む。\nなんと全てのステータス異常が回復した！");
			playerData.RecoveryAllStatus();
			soundManager.PlaySE(SoundManager.SE.HpRecoverry);
			StartCoroutine(waitSecond(3f));
		}
		else if( Probability.DetectFromPercent( 15 ))      //　レベルアップ
		{
			_NormalEvent.SetMessage("優しい光が全身を包み込む。\n" + playerData.PlayerName + "はレベルアップした！\nさらに全てのステータス異常が回復した！");
			playerData.LevelUpByItem ();
			playerData.RecoveryAllStatus();
			soundManager.PlaySE(SoundManager.SE.LvUp);
			StartCoroutine(waitSecond(3f));
		}
		else
		{
			_eventType = EventType.EventEnd;
			Godstatue.SetActive(false);
			_NormalEvent.ButtonScreen.SetActive (false);
			_BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Goddess);
		}

	}

	IEnumerator waitforgoddess(float sec)
	{
		yield return new WaitForSeconds (sec);
		PrayDecision ();
	}

	/// <summary>
	/// Chained rolls give gold 35%, crystals 13% (0.65×0.2), and an accessory 15.6% (0.52×0.3). The
	/// remaining 36.4% starts a battle.
	/// </summary>
	public void CemetaryDecision()
	{
		_eventType = EventType.EventEnd;
		if(Probability.DetectFromPercent( 35))    //　金
		{
			Gold.SetActive (true);
			int goldAmount = 0;
			// Gold grows with level. For example, level 7 gives 7×20 = 140 G.
			goldAmount = playerData.PlayerLv * 20;
			_NormalEvent.SetMessage("石棺には" + goldAmount + "Gが入っていた！");
			playerData.AddGold(goldAmount);
			soundManager.PlaySE(SoundManager.SE.TresureGet);
			StartCoroutine(waitSecond(3f));
		}
		else if(Probability.DetectFromPercent( 20))    //　魔石
		{
			Stone.SetActive (true);
			int crystalAmount = 0;
			crystalAmount = playerData.StageNumber * 2;
			_NormalEvent.SetMessage("石棺には魔石が入っていた！\n魔石を" + crystalAmount + "個手に入れた。");
			playerData.AddCrystal(crystalAmount);
			_NormalEvent.ButtonScreen.SetActive (true);
			soundManager.PlaySE(SoundManager.SE.TresureGet);
			StartCoroutine(waitSecond(3f));
		}
		else if(Probability.DetectFromPercent( 30))    //　アクセサリー
		{
			// The accessory branch leaves the rest of the flow, including closing the event, to
			// TresureEvent.GetAccessory.
			_TresureEvent.GetAccessory ();
		}
		else    //　戦闘
		{
			_eventType = EventType.EventBattle;
			_NormalEvent.ButtonScreen.SetActive (false);
			_BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Cemetary);
		}
	}
	IEnumerator waitforcemetary( float sec )
	{
		yield return new WaitForSeconds( sec );
		CemetaryDecision();
	}
	/// <summary>
	/// With a 35% roll, the player gets crystals equal to the stage number. Otherwise the trap
	/// animation plays, and its onFinished hook, set up in Start, calls FloorTrapDamage.
	/// </summary>
	public void FloorDecision()
	{
		_eventType = EventType.EventEnd;
		if(Probability.DetectFromPercent( 35))
		{
			Stone.SetActive (true);
			int crystalAmount = 0;
			crystalAmount = playerData.StageNumber;
			_NormalEvent.SetMessage("なんと魔石が落ちていた！\n魔石を" + crystalAmount + "個手に入れた。");
			playerData.AddCrystal(crystalAmount);
			_NormalEvent.ButtonScreen.SetActive (true);
			soundManager.PlaySE(SoundManager.SE.TresureGet);
			StartCoroutine(waitSecond(3f));
		}
		else
		{
			FloorTrap.SetActive (true);
			_NormalEvent.SetMessage("なんと鋭いトゲが飛び出してきた！！");
			_NormalEvent.ButtonScreen.SetActive (true);
			soundManager.PlaySE(SoundManager.SE.Stab);
			StartCoroutine( TrapAnim01.StartAnimation() );
		}
	}
	/// <summary>
	/// Runs when the trap animation finishes. StatusCalc is called first so that TrapAvoidRate
	/// reflects the current status. Input is disabled until waitSecond returns to normal mode.
	/// </summary>
	public void	FloorTrapDamage()
	{
		PlayerStatus playerStatus = PlayerStatus.GetInstance();
		playerStatus.StatusCalc();
		_NormalEvent.DisableInput();
		if (Probability.DetectFromPercent(playerStatus.TrapAvoidRate))
		{
			_NormalEvent.SetMessage( string.Format( "しかし、{0}は素早く身をかわした！", playerData.PlayerName ) );
			soundManager.PlaySE(SoundManager.SE.AttackMiss);
		}
		else
		{
			// Damage grows with the square of the stage. For example, stage 3 gives 3×3×5 = 45.
			int damage = playerData.StageNumber * playerData.StageNumber * 5;
			_NormalEvent.SetMessage( string.Format( "{0}は{1}のダメージを受けた。", playerData.PlayerName, damage ) );
			playerData.AddDamage(damage);
			soundManager.PlaySE(SoundManager.SE.MonsterAttack);
			_BattleEvent.StartPlayerGuardAnimation();
		}
		StartCoroutine(waitSecond(2f));
	}
	IEnumerator waitforfloor( float sec )
	{
		yield return new WaitForSeconds( sec );
		FloorDecision();
	}


	/// <summary>
	/// Shared ending for most outcomes: wait, then go back to normal mode.
	/// </summary>
	IEnumerator waitSecond(float sec)
	{
		yield return new WaitForSeconds(sec);
		_NormalEvent.GetNormalMode();
	}

	/// <summary>
	/// Only waits and does nothing afterwards.
	/// </summary>
	IEnumerator waitforSecond(float sec)
	{
		yield return new WaitForSeconds(sec);
	}

	/// <summary>
	/// Resets every sprite and both buttons of this component. The left button is enabled again
	/// before it is hidden, so it starts enabled the next time it is shown.
	/// </summary>
	public void DeleteRandomImage()
	{
		DeadMan02.SetActive (false);
		DeadMan03.SetActive (false);
		Stone.SetActive (false);
		_Button.EnableButton (RandomButton_L, true);
		RandomButton_L.SetActive (false);
		RandomButton_R.SetActive (false);
		FloorTrap.SetActive (false);
		Devilstatue.SetActive (false);
		Godstatue.SetActive (false);
		Cemetary.SetActive (false);
		Blacksmith.SetActive (false);
	}

	
	// Use this for initialization
	void Start ()
	{
		playerData      = PlayerData.GetInstance();
		soundManager    = SoundManager.GetInstance();
		// These hooks join the animations to the event flow: the dungeon walk returns to normal
		// mode, and the trap animation deals its damage when it ends.
		dugeonAnim01.onFinished += _NormalEvent.GetNormalMode;
		TrapAnim01.onFinished += FloorTrapDamage;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Price grows with the square of the level. For example, level 4 gives 4×4×5 = 80 G.
	/// </summary>
	public int GetPriceLevelUpPotion()
	{
		return playerData.PlayerLv * playerData.PlayerLv * 5;
	}

	/// <summary>
	/// Sets the blacksmith flag before opening the item screen so the equipment window is in
	/// blacksmith mode. RandomEvent_R clears it again.
	/// </summary>
	public void OnClickBlackSmith()
	{
		_NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsBlacksmith = true;
		_Button.ItemButtonClick();
	}
}
