using System.Linq;
using Xunit;

namespace DarkBloodTests
{
    public class SaveTests
    {
        static string State()
        {
            PlayerData p = Session.Player;
            ItemLoad items = Session.Find<ItemLoad>();
            EquipLoad equip = Session.Find<EquipLoad>();
            CardManager cards = Session.Find<CardManager>();
            return string.Join(" ", p.StageNumber, p.MeterCount, p.GoldCount, p.CristalCount, p.PlayerHp,
                string.Join(",", items.ListItem), equip.GetStringEquipItemInfoList(equip.ListEquip.ToList()),
                equip.GetStringEquipItemInfoList(equip.ListItem), string.Join(",", Enumerable.Range(0, 5).Select(i => cards.GetCardStatus(i).CardID)));
        }

        [Fact]
        public void AfterAFewStepsQuittingAndStartingAgainShowsTheSameState()
        {
            using Session s = new Session(3);
            s.Continue(("ItemLoad.DataList", "1,2"));
            for (int i = 0; i < 4; i++) s.Step();
            Assert.True(Session.Player.MeterCount >= 40);
            string before = State();

            s.Boot();
            string again = s.Run("call TitleManager.OnClickStart");
            Assert.Contains("== GameScene ==", again);
            Assert.Equal(before, State());
        }
    }
}
