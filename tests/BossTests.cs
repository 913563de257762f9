using System.Linq;
using Xunit;

namespace DarkBloodTests
{
    public class BossTests
    {
        [Fact]
        public void TheBossMetreStartsTheBossBattleWithTheBossMusic()
        {
            using Session s = new Session(2);
            // At stage 1, meter 190 makes the next advance meet the boss.
            s.Continue(("PlayerData.MeterCount", 190), ("PlayerData.PlayerHp", 25), ("PlayerData.PlayerMaxHp", 25));
            string met = s.Run("call NormalEvent.AdvanceEvent");
            Assert.Contains("♪ BGM BgmBossBattle", met);
            Assert.Contains("オーガが現れた！", met);
            Assert.True(Session.Find<BattleEvent>().IsBossBattle());
        }

        [Fact]
        public void TheLastBossFadeLowersTheMusicFromTheVolumeTheOptionsSet()
        {
            using Session s = new Session(2);
            float loudest = 0;
            s.Booted = () =>
            {
                UnityEngine.AudioSource bgm = SoundTests.Source("audioSourceBGM");
                Session.Watch(() => loudest = System.Math.Max(loudest, bgm.volume));
            };
            // Stage 6 at meter 400 goes straight into the last boss fade.
            Assert.Contains("♪ BGM stopped", s.Continue(("SoundManager.volume", 1), ("PlayerData.StageNumber", 6), ("PlayerData.MeterCount", 400), ("PlayerData.PlayerHp", 5000), ("PlayerData.PlayerMaxHp", 5000)));
            // The fade never raises the music above a third of the volume set in the options.
            Assert.Equal(1f / 3, loudest);
        }

        [Fact]
        public void TheThreeLastBossesTalkAndTheLastOnesDefeatOpensTheEndingWhoseButtonReturnsToTheTitle()
        {
            using Session s = new Session(2);
            string fade = s.Continue(("PlayerData.StageNumber", 6), ("PlayerData.MeterCount", 400),
                ("PlayerData.PlayerHp", 5000), ("PlayerData.PlayerMaxHp", 5000), ("PlayerData.PlayerAtk", 5000));
            Assert.Contains("♪ BGM stopped", fade); // the boss fade: the music fades out, the screen goes black and back
            Assert.Contains("魔王シーク / 「不死の者よ。待っていたぞ！」", fade);
            // This ends when BattleEvent is gone after the scene change, or after 60 actions.
            for (int i = 0; i < 60 && Session.Find<BattleEvent>() != null; i++)
            {
                if (Session.Shown("ButtonNextMessage")) s.Run("call BattleEvent.OnClickNextMessage");
                else
                {
                    CardManager cards = Session.Find<CardManager>();
                    // Plays the first card whose ID ends in 0 to 4; 13 qualifies, while 15 and 16
                    // do not. With none, card 0 is played.
                    s.Run("drag " + Enumerable.Range(0, 5).FirstOrDefault(c => cards.GetCardStatus(c).CardID % 10 <= 4) + " up");
                }
            }
            string[] said = { "「さぁ、お前の全てを私にぶつけてみるがいい！」", "魔王シークを打ち据え", "魔王シーク / 「...完敗だ」", "「本当の...自由を手に...入れるのだ...」",
                "魔王シークを倒した。", "国王バトス / 「どうしてお前がここにいる？...なぜあそこを出られた...？」", "「親子共々、仲良くあの世で暮らすのだな！」",
                "国王バトスを倒した。", "♪ BGM BgmLastBossBattle", "ラルヴァ・バトス / 「再び醜いこの姿をさらす事になろうとは...」", "「許さん...我の中に取り込んでやる！」",
                "ラルヴァ・バトス / 「バカな...勇者の血脈が、こんな汚れた血に破れるとは...」", "ラルヴァ・バトス / 「ああ...ついに...私は...死ぬのか...」",
                "ラルヴァ・バトスを倒した。", "== EndingScene ==", "♪ BGM BgmEnding" };
            int at = 0;
            foreach (string line in said)
            {
                // Each search starts at the last match, so the lines must appear in this order.
                at = s.Output.IndexOf(line, at);
                Assert.True(at >= 0, line);
            }

            s.Run("call StoryManager.OnClickForSkip");
            // The first skip passes the story, and the second shows the credits button.
            Assert.Contains("[Credits/CreditsButton/CreditsButtonText] タイトルへ", s.Run("call StoryManager.OnClickForSkip"));
            Assert.Contains("== TitleScene ==", s.Run("call EndingWindowController.OnClick"));
            Assert.True(Session.Player.IsStageClear(6)); // as the title read the save
            // Clearing the last stage resets the meter to 0.
            Assert.Equal(0, Session.Player.MeterCount);
        }
    }
}
