using System.Linq;
using Xunit;

namespace DarkBloodTests
{
    public class BattleTests
    {
        /// <summary>A saved battle against a slime (monster 100) with these stats, cards in hand and other keys;
        /// act N (1-10) sets ActRateN to 100 so that the enemy always takes that action (0: none, the plain attack).</summary>
        internal static (string, object)[] Fight(int hp, int turn, string cards, int agi = 0, int act = 0, params (string, object)[] more)
        {
            (string, object)[] battle = { ("", 1), ("Battle.orgMonsterDataId", 100), ("Battle.MonsterName", "ブラッドスライム"),
                ("Battle.Turn", turn), ("Battle.Monsterhp", hp), ("Battle.Monstermaxhp", 50), ("Battle.Monsteratk", 5),
                ("Battle.Monstermag", 5), ("Battle.Monsteragi", agi), ("Battle.Actrate" + act.ToString("00"), 100),
                ("PlayerData.PlayerHp", 20), ("PlayerData.PlayerMaxHp", 25), ("CardManager.ListCardId", cards), ("CardManager.IsShowCardScreen", 0) };
            return battle.Concat(more).ToArray();
        }

        /// <summary>
        /// The card ID at hand position i.
        /// </summary>
        static int Card(int i) { return Session.Find<CardManager>().GetCardStatus(i).CardID; }

        [Fact]
        public void AMonsterMetOnTheWayIsBeatenWithCards()
        {
            using Session s = new Session(2); // seed 2: a キラービー (10 HP, turn 2) on the first step
            s.Continue();
            string met = s.Run("call NormalEvent.AdvanceEvent");
            Assert.Contains("キラービーが現れた！", met);
            Assert.Contains("[Battle/EnemyTurn/EnemyTurnText] 2", met);
            // The enemy gauge starts full.
            Assert.Equal(1f, Session.Object("EnemyGauge").GetComponent<UnityEngine.UI.Image>().fillAmount);

            // the blow's animation shows each of its three frames for its own interval before it finishes
            SpriteAnimation blow = Session.Object("attackAnimeBlowAnim").GetComponent<SpriteAnimation>();
            UnityEngine.UI.Image shown = Session.Object("attackAnimeBlow").GetComponent<UnityEngine.UI.Image>();
            bool finished = false;
            System.Collections.Generic.List<string> frames = new System.Collections.Generic.List<string>();
            blow.onFinished += () => finished = true;
            Session.Watch(() => { if (shown.gameObject.activeInHierarchy && !finished) frames.Add(shown.sprite.name); });
            string hit = s.Run("drag 2 up");
            Assert.Equal(new[] { "attackAnimeBlow1", "attackAnimeBlow2", "attackAnimeBlow3" }, frames.Distinct());
            // Frames 1 and 2 must be shown equally long.
            Assert.Equal(frames.Count(f => f == "attackAnimeBlow1"), frames.Count(f => f == "attackAnimeBlow2"));
            Assert.Contains("キラービーを打ち据え、7のダメージを与えた！", hit);
            Assert.Contains("[Battle/EnemyTurn/EnemyTurnText] 1", hit);
            // This is 3 of the bee's 10 HP left after the 7 damage.
            Assert.Equal(0.3f, Session.Object("EnemyGauge").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);

            string won = s.Run("drag 4 up");
            Assert.Contains("キラービーを倒した。 / 4の経験値と4ゴールドを獲得！", won);
            Assert.Contains("[Commands/NormalButton_L/NormalButton_LText] 進む", won);
            // The save held 30 gold before the 4 won.
            Assert.Equal(34, Session.Player.GoldCount);
        }

        [Fact]
        public void EveryStageAndArenaMeetsMonstersOfItsOwnRows()
        {
            for (int stage = 1; stage <= 10; stage++)
            {
                using Session s = new Session(2);
                System.IO.StringWriter log = new System.IO.StringWriter();
                UnityStub.Engine.LogWriter = log;
                // Stage 1 starts at meter 180, 3 at 220, 5 at 260 and 7 at 300. Even stages and 9
                // and 10 start at 0.
                int meter = stage % 2 == 1 && stage < 9 ? 160 + stage * 20 : 0;   // odd stages past half way
                string met = s.Continue(("PlayerData.StageNumber", stage), ("PlayerData.MeterCount", meter), ("PlayerData.PlayerHp", 5000), ("PlayerData.PlayerMaxHp", 5000));
                // Steps are taken until a monster appears, at most 40.
                for (int i = 0; i < 40 && !met.Contains("が現れた！"); i++) met += s.Step();
                Assert.Contains("が現れた！", met);
                // Reading the stage's monster rows must log no invalid entry.
                Assert.DoesNotContain("is invalidate", log.ToString());
            }
        }

