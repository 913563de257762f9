using System.IO;
using UnityStub;
using Xunit;

namespace DarkBloodTests
{
    public class WalkTests
    {
        // The last event was the rest (index 202) and seed 1 draws the rest again on the first step: nothing happens.
        const string LastEvent = "NormalEvent.oldEventIndex";

        static void InOrder(string text, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                at = text.IndexOf(part, at);
                Assert.True(at >= 0, part + " missing or out of order in:\n" + text);
            }
        }

        [Fact]
        public void AStepWhereNothingHappensShowsTheStageMessageAndThenTheHalfWay()
        {
            using Session s = new Session(1);
            s.Continue((LastEvent, 202), ("PlayerData.MeterCount", 90), ("PlayerData.PlayerHp", 25), ("PlayerData.PlayerMaxHp", 25));
            string step = s.Run("call NormalEvent.AdvanceEvent");
            InOrder(step, "[Hud/meterText] 100", "冒険者は暗闇の奥へと進む...", "[MainWindow/MainText] 湿った空気が肌にまとわりつく...",
                "[MainWindow/MainText] 中間地点を突破した。");
            Assert.Equal("進む", Session.Text("NormalButton_LText"));
            Assert.True(Session.Shown("NormalButton_L") && Session.Shown("NormalButton_R"));
            Assert.Equal(100, Session.Player.MeterCount);
            Assert.Equal(1, Session.Player.PlayerTurn);
        }

        [Fact]
        public void PoisonAndBleedHurtOnAStepNotOnStartAndDyingOfThemOpensTheGameOverWindow()
        {
            using Session s = new Session(1);
            s.Continue((LastEvent, 202), ("PlayerData.IsPoision", 1), ("PlayerData.IsBleed", 1), ("PlayerData.CountBleed", 3),
                ("PlayerData.PlayerHp", 2), ("PlayerData.PlayerMaxHp", 25));
            Assert.Equal(2, Session.Player.PlayerHp);

            string step = s.Run("call NormalEvent.AdvanceEvent");
            InOrder(step, "湿った空気が肌にまとわりつく...", "冒険者は猛毒により1のダメージ。 / さらに出血により1のダメージ。",
                "冒険者は力尽きた...", "[GameOverWindowController/GameOverWindow/GameOverText] 冒険者は倒れた...");
            Assert.Equal(0, Session.Player.PlayerHp);
            Assert.Equal(2, Session.Player.CountBleed);
        }

        [Fact]
        public void TheLightPillarWarpsToTheNextStageAndTheReviewIsAskedAtStages2And5UntilRated()
        {
            using Session s = new Session(1);
            StringWriter game = new StringWriter();
            s.Continue(("PlayerData.MeterCount", 200), ("PlayerData.PlayerHp", 25), ("PlayerData.PlayerMaxHp", 25));
            Assert.Contains("[MainWindow/MainText] 魔法陣からまばゆい光が溢れている。 / これは時空を超えられる光の柱のようだ。", s.Output);
            Assert.Equal("飛び込む", Session.Text("NormalButton_LText"));
            Assert.True(Session.Shown("Warp"));

            string warp = s.Run("call NormalEvent.AdvanceEvent");
            InOrder(warp, "[Hud/stagename] 嘆きの地下水路", "[MainWindow/MainText] 嘆きの地下水路に転送された。", "[UIDialog/Button2/Text] 今はしない");
            Assert.Equal((2, 0), (Session.Player.StageNumber, Session.Player.MeterCount));
            Assert.False(Session.Shown("Warp"));
            s.Refused("call NormalEvent.AdvanceEvent");   // the dialog's panel lies over the whole screen
            Engine.Output = game;
            s.Run("call UIDialog.OnClickButton2");
            Assert.False(Session.Shown("UIDialog"));
            Assert.Equal("進む", Session.Text("NormalButton_LText"));
            s.Step();   // a step writes the save

            // from the goal of stage 4, twice: asked again, rated, then never asked
            for (int time = 0; time < 2; time++)
            {
                s.Save(("PlayerData.StageNumber", 4), ("PlayerData.MeterCount", 320));
                s.Boot();
                Engine.Output = game;
                s.Run("call TitleManager.OnClickStart");
                s.Run("call NormalEvent.AdvanceEvent");
                Assert.Equal(5, Session.Player.StageNumber);
                Assert.Equal(time == 0, Session.Shown("UIDialog"));
                if (time == 0) s.Run("call UIDialog.OnClickButton1");
                if (time == 0) s.Step();
            }
            Assert.Equal("OpenURL: market://details?id=com.example.darkblood\n", game.ToString().Replace("\r", ""));
        }
    }
}
