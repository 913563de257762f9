using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace DarkBloodTests
{
    public class SoundTests
    {
        internal static AudioSource Source(string field)
        {
            return (AudioSource)typeof(SoundManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundManager.GetInstance());
        }

        static string Start(Session s)
        {
            return s.Continue(("PlayerData.PlayerHp", 25), ("PlayerData.PlayerMaxHp", 25), ("PlayerData.StageNumber", 1), ("PlayerData.MeterCount", 0));
        }

        [Fact]
        public void TheMusicFollowsTheStoryTheDungeonAndABattle()
        {
            using Session s = new Session(2);   // seed 2: the first step meets a monster
            s.Boot();
            Assert.Contains("== StoryScene ==", s.Run("call TitleManager.OnClickStart"));
            Assert.Equal("BgmTitle", Source("audioSourceBGM").clip.name);
            Assert.True(Source("audioSourceBGM").isPlaying);

            Assert.Contains("♪ BGM BgmDungeon", Start(s));
            Assert.Contains("♪ BGM BgmBattle", s.Run("call NormalEvent.AdvanceEvent"));
            string fled = "";
            while (!Session.Shown("NormalButton_L")) fled += s.Run("call BattleEvent.EscapeMode");
            Assert.Contains("♪ BGM BgmDungeon", fled);
        }

        [Fact]
        public void ActionsPlayTheirSoundsAndTheVolumeIsKept()
        {
            using Session s = new Session(2);
            Start(s);
            Assert.Equal("♪ SE ButtonPush\n", s.Run("call OptionWindowController.OnClickOption").Replace("\r", "").Split("[")[0]);
            s.Run("call OptionWindowController.OnClickBgm 1");
            Assert.Equal((1f / 3, 1f / 3), (Source("audioSourceSE").volume, Source("audioSourceBGM").volume));
            s.Run("call OptionWindowController.OnClickOption");
            Assert.Contains("♪ SE ButtonPush\n♪ SE FootStep", s.Run("call NormalEvent.AdvanceEvent").Replace("\r", ""));
            Assert.Contains("♪ SE Blow", s.Run("drag " + Enumerable.Range(0, 5).First(i => Session.Find<CardManager>().GetCardStatus(i).CardName.StartsWith("打撃")) + " up"));

            s.Boot();
            Assert.Equal(1, SoundManager.GetInstance().Volume);
            Assert.Equal(1f / 3, Source("audioSourceBGM").volume);
        }
    }
}