        [Fact]
        public void HealGuardAndMergeTakeATurnADodgedHitHurtsNothingAndAMismatchedDropGoesBack()
        {
            using Session s = new Session(2);
            // The enemy agility of 200 is what makes the later blow miss.
            s.Continue(Fight(50, 9, "13,13,15,16,11", agi: 200));
            s.Refused("call BattleEvent.SkillMode"); // no three of a kind: the skill button stays dark

            // Merging two 13s gives card1 打撃Lv2 and costs a turn, taking it from 9 to 8.
            Assert.Contains("[CardArea/card1] 打撃Lv2", s.Run("drag 0 onto 1"));
            Assert.Equal(8, Session.Find<BattleEvent>()._MonsterData.Turn);
            s.Run("drag 2 onto 3");
            // Dropping 15 on 16 changes neither card and costs no turn.
            Assert.Equal((15, 16, 8), (Card(2), Card(3), Session.Find<BattleEvent>()._MonsterData.Turn));
            Assert.Contains("HPが5回復した！", s.Run("drag 2 up"));
            // HP goes 20 + 5 = 25, the maximum.
            Assert.Equal(25, Session.Player.PlayerHp);
            Assert.Contains("防御力が20％上がった！", s.Run("drag 3 up"));
            Assert.Contains("ブラッドスライムに攻撃をかわされた！", s.Run("drag 1 up"));
            Assert.Equal(50, Session.Find<BattleEvent>()._MonsterData.Monsterhp);
            // The turns run 9 to 8 for the merge, 7 for the heal, 6 for the guard and 5 for the
            // dodged blow.
            Assert.Equal(5, Session.Find<BattleEvent>()._MonsterData.Turn);
        }

        [Fact]
        public void SkillLightsWithThreeOfAKindATappedFourthIsLeftOutAndUsingItClosesTheWindow()
        {
            using Session s = new Session(2);
            s.Continue(Fight(50, 3, "13,13,13,13,15"));
            Assert.True(Session.Object("SkillButtonEffect").GetComponent<UnityEngine.UI.Image>().enabled);
            Assert.Contains("打撃スキルLv2 / 敵の残りターン数を2増やす / （カードをタップすれば対象から外せます）", s.Run("call BattleEvent.SkillMode"));
            Assert.Contains("打撃スキルLv1", s.Run("click card0"));
            // With card0 out, leaving card1 out too would leave two 13s, below three of a kind.
            s.Run("click card1"); // a third left out would leave two: refused
            Assert.Equal("打撃スキルLv1", Session.Text("SkillMainText").Split('\n')[0]);

            Assert.Contains("力を溜めて敵を打ち据えた！", s.Run("call BattleEvent.OnCkickUseSkill"));
            Assert.Equal(3, Session.Find<BattleEvent>()._MonsterData.Turn); // +1 by the skill, -1 for the turn
            // A card left out of the skill stays in the hand.
            Assert.Equal(13, Card(0));
            Assert.False(Session.Shown("SkillWindow"));
            s.Refused("call BattleEvent.OnCkickUseSkill");
        }

        [Fact]
        public void EscapeWorksFailsIsRefusedByABossAndOpensTheWarpInTheArena()
        {
            using (Session s = new Session(2))
            {
                s.Continue(Fight(50, 3, "13,13,15,16,11"));
                Assert.Contains("どうやら逃げ切れたようだ。", s.Run("call BattleEvent.EscapeMode"));
                Assert.False(Session.Find<BattleEvent>().IsInBattle);
            }
            using (Session s = new Session(2))
            {
                // An enemy agility of 50 makes the escape fail, where 0 let it succeed.
                s.Continue(Fight(50, 3, "13,13,15,16,11", agi: 50));
                string failed = s.Run("call BattleEvent.EscapeMode");
                Assert.Contains("しかし逃げられなかった！！", failed);
                Assert.Contains("ブラッドスライムの攻撃！", failed);
                Assert.True(Session.Find<BattleEvent>().IsInBattle);
            }
            using (Session s = new Session(2))
            {
                // Meter 200 makes this a boss battle, which cannot be fled.
                s.Continue(Fight(50, 3, "13,13,15,16,11", more: ("PlayerData.MeterCount", 200)));
                Assert.Contains("この戦いから逃げることはできない...", s.Run("call BattleEvent.EscapeMode"));
                Assert.True(Session.Find<BattleEvent>().IsInBattle);
            }
            using (Session s = new Session(2))
            {
                // Stage 9 is the arena, where escaping offers the warp.
                s.Continue(Fight(50, 3, "13,13,15,16,11", more: ("PlayerData.StageNumber", 9)));
                Assert.Contains("[WarpWindow/WarpMainText] 転送しますか？", s.Run("call BattleEvent.EscapeMode"));
            }
        }

