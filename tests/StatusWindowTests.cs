using Xunit;

namespace DarkBloodTests
{
    public class StatusWindowTests
    {
        const string Gear = "102:1,202:0,0:0,0:0,0:0,259:0"; // ダガー+1 (atk 6, agi 2), 鉄の盾 (def 4, agi -1), 疾風の指輪 (agi 3)

        static Session Start(params (string, object)[] more)
        {
            Session s = new Session();
            s.Save(("PlayerData.PlayerHp", 25), ("PlayerData.PlayerMaxHp", 25), ("EquipLoad.DataList", ""), ("EquipLoad.EquipList", Gear));
            s.Continue(more);
            return s;
        }

        [Fact]
        public void TheWindowShowsTotalsWithGearAndTheGrowthTypeGoesRound()
        {
            using Session s = Start(("PlayerData.PlayerAgi", 100));
            Assert.False(Session.Shown("textBleedCount"));   // on the bleed icon, hidden with it
            s.Refused("call PlayerData.ChengeGrowthTypeToNext");   // 成長タイプ変更 is in the status window
            string open = s.Run("call Button.StatusButtonClick");
            foreach (string shown in new[] { "righthandequiptext] ダガー+1", "lefthandequiptext] 鉄の盾", "acceequip02text] 疾風の指輪",
                "atktotaltext] 11", "deftotaltext] 9", "agitotaltext] 104", "equip_agitext] +4", "avoidratetext] 15%", "trapavoidratetext] 40%",
                "textGrowType] ファイター", "textGrowHp] 7" })
                Assert.Contains("[StatusWindow/" + shown, open);
            string wizard = s.Run("call PlayerData.ChengeGrowthTypeToNext");
            Assert.Contains("[StatusWindow/textGrowType] ウィザード", wizard);
            Assert.Contains("[StatusWindow/textGrowMag] 4", wizard);
            Assert.Contains("[StatusWindow/textGrowType] シーフ", s.Run("call PlayerData.ChengeGrowthTypeToNext"));
            Assert.Contains("[StatusWindow/textGrowType] ファイター", s.Run("call PlayerData.ChengeGrowthTypeToNext"));
            s.Run("call Button.StatusButtonClick");
            Assert.False(Session.Shown("StatusWindow"));
        }

        [Fact]
        public void StoneCutsTotalsAndRatesWhichAreCappedAt70And90()
        {
            using Session s = Start(("PlayerData.PlayerAgi", 700), ("PlayerData.IsStone", 1), ("PlayerData.CountStone", 5), ("ItemLoad.DataList", "9"));
            string stoned = s.Run("call Button.StatusButtonClick");
            foreach (string shown in new[] { "atktotaltext] 7", "deftotaltext] 6", "avoidratetext] 52%", "trapavoidratetext] 70%" })
                Assert.Contains("[StatusWindow/" + shown, stoned);
            s.Run("call Button.ItemButtonClick");
            s.Run("click Item1_0");
            s.Run("call ItemWindowController.UseItem");
            PlayerStatus status = Session.Find<PlayerStatus>();
            Assert.Equal((11, 9, 70, 90), (status.AtkTotal, status.DefTotal, status.AvoidRate, status.TrapAvoidRate));
        }

        [Fact]
        public void TheChosenGrowthTypeGivesItsGainsAtTheNextLevel()
        {
            using Session s = Start(("ItemLoad.DataList", "14"));
            s.Run("call Button.StatusButtonClick");
            s.Run("call PlayerData.ChengeGrowthTypeToNext");
            s.Run("call PlayerData.ChengeGrowthTypeToNext");
            s.Run("call Button.ItemButtonClick");
            s.Run("click Item1_0");
            s.Run("call ItemWindowController.UseItem");
            PlayerData p = Session.Player;
            Assert.Equal((2, 30, 30, 7, 6, 6, 9), (p.PlayerLv, p.PlayerMaxHp, p.PlayerHp, p.PlayerAtk, p.PlayerDef, p.PlayerMag, p.PlayerAgi));
        }

        [Fact]
        public void TheHelpExplainsEachBadStatusWithItsTurns()
        {
            using Session s = Start(("PlayerData.IsBleed", 1), ("PlayerData.CountBleed", 6), ("PlayerData.IsStone", 1), ("PlayerData.CountStone", 4),
                ("PlayerData.IsCurse", 1), ("PlayerData.CountCurse", 3));
            string[] help = { "出血状態　あと6ターン継続", "猛毒状態 / １ターン経過後にMaxHpの5％分", "マヒ状態 / 30％の確率", "石化状態　あと4ターンで死亡", "死の呪い状態　あと3ターンで死亡" };
            for (int i = 0; i < help.Length; i++)
            {
                Assert.Contains("[BadStatusHelp/BadStatusText] " + help[i], s.Run("call BadStatusHelpController.ShowHelp " + (i + 1)));
                s.Refused("call BadStatusHelpController.ShowHelp 1");   // the help lies over the icons until it is closed
                s.Run("call BadStatusHelpController.HideHelp");
                Assert.False(Session.Shown("BadStatusHelp"));
            }
        }
    }
}
