// The scene builders: what the Unity scenes held, made from the game's own classes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using static DarkBloodPlay.Build;

namespace DarkBloodPlay
{
    static partial class Scenes
    {
        /// <summary>
        /// Each builder is registered by scene name. Both story scenes share Story(): they differ
        /// only in the music, the text array and the credits text, and a null credits value means
        /// no credits panel is built.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("TitleScene", Title);
            Engine.RegisterScene("StoryScene", () => Story(SoundManager.BGM.Title, StoryTexts, null));
            Engine.RegisterScene("GameScene", GameScene);
            Engine.RegisterScene("EndingScene", () => Story(SoundManager.BGM.Ending, EndingTexts, "DarkBlood\nThank you for playing!"));
        }

        static void Title()
        {
            Sound();
            SceneFadeManager fade = Fade();
            // The same fade object is handed to the TitleManager here. In Story it goes to the
            // StoryManager, so each scene's manager uses the fade built in that scene.
            TitleManager title = Add<TitleManager>(Obj("TitleManager"), ("sceneFadeManager", fade));
            GameObject data = Obj("GameData");
            // GrowthTypeStatus is added to the same GameData object as PlayerData. PlayerData also
            // keeps a reference to the TitleManager made just above, so the title manager must be
            // built first.
            Add<PlayerData>(data, ("growthTypeStatus", data.AddComponent<GrowthTypeStatus>()), ("titleManager", title));
            GameObject canvas = Canvas("CanvasTitle");
            Txt("TitleText", canvas, "DarkBlood");
            Btn("StartButton", canvas, label: "タップしてスタート");
        }

        static readonly string[] StoryTexts =
        {
            "遥か昔、闇の血をひく一族は\n勇者を名乗る者に滅ぼされたという。",
            "それから数百年――\nplayernameは暗い洞窟の底で目を覚ました。",
            "ここから出る方法はただ一つ。\n闇の奥に潜む魔王シークを倒すことだ。",
        };

        static readonly string[] EndingTexts =
        {
            "国王バトスは倒れ、\n勇者の血脈と闇の血の因縁は終わりを告げた。",
            "playernameは光の下へと歩き出す。\nついに手にした、限りある命とともに――",
        };

        /// <summary>Story panels faded in one by one; the ending's last panel waits with the credits.</summary>
        static void Story(SoundManager.BGM bgm, string[] texts, string credits)
        {
            Sound();
            SceneFadeManager fade = Fade();
            GameObject canvas = Canvas("CanvasStory");
            List<StoryManager.StoryData> list = new List<StoryManager.StoryData>();
            // One full-screen panel is made per text, in array order, so list entry i holds the
            // panel for texts[i]. These entries set only panelStory. The opening story gets three
            // entries; the ending gets two plus the credits entry.
            for (int i = 0; i < texts.Length; i++)
            {
                GameObject panel = Stretch(Img("Story" + (i + 1), canvas).gameObject);
                Txt("StoryText", panel, texts[i]);
                list.Add(new StoryManager.StoryData { panelStory = panel });
            }
            // The credits panel is appended last, after every text panel. Its button starts
            // inactive and is stored as panelLastInput of that final entry only, so no other entry
            // has an input to show.
            if (credits != null)
            {
                GameObject panel = Stretch(Img("Credits", canvas).gameObject);
                Txt("StoryText", panel, credits);
                GameObject input = Btn("CreditsButton", panel, label: "タイトルへ");
                input.AddComponent<EndingWindowController>();
                input.SetActive(false);
                list.Add(new StoryManager.StoryData { panelStory = panel, panelLastInput = input });
            }
            GameObject skip = Stretch(Img("PanelForSkip", canvas).gameObject);   // over the panels, until the last one waits
            // The StoryManager gets the fade, the music choice, the ordered panel list and the
            // skip panel. Because it is created last, every panel it refers to already exists.
            Add<StoryManager>(Obj("StoryManager"), ("sceneFadeManager", fade), ("bgm", bgm),
                ("listStoryData", list), ("panelForSkip", skip));
        }
    }
}