        [Fact]
        public void EveryEnemyActionHappensAndGearThatResistsStopsTheBadStatus()
        {
            string[] said = { "ブラッドスライムの攻撃！", "ブラッドスライムは逃げ出した！", "ブラッドスライムの痛烈な一撃！", "ブラッドスライムは魔法をとなえた！",
                "ブラッドスライムのHPが10回復した！", "冒険者は猛毒状態になった。", "冒険者はマヒ状態になった。", "冒険者は10ターン後に石化するだろう。",
                "冒険者は出血状態になった。", "冒険者は10ターン後に死亡するだろう。", "すべてのカードがレベルダウンした！" };
            for (int act = 0; act <= 10; act++)
            {
                using Session s = new Session(3); // seed 3: the attacks (0, 2, 3) hit
                // Act 10 levels every card down, so card0 goes from 23 to 13.
                s.Continue(Fight(40, 1, "23,13,15,16,11", act: act));
                string turn = s.Run("drag 4 up");
                Assert.Contains(said[act], turn);
                PlayerData p = Session.Player;
                bool[] status = { !Session.Find<BattleEvent>().IsInBattle, p.IsPoison, p.IsParalysis, p.IsStone, p.IsBleed, p.IsCurse, Card(0) == 13 };
                // The status at index 0 belongs to act 1 (fleeing), indexes 1 to 5 to acts 5 to 9,
                // and index 6 to act 10.
                int[] where = { 1, 5, 6, 7, 8, 9, 10 };
                for (int i = 0; i < status.Length; i++) Assert.Equal(where[i] == act, status[i]);
                if (act == 0 || act == 2 || act == 3) Assert.True(p.PlayerHp < 20, act + ": " + turn);
            }
            for (int act = 5; act <= 9; act++)
            {
                using Session s = new Session(3);
                s.Continue(Fight(40, 1, "23,13,15,16,11", act: act, more: new (string, object)[] {
                    ("EquipLoad.DataList", ""), ("EquipLoad.EquipList", "131:0,205:0,0:0,0:0,0:0,0:0") }));
                Assert.Contains("しかし冒険者には効かなかった！", s.Run("drag 4 up"));
                PlayerData p = Session.Player;
                Assert.False(p.IsPoison || p.IsParalysis || p.IsStone || p.IsBleed || p.IsCurse);
            }
        }

        [Fact]
        public void StoneAndCurseKillWhenTheirCountRunsOut()
        {
            foreach ((string status, string died) in new[] { ("Curse", "死の呪いにかかって死んでしまった..."), ("Stone", "完全に石化して死んでしまった...") })
            {
                using Session s = new Session(2);
                // A count of 1 runs out on the first turn.
                s.Continue(Fight(50, 3, "13,13,15,16,11", more: new (string, object)[] { ("PlayerData.Is" + status, 1), ("PlayerData.Count" + status, 1) }));
                string turn = s.Run("drag 0 up");
                Assert.Contains(died, turn);
                Assert.Contains("[GameOverWindowController/GameOverWindow/GameOverText] 冒険者は倒れた...", turn);
                Assert.Equal(0, Session.Player.PlayerHp);
            }
        }

        [Fact]
        public void AWinPaysLevelsUpLiftsTheCurseOfThisBattleOnlyAndTakesTheDrop()
        {
            foreach (bool cursedHere in new[] { true, false })
            {
                using Session s = new Session(2);
                // HP 1 dies to one blow. The drop rate ties the drop to cursedHere.
                s.Continue(Fight(1, 3, "13,13,15,16,11", more: new (string, object)[] { ("Battle.Monstergold", 50), ("Battle.Monsterexp", 100),
                    ("Battle.Monsterdrop", 1), ("Battle.Droprate", cursedHere ? 100 : 0), ("ItemLoad.DataList", ""),
                    ("PlayerData.IsCurse", 1), ("PlayerData.CountCurse", 5), ("PlayerData.isCursedInThisBattle", cursedHere ? 1 : 0) }));
                string won = s.Run("drag 0 up");
                Assert.Contains("ブラッドスライムを倒した。 / 100の経験値と50ゴールドを獲得！", won);
                Assert.Contains("冒険者はレベルが 4になった！", won);
                // Gold goes 30 + 50 = 80, and 100 exp reaches level 4.
                Assert.Equal((80, 4), (Session.Player.GoldCount, Session.Player.PlayerLv));
                Assert.Equal(cursedHere, won.Contains("死の呪いが解除された！"));
                Assert.Equal(!cursedHere, Session.Player.IsCurse);
                Assert.Equal(cursedHere, won.Contains("ブラッドスライムは薬草を持っていた。") && won.Contains("薬草を入手した。"));
                // ID 1 is the 薬草 named in the drop message.
                Assert.Equal(cursedHere ? new[] { 1 } : new int[0], Session.Find<ItemLoad>().ListItem);
                Assert.Contains("[Commands/NormalButton_L/NormalButton_LText] 進む", won);
            }
        }
    }
}
