using UnityEngine.Purchasing;
using Xunit;

namespace DarkBloodTests
{
    public class CrystalShopTests
    {
        static readonly (string, object)[] Crystals20 = { ("PlayerData.PlayerHp", 25), ("PlayerData.PlayerMaxHp", 25), ("PlayerData.CristalCount", 20) };

        [Fact]
        public void AnUnpaidPurchaseShowsTheErrorAPaidOneAddsTheCrystalsAndTheAdAddsTen()
        {
            using Session s = new Session();
            s.Continue(Crystals20);
            s.Refused("call PlayerData.AddCrystal 500");   // only what a button calls can be tapped
            s.Refused("call StoneAddController.AddCrystalByWatchMovie");
            s.Run("call WarpWindowController.WarpMode");
            string shop = s.Run("call StoneAddController.StoneAddMode");
            Assert.Contains("[StoneAddWindow/StoneBuyChoice02] 魔石を１００コ購入（１０コお得） / ３６０円", shop);
            s.Refused("call StoneAddController.OnClickBuy");
            s.Run("call StoneAddController.OnClickBuyItem 2");

            Assert.Contains("[StoneAddWindow/StoneAddText] エラー：支払いが拒否されました。", s.Run("call StoneAddController.OnClickBuy"));
            Assert.Equal(20, Session.Player.CristalCount);
            UnityPurchasing.PayNextPurchase();
            string paid = s.Run("call StoneAddController.OnClickBuy");
            Assert.Contains("[StoneAddWindow/StoneAddText] ご購入いただきありがとうございました。", paid);
            Assert.Contains("[Hud/cristalText] 120", paid);
            Assert.False(Session.Shown("LockScreen"));

            Assert.Contains("[Hud/cristalText] 130", s.Run("call StoneAddController.OnClickWatchAdMovie"));
            s.Run("call StoneAddController.OnClickClose");
            Assert.False(Session.Shown("StoneAddWindow"));
        }

        [Fact]
        public void TheThirtyPackIsNotSoldAndTheOptionButtonWaitsForTheShopToClose()
        {
            using Session s = new Session();
            s.Continue(Crystals20);
            s.Run("call WarpWindowController.WarpMode");
            s.Run("call StoneAddController.StoneAddMode");
            s.Refused("call OptionWindowController.OnClickOption");
            s.Run("call StoneAddController.OnClickBuyItem 1");
            UnityPurchasing.PayNextPurchase();
            string none = s.Run("call StoneAddController.OnClickBuy");
            Assert.DoesNotContain("StoneAddText", none);
            Assert.Equal(20, Session.Player.CristalCount);
            s.Run("call StoneAddController.OnClickClose");
            s.Run("call OptionWindowController.OnClickOption");
        }
    }
}
