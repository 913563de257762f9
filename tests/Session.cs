// A game session for the tests: play/'s scenes and commands on a save file of the test's own,
// with Random seeded so that a run repeats.
using System;
using System.IO;
using System.Linq;
using DarkBloodPlay;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DarkBloodTests
{
    public sealed class Session : IDisposable
    {
        readonly string saveFile = Path.Combine(Path.GetTempPath(), "darkblood-test-" + Guid.NewGuid() + ".save");
        readonly Game game;
        public string Output = string.Empty;
        public Action Booted;   // runs when the program has started, before the first tap

        public Session(int seed = 1)
        {
            UnityEngine.Random.InitState(seed);
            Engine.LogWriter = TextWriter.Null;
            game = new Game(TextWriter.Null, saveFile);
        }

        /// <summary>Starts the program, as the player does.</summary>
        public string Boot()
        {
            StoryManager.IsFirstPlay = false;   // a new process: the game's statics start over
            string printed = Keep(game.Start());
            Booted?.Invoke();
            return printed;
        }

        /// <summary>A save that finished the tutorial and holds these keys; then boots and taps start.</summary>
        public string Continue(params (string key, object value)[] save)
        {
            Save(("PlayerData.IsFirstBoot", 0), ("TutorialController.IsPassed", 1), ("TutorialController.Phase", (int)TutorialController.Phase.Completed));
            Save(save);
            Boot();
            return Run("call TitleManager.OnClickStart");
        }

        /// <summary>Writes keys into the save file, as an earlier play would have left them.</summary>
        public void Save(params (string key, object value)[] values)
        {
            PreviewLabs.PlayerPrefs.FilePath = saveFile;
            foreach ((string key, object value) in values)
            {
                if (value is int i) PreviewLabs.PlayerPrefs.SetInt(key, i);
                else if (value is float f) PreviewLabs.PlayerPrefs.SetFloat(key, f);
                else PreviewLabs.PlayerPrefs.SetString(key, (string)value);
            }
            PreviewLabs.PlayerPrefs.Save();
        }

        /// <summary>Runs a command that must work and throw nothing.</summary>
        public string Run(string command)
        {
            string printed = Keep(game.Run(command));
            Assert.DoesNotContain("!!", printed);
            Assert.False(printed.StartsWith("no button") || printed.Contains("is not on the screen") || printed.Contains("can't be tapped") || printed.StartsWith("unknown"), command + ": " + printed);
            return printed;
        }

        /// <summary>One step forward; whatever happens on it is ignored or fled, until 進む shows again.</summary>
        public string Step()
        {
            string printed = Run("call NormalEvent.AdvanceEvent");
            for (int i = 0; i < 20 && !Shown("NormalButton_L"); i++)
            {
                if (Shown("RandomButton_R")) printed += Run("call RandomEvent.RandomEvent_R");
                else if (Shown("TresureButton_R")) printed += Run("call TresureEvent.TresureIgnore");
                else if (Shown("ShopButton_R")) printed += Run("call ShopEvent.IgnoreMode");
                else if (Shown("BattleButton_R")) printed += Run("call BattleEvent.EscapeMode");
                else break;
            }
            return printed;
        }

        /// <summary>Runs a command that the screen must refuse.</summary>
        public string Refused(string command)
        {
            string printed = game.Run(command);
            Assert.True(printed.StartsWith("no button") || printed.Contains("is not on the screen") || printed.Contains("can't be tapped"), command + ": " + printed);
            return printed;
        }

        string Keep(string printed)
        {
            Output += printed;
            return printed;
        }

        public static T Find<T>() where T : Component
        {
            return Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public static GameObject Object(string name) { return Game.FindObject(name); }
        public static bool Shown(string name) { GameObject go = Game.FindObject(name); return go != null && go.activeInHierarchy; }
        public static string Text(string name) { return Game.FindObject(name).GetComponent<Text>().text; }
        public static PlayerData Player { get { return PlayerData.GetInstance(); } }

        /// <summary>Calls each at every frame from now on, in Update, through scene loads: what a test sees between a command's frames.</summary>
        public static void Watch(Action each)
        {
            GameObject go = new GameObject("Watch");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<Watcher>().Each = each;
        }

        sealed class Watcher : MonoBehaviour
        {
            public Action Each;
            void Update() { Each(); }
        }

        public void Dispose()
        {
            Engine.Reset();
            File.Delete(saveFile);
        }
    }
}
