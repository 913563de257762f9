using System.Linq;
using Xunit;

namespace DarkBloodTests
{
    public class ItemWindowTests
    {
        const string Use = "call ItemWindowController.UseItem";

        static (string, object)[] Hp(int hp, params (string, object)[] more)
        {
            return more.Append(("PlayerData.PlayerHp", hp)).Append(("PlayerData.PlayerMaxHp", 25)).ToArray();
        }

        [Fact]
        public void AnItemIsShownUsedAndDiscardedAfterTheQuestion()
        {
            using Session s = new Session();
            s.Continue(Hp(10, ("ItemLoad.DataList", "1,8")));
            Assert.Contains("[ItemWindow/Item1_0] 薬草\n[ItemWindow/Item2_0] 毒消し草", s.Run("call Button.ItemButtonClick"));
            Assert.Contains("[ItemWindow/ItemMainText] 薬草 / HPを20回復する", s.Run("click Item1_0"));
            string used = s.Run(Use);
            Assert.Contains("薬草を使った！ / HPが15回復した。", used);
            Assert.Contains("[Hud/hpRatio] 25/25", used);
            Assert.Equal(new[] { 8 }, Session.Find<ItemLoad>().ListItem);

            s.Run("click Item1_0");
            Assert.Contains("本当に捨てますか？", s.Run("call ItemWindowController.OnClickDropButton"));
            s.Refused(Use);   // はい/いいえ lie over 使う/捨てる
            Assert.Contains("毒消し草 / 猛毒状態を治す", s.Run("call ItemWindowController.CancelDropItem"));
            s.Run("call Button.DeleteItemConfirmButton");
            Assert.False(Session.Shown("ItemConfirmButton_L"));
            Assert.Equal(new[] { 8 }, Session.Find<ItemLoad>().ListItem);
            s.Run("call ItemWindowController.OnClickDropButton");
            Assert.Contains("毒消し草を捨てた。", s.Run("call ItemWindowController.DropItem"));
            s.Run("call Button.DeleteItemConfirmButton");
            Assert.Empty(Session.Find<ItemLoad>().ListItem);
            s.Run("call Button.ItemButtonClick");
            Assert.False(Session.Shown("ItemWindow"));
        }

        [Fact]
        public void AnItemThatWouldDoNothingNowIsKept()
        {
            using Session s = new Session();
            s.Continue(Hp(25, ("ItemLoad.DataList", "1,4,8,9,10,5")));
            s.Run("call Button.ItemButtonClick");
            s.Refused(Use);
            string[] refusals = { "HPは満タンだ。", "今は完全回復状態だ。", "今は毒状態ではない。", "今は石化状態ではない。", "今は呪われていない。", "これは敵に効果があるアイテムだ。 / 戦闘中に使おう。" };
            for (int i = 0; i < refusals.Length; i++)
            {
                s.Run("click Item" + (i + 1) + "_0");
                Assert.Contains("[ItemWindow/ItemMainText] " + refusals[i], s.Run(Use));
            }
            Assert.Equal(new[] { 1, 4, 8, 9, 10, 5 }, Session.Find<ItemLoad>().ListItem);
        }

        [Fact]
        public void CuresFullRecoveryLevelUpAndTheCardBookWork()
        {
            using Session s = new Session();
            s.Continue(Hp(10, ("ItemLoad.DataList", "8,9,10,4,14,15"), ("PlayerData.IsPoision", 1), ("PlayerData.IsStone", 1), ("PlayerData.CountStone", 5),
                ("PlayerData.IsCurse", 1), ("PlayerData.CountCurse", 5), ("PlayerData.IsBleed", 1), ("PlayerData.CountBleed", 5)));
            s.Run("call Button.ItemButtonClick");
            PlayerData p = Session.Player;
            foreach (string cured in new[] { "体から毒が抜けていった。", "石になりかけた体が元に戻った。", "死の呪いが解けた。" })
            {
                s.Run("click Item1_0");
                Assert.Contains(cured, s.Run(Use));
            }
            Assert.False(p.IsPoison || p.IsStone || p.IsCurse);
            Assert.True(p.IsBleed);
            Assert.Equal(10, p.PlayerHp);
            s.Run("click Item1_0");
            Assert.Contains("HPと状態異常が全て回復した！", s.Run(Use));
            Assert.False(p.IsBleed);
            Assert.Equal(25, p.PlayerHp);
            s.Run("click Item1_0");
            Assert.Contains("レベルが1上がった！", s.Run(Use));
            Assert.Equal(2, p.PlayerLv);
            s.Run("click Item1_0");
            Assert.Contains("[CardArea/card0] 打撃Lv2", s.Run(Use));
            Assert.Empty(Session.Find<ItemLoad>().ListItem);
        }

        [Fact]
        public void TheRandomBoxCanLeaveOneHp()
        {
            using Session s = new Session(5); // seed 5: the box rolls 2, HP 1
            s.Continue(Hp(20, ("ItemLoad.DataList", "13")));
            s.Run("call Button.ItemButtonClick");
            s.Run("click Item1_0");
            string used = s.Run(Use);
            Assert.Contains("恐る恐る箱を開けてみた...", used);
            Assert.Contains("HPが1になってしまった！！", used);
            Assert.Equal(1, Session.Player.PlayerHp);
            Assert.Empty(Session.Find<ItemLoad>().ListItem);
        }

        [Fact]
        public void InBattleEachItemSpendsTheTurnAndTheEnemyItemsWork()
        {
            using Session s = new Session();
            s.Continue(Hp(10, ("ItemLoad.DataList", "12,1,7,11")));
            BattleEvent battle = Session.Find<BattleEvent>();
            battle.ShowEnemy(1, BattleEvent.EnemyType.Normal);
            s.Run("wait 3");
            int turn = battle._MonsterData.Turn;

            s.Run("call Button.ItemButtonClick");
            s.Run("click Item1_0");
            Assert.Contains("の残りターン数が3増えた！", s.Run(Use));
            Assert.Equal(turn + 3 - 1, battle._MonsterData.Turn);
            Assert.False(Session.Shown("ItemWindow"));
            s.Run("call Button.ItemButtonClick");
            s.Run("click Item1_0");
            Assert.Contains("HPが15回復した。", s.Run(Use));
            Assert.Equal(turn + 3 - 2, battle._MonsterData.Turn);
            s.Run("call Button.ItemButtonClick");
            s.Run("click Item1_0");
            Assert.Contains("のダメージをあたえた！", s.Run(Use));
            Assert.False(battle.IsInBattle);

            battle.ShowEnemy(1, BattleEvent.EnemyType.Normal);
            s.Run("wait 3");
            s.Run("call Button.ItemButtonClick");
            s.Run("click Item1_0");
            Assert.Contains("どうやら逃げ切れたようだ。", s.Run(Use));
            Assert.False(battle.IsInBattle);
            Assert.Empty(Session.Find<ItemLoad>().ListItem);
        }
    }
}
