using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace DarkBloodTests
{
    public class OptionTests
    {
        static readonly (string, object)[] Hp = { ("PlayerData.PlayerHp", 25), ("PlayerData.PlayerMaxHp", 25) };
        static Color ColorOf(string text) { return Session.Object(text).GetComponent<UnityEngine.UI.Text>().color; }

        [Fact]
        public void VolumeAndFontAreHighlightedTheVolumeIsSavedAndBackToTitleLeaves()
        {
            using Session s = new Session();
            s.Continue(Hp);
            Assert.Contains("[OptionButton/OptionButtonText] 戻る", s.Run("call OptionWindowController.OnClickOption"));
            Assert.Equal(Color.green, ColorOf("textBgm3"));
            Assert.Equal("OnClickBgm takes Int32: x is not that", s.Run("call OptionWindowController.OnClickBgm x"));
            s.Run("call OptionWindowController.OnClickBgm 1");
            Assert.Equal((Color.white, Color.green), (ColorOf("textBgm3"), ColorOf("textBgm1")));
            s.Run("call OptionWindowController.OnClickFont 1");
            Assert.Equal((Color.white, Color.green), (ColorOf("textFontDot"), ColorOf("textFontNormal")));
            s.Run("call OptionWindowController.OnClickRanking");
            Assert.Contains("[OptionButton/OptionButtonText] Option", s.Run("call OptionWindowController.OnClickOption"));
            s.Run("call OptionWindowController.OnClickOption");
            Assert.Equal(Color.green, ColorOf("textBgm1"));
            Assert.Contains("== TitleScene ==", s.Run("call OptionWindowController.OnClickBackTitle"));
        }

        [Fact]
        public void RemovingAdsIsRefusedUnpaidAndOncePaidItsButtonIsGone()
        {
            using Session s = new Session();
            s.Continue(Hp);
            s.Run("call OptionWindowController.OnClickOption");
            Assert.Contains("[MainWindow/MainText] エラー：支払いが拒否されました。", s.Run("call OptionWindowController.OnClickAdDelete"));
            Assert.False(Session.Player.IsDeletedAd);

            s.Run("call OptionWindowController.OnClickOption");
            UnityPurchasing.PayNextPurchase();
            Assert.Contains("ご購入いただきありがとうございました。", s.Run("call OptionWindowController.OnClickAdDelete"));
            Assert.True(Session.Player.IsDeletedAd);
            s.Run("call OptionWindowController.OnClickOption");
            s.Refused("call OptionWindowController.OnClickAdDelete");
        }

        [Fact]
        public void ResettingAskFirstThenClearsTheSaveButKeepsCrystalsAndAdRemoval()
        {
            using Session s = new Session();
            s.Continue(("PlayerData.PlayerHp", 9), ("PlayerData.PlayerMaxHp", 40), ("PlayerData.CristalCount", 57), ("PlayerData.IsDeletedAd", 1),
                ("PlayerData.StageNumber", 3), ("PlayerData.GoldCount", 500));
            s.Run("call OptionWindowController.OnClickOption");
            Assert.Contains("よろしいですか？", s.Run("call OptionWindowController.OnClickDataResetAll"));
            s.Run("call OptionWindowController.OnClickDialogButtonR");
            Assert.False(Session.Shown("DialogWindow"));
            Assert.Equal(3, Session.Player.StageNumber);

            s.Run("call OptionWindowController.OnClickDataResetAll");
            Assert.Contains("== TitleScene ==", s.Run("call OptionWindowController.OnClickDialogButtonL"));
            s.Boot();
            PlayerData p = Session.Player;
            Assert.Equal((1, 30, 25, 57, true), (p.StageNumber, p.GoldCount, p.PlayerHp, p.CristalCount, p.IsDeletedAd));
            Assert.Contains("== StoryScene ==", s.Run("call TitleManager.OnClickStart"));
        }

        [Fact]
        public void ANameIsNeededIsCutToSixLettersAndShowsInTheStatus()
        {
            using Session s = new Session();
            s.Continue(Hp);
            s.Run("call OptionWindowController.OnClickOption");
            s.Run("call OptionWindowController.OnClickNameChange");
            s.Run("type NameInput");
            s.Refused("call OptionWindowController.OnCkickNameEntryOk");
            s.Run("type NameInput あいうえおかきく");
            Assert.Contains("[Hud/nameText] あいうえおか", s.Run("call OptionWindowController.OnCkickNameEntryOk"));
            Assert.Equal("あいうえおか", PreviewLabs.PlayerPrefs.GetString("PlayerData.PlayerName"));
        }

        [Fact]
        public void TheTutorialPagesTurnCloseAndLeadBackToTheTitle()
        {
            using Session s = new Session();
            s.Continue(Hp);
            s.Run("call OptionWindowController.OnClickOption");
            Assert.Contains("遊び方 1/4", s.Run("call OptionWindowController.OnClickTutorial"));
            Assert.Contains("遊び方 2/4", s.Run("call TutorialManager.OnClickNextTo2"));
            Assert.False(Session.Shown("Tutorial01"));
            Assert.Contains("遊び方 1/4", s.Run("call TutorialManager.OnClickBackTo1"));
            s.Run("call TutorialManager.OnClickBack");
            Assert.False(Session.Shown("Tutorial01"));

            s.Run("call OptionWindowController.OnClickTutorial");
            s.Refused("call TutorialManager.OnClickNextTo4");   // page 1 has no button to page 4
            s.Run("call TutorialManager.OnClickNextTo2");
            s.Run("call TutorialManager.OnClickNextTo3");
            s.Run("call TutorialManager.OnClickNextTo4");
            Assert.Contains("== TitleScene ==", s.Run("call TutorialManager.OnClickNextToTitle"));
        }
    }
}
