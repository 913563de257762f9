using Xunit;

namespace DarkBloodTests
{
    public class TitleTests
    {
        [Fact]
        public void NewSaveGoesThroughTheStoryIntoTheTutorialAndAStartAgainReturnsToGameScene()
        {
            using Session s = new Session();
            Assert.Contains("[StartButton/StartButtonText] タップしてスタート", s.Boot());
            string story = s.Run("call TitleManager.OnClickStart");
            Assert.Contains("== StoryScene ==", story);
            Assert.Contains("[Story1/StoryText] 遥か昔", story);
            Assert.Contains("[Story2/StoryText] それから数百年―― / 冒険者は暗い洞窟の底で目を覚ました。", s.Run("call StoryManager.OnClickForSkip"));
            s.Run("call StoryManager.OnClickForSkip");
            string game = s.Run("call StoryManager.OnClickForSkip");
            Assert.Contains("== GameScene ==", game);
            Assert.Contains("[MainWindow/MainText] 闇騎士 / 「暗黒の血をひく者よ」", game);

            s.Boot();
            string again = s.Run("call TitleManager.OnClickStart");
            Assert.DoesNotContain("StoryScene", again);
            Assert.Contains("== GameScene ==", again);
            Assert.Contains("闇騎士 / 「暗黒の血をひく者よ」", again);
        }
    

        [Fact]
        public void ALaterStartRestoresTheBattleInProgress()
        {
            using Session s = new Session(2);
            s.Continue();
            while (!Session.Shown("BattleButton_R")) s.Run("call NormalEvent.AdvanceEvent");
            string monster = Session.Find<BattleEvent>()._MonsterData.MonsterName;
            int hp = Session.Find<BattleEvent>()._MonsterData.Monsterhp;

            s.Boot();
            string again = s.Run("call TitleManager.OnClickStart");
            Assert.Contains(monster + "が現れた！", again);
            Assert.Contains("♪ BGM BgmBattle", again);
            Assert.True(Session.Find<BattleEvent>().IsInBattle);
            Assert.Equal(hp, Session.Find<BattleEvent>()._MonsterData.Monsterhp);
            Assert.Contains("逃げる", Session.Text("BattleButton_RText"));
        }
    }
}
