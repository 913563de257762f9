using System.Linq;
using Xunit;

namespace DarkBloodTests
{
    public class GameOverTests
    {
        // A save left at the game over window in a battle: 120 m, HP 0, five 打撃Lv3 cards, the goblin still standing.
        static (string, object)[] Fallen(int crystals) => new (string, object)[] {
            ("PlayerData.PlayerHp", 0), ("PlayerData.PlayerMaxHp", 25), ("PlayerData.MeterCount", 120), ("PlayerData.PlayerTurn", 15),
            ("PlayerData.GoldCount", 101), ("PlayerData.CristalCount", crystals), ("CardManager.ListCardId", "33,33,33,33,33"),
            ("CardManager.IsShowCardScreen", 1), ("", 1), ("Battle.orgMonsterDataId", 110), ("Battle.MonsterName", "ゴブリン"), ("Battle.Monsterhp", 5) };

        static string Cards() => string.Join(",", Enumerable.Range(0, 5).Select(i => Session.Find<CardManager>().GetCardStatus(i).CardName));

        static void AssertStageStartedAgain(string printed)
        {
            PlayerData p = Session.Player;
            Assert.Equal((0, 0, 25), (p.MeterCount, p.PlayerTurn, p.PlayerHp));
            Assert.False(Session.Find<BattleEvent>().IsInBattle);
            Assert.False(Session.Shown("GameOverWindow"));
            Assert.Contains("[Commands/NormalButton_L/NormalButton_LText] 進む", printed);
            Assert.DoesNotContain("Lv3", Cards());
        }

        [Fact]
        public void FallingToABossShowsTheReachedPlaceAndRebirthGoesOnWithTheSameBattle()
        {
            // seed 1: the ogre (boss at 200 m) takes three Lv3 blows, then its attack kills
            using Session s = new Session(1);
            s.Continue(("PlayerData.PlayerHp", 1), ("PlayerData.PlayerMaxHp", 25), ("PlayerData.MeterCount", 190), ("PlayerData.CristalCount", 12),
                ("CardManager.ListCardId", "33,33,33,33,33"), ("CardManager.IsShowCardScreen", 1));
            Assert.Contains("オーガが現れた！", s.Run("call NormalEvent.AdvanceEvent"));
            s.Run("drag 1 up");
            s.Run("drag 2 up");
            string fell = s.Run("drag 3 up");
            Assert.Contains("[GameOverWindowController/GameOverWindow/GameOverText] 冒険者は倒れた...", fell);
            Assert.Contains("今回の到達地点 / 魔物の洞窟  200m (New Record！)", fell);

            string rebirth = s.Run("call GameOverWindowController.OnClickRebirth");
            Assert.False(Session.Shown("GameOverWindow"));
            Assert.Contains("♪ BGM BgmBossBattle", rebirth);
            Assert.Contains("オーガが現れた！", rebirth);
            Assert.True(Session.Find<BattleEvent>().IsInBattle);
            Assert.Equal(80 - 3 * 8, Session.Find<BattleEvent>()._MonsterData.Monsterhp);
            Assert.Equal((2, 25, 200), (Session.Player.CristalCount, Session.Player.PlayerHp, Session.Player.MeterCount));
        }

        [Fact]
        public void FallingOnAWalkBelowTheBestIsNoRecordAndRebirthGoesOnWalking()
        {
            // seed 1: the first step meets the resting monk, ignored; the poison then takes the last HP
            using Session s = new Session(1);
            s.Continue(("PlayerData.PlayerHp", 1), ("PlayerData.PlayerMaxHp", 25), ("PlayerData.MeterCount", 50), ("PlayerData.IsPoision", 1),
                ("PlayerData.CristalCount", 10), ("PlayerData.listMaxStageWalkLength", "150,0,0,0,0,0,0,0,0,0"));
            s.Run("call NormalEvent.AdvanceEvent");
            string fell = s.Run("call RandomEvent.RandomEvent_R");
            Assert.Contains("冒険者は猛毒により1のダメージ。", fell);
            Assert.Contains("[MainWindow/MainText] 今回の到達地点 / 魔物の洞窟  60m\n", fell);

            string rebirth = s.Run("call GameOverWindowController.OnClickRebirth");
            Assert.Contains("[MainWindow/MainText] 暗闇はさらに奥へと続いている。", rebirth);
            Assert.True(Session.Shown("NormalButton_L"));
            Assert.Equal((0, 25, 60, false), (Session.Player.CristalCount, Session.Player.PlayerHp, Session.Player.MeterCount, Session.Player.IsPoison));
        }

        [Fact]
        public void TooFewCrystalsForRebirthChangeNothingAndRestartFromTheStartKeepsTheGold()
        {
            using Session s = new Session(1);
            Assert.Contains("冒険者は倒れた...", s.Continue(Fallen(5)));
            Assert.Equal(0.7f, Session.Find<FadeWindowController>().GetComponent<UnityEngine.UI.Image>().color.a);   // the screen darkened to the full fade
            string refused = s.Run("call GameOverWindowController.OnClickRebirth");
            Assert.Contains("[MainWindow/MainText] 魔石が足りません。", refused);
            Assert.Contains("今回の到達地点 / 魔物の洞窟  120m", refused);
            Assert.True(Session.Shown("GameOverWindow"));
            Assert.Equal((5, 0, 120), (Session.Player.CristalCount, Session.Player.PlayerHp, Session.Player.MeterCount));

            string restart = s.Run("call GameOverWindowController.OnClickRestartNoMinusGold");
            AssertStageStartedAgain(restart);
            Assert.Equal((2, 101), (Session.Player.CristalCount, Session.Player.GoldCount));
        }

        [Fact]
        public void RestartLosesHalfTheGoldAndNeedsNoCrystals()
        {
            using Session s = new Session(1);
            s.Continue(Fallen(2));
            Assert.Contains("魔石が足りません。", s.Run("call GameOverWindowController.OnClickRestartNoMinusGold"));
            Assert.Equal((2, 120), (Session.Player.CristalCount, Session.Player.MeterCount));

            string restart = s.Run("call GameOverWindowController.OnClickRestart");
            AssertStageStartedAgain(restart);
            Assert.Equal((2, 51), (Session.Player.CristalCount, Session.Player.GoldCount));
        }

        [Fact]
        public void BackToTheTitleLeavesTheStageStartedAgainWithHalfTheGold()
        {
            using Session s = new Session(1);
            s.Continue(Fallen(5));
            Assert.Contains("== TitleScene ==", s.Run("call GameOverWindowController.OnClickBackTitle"));

            string again = s.Run("call TitleManager.OnClickStart");
            Assert.DoesNotContain("倒れた", again);
            AssertStageStartedAgain(again);
            Assert.Equal((5, 51), (Session.Player.CristalCount, Session.Player.GoldCount));
        }
    }
}
