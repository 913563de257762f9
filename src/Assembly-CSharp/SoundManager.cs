/*
 * Plays the game's sound effects and background music through two AudioSources on one persistent
 * object, and keeps a saved master volume. Awake makes the first instance the shared one, destroys
 * later copies, fills two clip arrays indexed by the SE and BGM enums, then restores the volume.
 * GetInstance finds the object by name while the static reference is still empty. PlaySE and
 * PlayBGM look up clips in those arrays, and PlayBGM remembers the last requested track so repeat
 * requests are skipped and RestartBGM can replay it. FadeOutBGM and WaitCallback run coroutines on
 * this object, either lowering the music step by step or calling an action after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ゲーム内サウンドを再生管理を行う
public class SoundManager : MonoBehaviour
{
	//--------------------------------------------
	// 効果音タイプ
	//--------------------------------------------
	public enum SE
	{
		/// <summary>
		/// Each member's numeric value is an index into listAudioClip, so the order here matters. A
		/// new member also needs a clip registered in Awake, or GetSE returns null for it.
		/// </summary>
		Slash,									// 斬る
		Blow,									// 殴る
		Stab,									// 刺す
		Guard,									// 防御行動
		HpRecoverry,							// ＨＰ回復
		Magic_Thunder,							// 魔法(サンダー)
		Magic_Flame,							// 魔法(フレイム)
		Magic_Ice,								// 魔法(アイス)
		CardMatch,								// カードがマッチした
		SkillUse,								// スキル使用音
		AttackItem,								// 投擲アイテム	
		LvUp,                   				// レベルアップ
		Gameover,                   			// ゲームオーバー
		WinBattle,                  		// 戦闘に勝利
		MonsterAttack,              	// モンスターの物理攻撃
		MonsterSpell,               	// モンスターの魔法攻撃
		AttackMiss,             			// ダメージを外した
		Monster_Cry,						// モンスター鳴き声
		Monster_Cut,						// モンスター斬撃
		Monster_Curse,						// モンスター呪い
		Monster_palaly,						// モンスター麻痺
		Monster_Poison,						// モンスター毒攻撃
		Monster_Stone,						// モンスター石化
		TresureBomb,						// トレジャーボックスがばくは
		FootStep,							// 歩行時
		ButtonPush,							// ボタン実行音
		BlackSmith,							// 鍛冶ショップ開く
		TresureGet,							// トレジャー獲得
		
		/// <summary>
		/// Max is not a sound; it only gives the length of listAudioClip.
		/// </summary>
		Max,
	};

	//--------------------------------------------
	// BGMタイプ
	//--------------------------------------------
	public enum BGM
	{
		Battle,				// 戦闘開始
		BossBattle,			// ボス戦開始
		Dungeon,			// ダンジョン
		Title,				// タイトル
		LastBossBattle,		// ラスボス戦
		Ending,				// エンディング
		/// <summary>
		/// Max sizes listAudioClipBGM and, as the starting value of oldBGM, also means no track has
		/// been requested yet.
		/// </summary>
		Max,
	};

	//--------------------------------------------
	// パラメーター
	//--------------------------------------------
	private static SoundManager instance = null;			// インスタンス

	/// <summary>
	/// One source serves every effect, so PlaySE swapping its clip cuts off any effect still
	/// playing.
	/// </summary>
	[SerializeField] private AudioSource audioSourceSE;	// 効果音専用AudioSource
	/// <summary>
	/// Looping music source; besides the Volume setter, the fade coroutine also writes its volume
	/// directly.
	/// </summary>
	[SerializeField] private AudioSource audioSourceBGM;// BGM専用AudioSource
	/// <summary>
	/// Master volume in whole steps from 0 to MaxVolume. Setting it rescales both sources and saves
	/// the value, so both AudioSource fields must be assigned before Load makes the first
	/// assignment.
	/// </summary>
	public int Volume
	{
		get { return volume; }
		set
		{
			// Out-of-range values are clamped, not rejected: with MaxVolume 3, an input of 5
			// becomes 3 and -1 becomes 0.
			volume	= Mathf.Clamp( value, 0, MaxVolume );

			// Turns the step into a 0 to 1 fraction. With MaxVolume 3 and volume 2, volRate is
			// 1/3*2 ≈ 0.667; with volumeRateSE 0.5 the effect source then gets ≈ 0.333.
			float	volRate	= 1f / MaxVolume * volume;
			audioSourceSE.volume = volRate * volumeRateSE;
			audioSourceBGM.volume = volRate * volumeRateBGM;

			// Every assignment writes the value back to storage, including the restore in Load and
			// the one at the end of a fade.
			Save();
		}
	}

	//--------------------------------------------
	[HeaderAttribute( "音声ファイル" )]

	[SerializeField] private AudioClip audioClipSlash;				// 斬る
	[SerializeField] private AudioClip audioClipBlow;				// 殴る
	[SerializeField] private AudioClip audioClipStab;				// 刺す
	[SerializeField] private AudioClip audioClipGuard;				// 防御行動
	[SerializeField] private AudioClip audioClipHpRecoverry;		// ＨＰ回復
	[SerializeField] private AudioClip audioClipMagic_Thunder;		// 魔法(サンダー)
	[SerializeField] private AudioClip audioClipMagic_Flame;		// 魔法(フレイム)
	[SerializeField] private AudioClip audioClipMagic_Ice;			// 魔法(アイス)
	[SerializeField] private AudioClip audioClipCardMatch;			// カードがマッチした
	[SerializeField] private AudioClip audioClipSkillUse;			// スキル使用音
	[SerializeField] private AudioClip audioClipLevelUp;            // レベルアップ
	[SerializeField] private AudioClip audioClipGameover;           // ゲームオーバー
	[SerializeField] private AudioClip audioClipWinBattle;          // 戦闘に勝利
	[SerializeField] private AudioClip audioClipMonsterAttack;      // モンスターの物理攻撃
	[SerializeField] private AudioClip audioClipMonsterSpell;       // モンスターの魔法攻撃
	[SerializeField] private AudioClip audioClipAttackMiss;         // ダメージを外した
	[SerializeField] private AudioClip audioClipMonster_Cry;		// モンスター鳴き声
	[SerializeField] private AudioClip audioClipMonster_Cut;		// モンスター斬撃
	[SerializeField] private AudioClip audioClipMonster_Curse;		// モンスター呪い
	[SerializeField] private AudioClip audioClipMonster_palaly;		// モンスター麻痺
	[SerializeField] private AudioClip audioClipMonster_Poison;		// モンスター毒攻撃
	[SerializeField] private AudioClip audioClipMonster_Stone;		// モンスター石化
	[SerializeField] private AudioClip audioClipBombTreasureBox;    // トレジャーボックスがばくは
	[SerializeField] private AudioClip audioClipFootStep;			// 歩行時
	[SerializeField] private AudioClip audioClipButtonPush;			// ボタン実行
	[SerializeField] private AudioClip audioClipBlackSmith;			// 鍛冶ショップ開く
	[SerializeField] private AudioClip audioClipTresureGet;			// トレジャー獲得

	/// <summary>
	/// Music clips, copied into listAudioClipBGM in Awake.
	/// </summary>
	[SerializeField] private AudioClip audioClipBgmBattle;			// 戦闘開始
	[SerializeField] private AudioClip audioClipBgmBossBattle;		// ボス戦開始
	[SerializeField] private AudioClip audioClipBgmDungeon;			// ダンジョン
	[SerializeField] private AudioClip audioClipBgmTitle;			// タイトル
	[SerializeField] private AudioClip audioClipBgmLastBossBattle;	// ラスボス戦
	[SerializeField] private AudioClip audioClipBgmEnding;			// エンディング

	//--------------------------------------------
	[HeaderAttribute( "ボリューム調整（実行前に設定してください）" )]

	[SerializeField][Range(0,1)]private float	volumeRateSE	= 1.0f;		// 効果音ボリューム
	/// <summary>
	/// These multipliers (SE above, BGM here) are read only in the Volume setter, so changing them
	/// at run time takes effect on the next Volume assignment.
	/// </summary>
	[SerializeField][Range(0,1)]private float	volumeRateBGM	= 1.0f;		// BGMボリューム
	/// <summary>
	/// Number of volume steps; it is the divisor in the Volume setter.
	/// </summary>
	[SerializeField]private int	MaxVolume		= 3;						// 最大値
	/// <summary>
	/// Used only when neither store holds a value under KEY_VOLUME.
	/// </summary>
	[SerializeField] private int	DefaultVolume	= 3;					// デフォルト値
	/// <summary>
	/// Current step, kept so the end of a fade can reapply the full level after the coroutine
	/// lowered the source directly.
	/// </summary>
	private					int	volume;										// ボリューム

	//--------------------------------------------
	private AudioClip[] listAudioClip    = new AudioClip[(int)SE.Max];		// 再生可能一覧
	private AudioClip[] listAudioClipBGM = new AudioClip[(int)BGM.Max];		// 再生可能一覧
	/// <summary>
	/// Last track passed to PlayBGM. StopBGM does not clear it, and BGM.Max means nothing has been
	/// requested yet.
	/// </summary>
	private BGM			oldBGM			= BGM.Max;							// 直前に再生していたBGM

	/// <summary>
	/// Key used both for the PreviewLabs store and for Unity's PlayerPrefs, which Load reads as a
	/// fallback.
	/// </summary>
	private const string  KEY_VOLUME = "SoundManager.volume";				// 保存用キー

	//--------------------------------------------
	// BBGMフェードアウト
	//--------------------------------------------
	[SerializeField] private float	intervalFadeTick	= 0.025f;			// フェードアウト更新間隔

	//--------------------------------------------
	// インスタンスを取得する
	//--------------------------------------------
	public static SoundManager GetInstance()
	{
		// The cached reference is reused. Only while it is null is the scene searched for an
		// object named SoundManager, and null comes back if there is none or it lacks this
		// component.
		if ( instance == null )
		{
			GameObject	obj	= GameObject.Find( "SoundManager" );
			if ( null != obj )
			{
				instance	= obj.GetComponent<SoundManager>();
			}
		}

		return ( instance );
	}

	//--------------------------------------------
	// 起動時に１度だけ呼ばれる
	//--------------------------------------------
	void Awake()
	{
		// すでにインスタンスがある場合は削除している
		if ( instance != null && instance != this )
		{
			// A second copy, for example from loading a scene that contains one, removes its whole
			// GameObject and returns before registering anything. The first instance keeps its
			// clips, volume and BGM state.
			Destroy( gameObject );
			Debug.Log( "SoundManager is already exist! This object was destroyed." );
			return;
		}
		// Set before the registrations; DontDestroyOnLoad then keeps this object, and the clips
		// and state it holds, across scene loads.
		instance = this;

		//  シーンが切り替わっても削除されないオブジェクトとして登録
		DontDestroyOnLoad( gameObject );

		// 再生可能なSEを登録
		RegisterAudioClip( SE.Slash,			audioClipSlash );				// 斬る
		RegisterAudioClip( SE.Blow,				audioClipBlow );				// 殴る
		RegisterAudioClip( SE.Stab,				audioClipStab );				// 刺す
		RegisterAudioClip( SE.Guard,			audioClipGuard );				// 防御行動
		RegisterAudioClip( SE.HpRecoverry,		audioClipHpRecoverry );			// ＨＰ回復
		RegisterAudioClip( SE.Magic_Thunder,	audioClipMagic_Thunder );		// 魔法(サンダー)
		RegisterAudioClip( SE.Magic_Flame,		audioClipMagic_Flame );			// 魔法(フレイム)
		RegisterAudioClip( SE.Magic_Ice,		audioClipMagic_Ice );			// 魔法(アイス)
		RegisterAudioClip( SE.CardMatch,		audioClipCardMatch );			// カードがマッチした
		RegisterAudioClip( SE.SkillUse,			audioClipSkillUse );			// スキル使用音
		RegisterAudioClip( SE.LvUp,				audioClipLevelUp );				// レベルアップ
		RegisterAudioClip( SE.Gameover,			audioClipGameover );			// ゲームオーバー
		RegisterAudioClip( SE.WinBattle,		audioClipWinBattle );			// 戦闘に勝利
		RegisterAudioClip( SE.MonsterAttack,	audioClipMonsterAttack );		// モンスターの物理攻撃
		RegisterAudioClip( SE.MonsterSpell,		audioClipMonsterSpell );		// モンスターの魔法攻撃
		RegisterAudioClip( SE.AttackMiss,		audioClipAttackMiss );			// ダメージを外した
		RegisterAudioClip( SE.Monster_Cry,		audioClipMonster_Cry );			// モンスター鳴き声
		RegisterAudioClip( SE.Monster_Cut,		audioClipMonster_Cut );			// モンスター斬撃
		RegisterAudioClip( SE.Monster_Curse,	audioClipMonster_Curse );		// モンスター呪い
		RegisterAudioClip( SE.Monster_palaly,	audioClipMonster_palaly );		// モンスター麻痺
		RegisterAudioClip( SE.Monster_Poison,	audioClipMonster_Poison );		// モンスター毒攻撃
		RegisterAudioClip( SE.Monster_Stone,	audioClipMonster_Stone );		// モンスター石化
		RegisterAudioClip( SE.TresureBomb,		audioClipBombTreasureBox);      //トレジャーボックスがばくは
		RegisterAudioClip( SE.FootStep,			audioClipFootStep);				// 歩行時
		RegisterAudioClip( SE.ButtonPush,		audioClipButtonPush);			// ボタン実行
		RegisterAudioClip( SE.BlackSmith,		audioClipBlackSmith);			// 鍛冶ショップ開く
		RegisterAudioClip( SE.TresureGet,		audioClipTresureGet);			// トレジャー獲得

		// 再生可能なBGMを登録
		RegisterAudioClipBGM( BGM.Battle,			audioClipBgmBattle );		// 戦闘開始
		RegisterAudioClipBGM( BGM.BossBattle,		audioClipBgmBossBattle );	// ボス戦開始
		RegisterAudioClipBGM( BGM.Dungeon,			audioClipBgmDungeon );		// ダンジョン
		RegisterAudioClipBGM( BGM.Title,			audioClipBgmTitle );		// タイトル
		RegisterAudioClipBGM( BGM.LastBossBattle,	audioClipBgmLastBossBattle);// ラスボス戦
		RegisterAudioClipBGM( BGM.Ending,			audioClipBgmEnding );		// エンディング

		// 保存されているボリューム値を復元
		Load();
	}

	//--------------------------------------------
	// Use this for initialization
	//--------------------------------------------
	void Start()
	{
	}

	//--------------------------------------------
	// Update is called once per frame
	//--------------------------------------------
	void Update()
	{
	}

	//--------------------------------------------
	// 音を登録する
	//--------------------------------------------
	private void RegisterAudioClip( SE type, AudioClip audioClip )
	{
		// Stores by enum value, so registering the same type twice keeps the later clip.
		listAudioClip[(int)type] = audioClip;
	}

	//--------------------------------------------
	// BGMの音を登録する
	//--------------------------------------------
	private void RegisterAudioClipBGM( BGM type, AudioClip audioClip )
	{
		listAudioClipBGM[(int)type] = audioClip;
	}

	//--------------------------------------------
	// 音を取得する(効果音用)
	//--------------------------------------------
	private AudioClip GetSE( SE type )
	{
		// Returns null for a type that was never registered.
		return ( listAudioClip[(int)type] );
	}

	//--------------------------------------------
	// 音を再生する(効果音用)
	//--------------------------------------------
	public void PlaySE( SE type )
	{
		// Replacing the clip and calling Play restarts the single effect source, so only one
		// effect sounds at a time.
		audioSourceSE.clip = GetSE( type );
		audioSourceSE.Play();
	}

	//--------------------------------------------
	// 音を取得する(BGM用)
	//--------------------------------------------
	private AudioClip GetBGM( BGM type )
	{
		return ( listAudioClipBGM[(int)type] );
	}

	//--------------------------------------------
	// 音を再生する(BGM用)
	//--------------------------------------------
	public void PlayBGM( BGM type, bool isPlayForce = false )
	{
		// タイプが同一の場合は再生しない
		if ( oldBGM == type && isPlayForce == false )
		{
			// Same track and not forced: the music already playing continues instead of restarting
			// from the beginning.
			return;
		}
		// Recorded before playback, so GetCurrentBGM and RestartBGM still see this request after
		// StopBGM or a fade.
		oldBGM = type;

		audioSourceBGM.clip = GetBGM( type );
		// Music always loops; it ends only through StopBGM or a finished fade.
		audioSourceBGM.loop = true;
		audioSourceBGM.Play();
	}

	//--------------------------------------------
	// BGMを止める
	//--------------------------------------------
	public void StopBGM()
	{
		// Leaves oldBGM as it is, so a later PlayBGM with the same type is ignored unless forced;
		// RestartBGM passes true for that reason.
		audioSourceBGM.Stop();
	}

	//--------------------------------------------
	// 直前に再生していたBGMを再開する
	//--------------------------------------------
	public void RestartBGM()
	{
		// BGM.Max means PlayBGM was never called, so there is nothing to replay.
		if ( oldBGM == BGM.Max )
		{
			return;
		}
		PlayBGM( oldBGM, true );
	}

	//--------------------------------------------
	// 現在再生しているBGMを取得する
	//--------------------------------------------
	public BGM GetCurrentBGM()
	{
		// Returns the last requested track, which may already have been stopped or faded out.
		return ( oldBGM );
	}

	//--------------------------------------------
	// ボリューム値を保存する
	//--------------------------------------------
	private void Save()
	{
		// Called only from the Volume setter.
		PreviewLabs.PlayerPrefs.SetInt( KEY_VOLUME, volume );
	}

	//--------------------------------------------
	// ゲーム開始時に一度だけ呼ばれる
	// ボリューム値を取り出す
	//--------------------------------------------
	private void Load()
	{
		// PreviewLabsを利用して保存していたゲーム設定を取得する
		if (!PreviewLabs.PlayerPrefs.HasKey(KEY_VOLUME))
		{
			// The PreviewLabs store has no value, so Unity's PlayerPrefs is read instead, with
			// DefaultVolume if it has none either. Assigning through Volume then clamps the value,
			// applies it and saves it to the PreviewLabs store.
			Volume = PlayerPrefs.GetInt(KEY_VOLUME, DefaultVolume);
		}
		else
		{
			// Goes through the same setter, so a stored value outside 0..MaxVolume is clamped on
			// load.
			Volume = PreviewLabs.PlayerPrefs.GetInt(KEY_VOLUME, DefaultVolume);
		}
	}

	//--------------------------------------------
	// BGMをフェードアウトする
	//   intervalFadeTick = 0.025fなので40分割して処理をする
	// interval 再生時間(秒)
	//--------------------------------------------
	public void FadeOutBGM( float interval )
	{
		// The coroutine runs on this persistent object, so a fade continues across scene loads. A
		// track started by PlayBGM during the fade is lowered too and stopped when the fade ends,
		// after which the master volume is reapplied so the next track plays at full level.
		StartCoroutine( StartFadeOutBGM( interval ) );
	}

	//--------------------------------------------
	// BGMをフェードアウトする(コルーチン)
	//--------------------------------------------
	IEnumerator StartFadeOutBGM( float interval )
	{
		// Volume lost per tick. With volume 0.9, interval 1 and tick 0.025 there are 40 ticks,
		// each 0.0225 lower. An interval of 0 makes the step infinite, so the source drops to 0 on
		// the first tick.
		float changeVolume	= audioSourceBGM.volume / ( interval / intervalFadeTick );
		float vol = audioSourceBGM.volume;

		// ボリュームが０になるまで繰り返す
		while ( vol > 0f )
		{
			// Clamped at zero so the last step cannot go below it and the loop ends.
			vol = Mathf.Max( vol - changeVolume, 0f );

			// ボリュームを下げる
			audioSourceBGM.volume = vol;

			// ボリュームを下げる間隔時間待つ
			yield return new WaitForSeconds( intervalFadeTick );
		}

		//   フェードアウトが終了したら音楽を停止
		StopBGM();

		//   ボリュームを戻しておく
		Volume = volume;
	}

	//--------------------------------------------
	// コールバック処理
	//--------------------------------------------
	public void WaitCallback( float interval, System.Action action )
	{
		// The action runs once, interval seconds later, on this persistent object, so a scene load
		// in between does not cancel it.
		StartCoroutine( StartWaitCallback( interval, action ) );
	}

	//--------------------------------------------
	// コールバック処理(コルーチン)
	//--------------------------------------------
	IEnumerator StartWaitCallback( float interval, System.Action action )
	{
			// 待ち時間
			yield return new WaitForSeconds( interval );

			// コールバック処理
			action();
	}
}
