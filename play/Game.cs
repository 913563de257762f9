// The host's part: starts the game at the title, reads one command a line as the player's taps and
// drags, lets the game run until it waits for the player, and prints the texts that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStub;

namespace DarkBloodPlay
{
    /// <summary>
    /// Keeps what has been printed so far, so that each command prints only what changed on the
    /// screen. Start resets the engine and loads the first scene, so it comes before any call to
    /// Run.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Everything printed goes here; the constructor also hands it to Engine.Output.
        /// </summary>
        readonly TextWriter output;
        /// <summary>
        /// The last value printed for each object path. An entry is dropped once its path is no
        /// longer visible, so a text that disappears and comes back with the same value is printed
        /// again.
        /// </summary>
        readonly Dictionary<string, string> shown = new Dictionary<string, string>();
        /// <summary>
        /// For each object, the value it shows now and the engine time at which it began to show
        /// it. Sample compares that time with MomentSeconds to hold back values that last only a
        /// moment.
        /// </summary>
        readonly Dictionary<GameObject, (string value, float since)> seen = new Dictionary<GameObject, (string, float)>();
        /// <summary>
        /// Sample writes its lines here during a command; Print writes the buffer out and empties
        /// it.
        /// </summary>
        readonly StringWriter screen = new StringWriter();
        /// <summary>
        /// Null makes the next Sample print the music line again, as Start and the show command
        /// need.
        /// </summary>
        string shownBgm;
        readonly List<string> sounds = new List<string>();   // sound effects played since the last frame
        /// <summary>
        /// When this differs from Engine.SceneLoads, Sample prints a scene header and forgets
        /// everything printed for the old scene; 0 forces that.
        /// </summary>
        int shownScene;
        /// <summary>
        /// Found lazily in Shows and cleared at each scene change, because it belongs to the
        /// objects of the scene it was found in.
        /// </summary>
        ItemStatus itemStatus;  // the scene's item table, for naming the bag and shop slots

        /// <summary>What the scene's InputFields call when the player types (OnValueChanged, OnEndEdit).</summary>
        internal static readonly Dictionary<InputField, Action[]> InputHandlers = new Dictionary<InputField, Action[]>();

        public Game(TextWriter output, string saveFile)
        {
            this.output = output;
            Engine.Output = output;
            // Each played AudioSource is compared with SoundManager's sound-effect source, so only
            // sound effects are collected here. The music is read from the BGM source in Bgm
            // instead.
            Engine.Played = source =>
            {
                SoundManager sound = SoundManager.GetInstance();
                // The SoundManager is looked up on each play, so the check follows whichever scene
                // is loaded; Build.Get reads the source field by reflection.
                if (sound != null && source == (AudioSource)Build.Get(sound, "audioSourceSE")) sounds.Add(source.clip.name);
            };
            // Saved preferences go to and come from saveFile.
            PreviewLabs.PlayerPrefs.FilePath = saveFile;
            Scenes.Register();
        }

        /// <summary>Boots the application: the title scene, as a fresh start of the program.</summary>
        public string Start(string scene = "TitleScene")
        {
            // Every piece of printed state is cleared below as well as the engine, so the first
            // print after Start shows the whole screen.
            Engine.Reset();
            InputHandlers.Clear();
            shown.Clear();
            seen.Clear();
            shownScene = 0;
            shownBgm = null;
            sounds.Clear();
            // The scene is loaded at once, then Settle lets it run until it waits for the player
            // and prints what it shows.
            Engine.LoadSceneNow(scene);
            return Settle();
        }

        /// <summary>Runs one command; returns what it printed. False from Quit means the player quit.</summary>
        public string Run(string line)
        {
            // The split stops after two parts, so the rest keeps its inner spaces: "type NameInput
            // ab cd" gives "type" and "NameInput ab cd".
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // A blank line prints nothing and does not advance the game.
            if (words.Length == 0) return string.Empty;
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string error = null;
            switch (words[0])
            {
                case "call": error = Call(rest); break;
                case "click": error = Click(rest); break;
                case "drag": error = Drag(rest); break;
                case "type": error = Type(rest); break;
                case "wait":
                    float seconds;
                    // The invariant culture makes "0.5" parse the same on every machine.
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) error = "wait needs seconds";
                    else
                    {
                        // The engine time advances by the given seconds, sampling the screen after
                        // each frame. Unlike the other commands, this does not Settle afterwards.
                        Engine.Wait(seconds, () => Sample());
                        return Print();
                    }
                    break;
                case "show":
                    // Forgetting what was printed makes Print repeat the scene header, the music
                    // and every visible value. Print's final Sample includes values that have
                    // stood for less than MomentSeconds.
                    shown.Clear();
                    shownScene = 0;
                    shownBgm = null;
                    return Print();
                default: error = "unknown command: " + words[0]; break;
            }
            // A failed command writes only its error and returns without Settle, so the game does
            // not run on.
            if (error != null)
            {
                output.WriteLine(error);
                return error;
            }
            // A command that succeeded lets the game run until it waits for the player again.
            return Settle();
        }

        string Settle()
        {
            // Sample is handed to the engine so the screen is sampled during the run and
            // short-lived values can be held back.
            Engine.Settle(() => Sample());
            return Print();
        }

        // ------------------------------------------------------------------ commands

        /// <summary>call [object:]Component.Method [args]: what a button's OnClick does.</summary>
        string Call(string rest)
        {
            string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "call Component.Method [args]";
            string target = parts[0], objectName = null;
            // An optional "object:" prefix limits the command to one button. For
            // "NormalButton_L:Button.OnClick", objectName is "NormalButton_L" and target is
            // "Button.OnClick".
            int colon = target.IndexOf(':');
            if (colon >= 0)
            {
                objectName = target.Substring(0, colon);
                target = target.Substring(colon + 1);
            }
            // The last dot separates the method, so "A.B.M" gives type name "A.B" and method "M".
            int dot = target.LastIndexOf('.');
            if (dot < 0) return "call Component.Method [args]";
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            string[] args = parts.Skip(1).ToArray();
            // Buttons.OnClick lists the buttons whose OnClick calls each "Type.Method". The
            // command is refused unless one of them calls it, and a named object must be among
            // them.
            if (!Buttons.OnClick.TryGetValue(typeName + "." + methodName, out string[] buttons)
                || (objectName != null && Array.IndexOf(buttons, objectName) < 0))
                return "no button calls " + (objectName == null ? "" : objectName + ":") + typeName + "." + methodName;
            // If the named object exists, only it has to be tappable. Otherwise any button on the
            // list may be.
            GameObject named = objectName == null ? null : FindObject(objectName);
            string[] tapped = named != null ? new[] { objectName } : buttons;
            // The call goes through only if a listed button is shown, not disabled and not
            // covered; Covered then names what lies over one of them.
            if (!tapped.Any(Tappable))
                return "no button for " + typeName + "." + methodName + " can be tapped now" + Covered(tapped);

            // Without an object name, the first active object in Engine.Objects that has a
            // MonoBehaviour of that type name is used. With a name, only the named object is
            // searched.
            MonoBehaviour component = null;
            foreach (GameObject go in objectName == null ? Engine.Objects : new[] { named })
            {
                if (go == null || !go.activeInHierarchy) continue;
                component = Engine.ComponentsOf(go).OfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == typeName);
                if (component != null) break;
            }
            if (component == null) return typeName + " is not on the screen";

            // This error stands unless an overload is invoked, or a failed conversion below
            // replaces it.
            string error = typeName + " has no handler " + methodName + " taking " + args.Length + " argument(s)";
            // Public instance methods with this name are tried in reflection order, and the first
            // one whose parameters fit is invoked.
            foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName))
            {
                ParameterInfo[] ps = method.GetParameters();
                // The argument count must lie between the number of required parameters and the
                // total number of parameters.
                if (args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional)) continue;
                // A method with a delegate parameter passes only when every parameter has an
                // argument, so such a parameter is never filled from its default.
                if (ps.Any(p => typeof(Delegate).IsAssignableFrom(p.ParameterType)) && args.Length < ps.Length) continue;
                object[] values = new object[ps.Length];
                try
                {
                    // Each argument is converted from its text with the invariant culture, so "3"
                    // becomes 3 for an int parameter. Missing trailing arguments take their
                    // declared defaults.
                    for (int i = 0; i < ps.Length; i++)
                        values[i] = i < args.Length ? Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture) : ps[i].DefaultValue;
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    // A failed conversion does not end the search. This message is reported only
                    // if no other overload fits.
                    error = methodName + " takes " + string.Join(", ", ps.Select(p => p.ParameterType.Name)) + ": " + string.Join(" ", args) + " is not that";
                    continue;
                }
                // Invoke reports a handler's exception through Engine.Fail instead of stopping the
                // host; the null return lets Run settle the game.
                Invoke(component, () => method.Invoke(component, values));
                return null;
            }
            return error;
        }

        /// <summary>": X lies over B" when a shown, enabled button B of these is covered.</summary>
        static string Covered(IEnumerable<string> buttons)
        {
            // Only the first listed button that is shown and enabled is checked, which gives text
            // such as ": LockScreen lies over NormalButton_L", or nothing.
            GameObject button = Engine.Objects.FirstOrDefault(go => buttons.Any(b => IsNamed(go, b)) && go.activeInHierarchy && Interactable(go));
            GameObject over = button == null ? null : Over(button);
            return over == null ? string.Empty : ": " + over.name + " lies over " + button.name;
        }

        /// <summary>click object: a tap on it (its EventTrigger or IPointerClickHandler).</summary>
        string Click(string name)
        {
            // FindObject prefers an active match, so an inactive one found here means no object of
            // that name is shown.
            GameObject go = FindObject(name);
            if (go == null || !go.activeInHierarchy) return name + " is not on the screen";
            GameObject over = Over(go);
            if (over != null) return name + " can't be tapped now: " + over.name + " lies over it";
            // Disabled behaviours are left out; components that are not Behaviours always count.
            List<IPointerClickHandler> handlers = Handlers<IPointerClickHandler>(go);
            if (handlers.Count == 0) return "nothing happens when " + name + " is tapped";
            foreach (IPointerClickHandler handler in handlers)
                Invoke(handler as UnityEngine.Object, () => handler.OnPointerClick(new PointerEventData { position = Position(go) }));
            return null;
        }

        /// <summary>drag N up | drag N onto M | drag N back: the cards are card0..card4.</summary>
        string Drag(string rest)
        {
            string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Card accepts "2" as well as "card2". Fewer than two words give the usage text.
            GameObject card = parts.Length >= 2 ? Card(parts[0]) : null;
            if (card == null) return "drag N up | drag N onto M | drag N back";
            Vector2 delta;
            // "up" moves the card one and a half of its heights upward; for a card 200 high, that
            // is 300.
            if (parts[1] == "up") delta = new Vector2(0, ((RectTransform)card.transform).rect.height * 1.5f);
            else if (parts[1] == "back") delta = new Vector2(0, 1);
            else if (parts[1] == "onto" && parts.Length == 3 && Card(parts[2]) != null)
                delta = Position(Card(parts[2])) - Position(card);
            else return "drag N up | drag N onto M | drag N back";
            // An inactive card is not checked for cover. Send then does nothing for it, because
            // Send skips inactive objects.
            GameObject over = card.activeInHierarchy ? Over(card) : null;
            if (over != null) return card.name + " can't be tapped now: " + over.name + " lies over it";

            // One event object goes through begin, ten equal drag steps and the end, so handlers
            // see its position build up. For a delta of (0, 300), each step moves 30 and the drag
            // ends 300 above where it began.
            PointerEventData data = new PointerEventData { position = Position(card) };
            Send<IBeginDragHandler>(card, h => h.OnBeginDrag(data));
            const int steps = 10;
            for (int i = 0; i < steps; i++)
            {
                data.delta = delta / steps;
                data.position = data.position + data.delta;
                Send<IDragHandler>(card, h => h.OnDrag(data));
            }
            Send<IEndDragHandler>(card, h => h.OnEndDrag(data));
            return null;
        }

        /// <summary>type object text: types into an InputField, then ends the edit.</summary>
        string Type(string rest)
        {
            // The text is split only at the first space, so the typed text may contain spaces.
            string[] parts = rest.Split(' ', 2);
            GameObject go = FindObject(parts[0]);
            InputField field = go != null && go.activeInHierarchy ? go.GetComponent<InputField>() : null;
            if (field == null) return parts[0] + " is no input field on the screen";
            // With no text given, the field is emptied. The text is set directly, then the
            // handlers registered for the field run in their stored order.
            field.text = parts.Length > 1 ? parts[1] : string.Empty;
            if (InputHandlers.TryGetValue(field, out Action[] handlers))
                foreach (Action handler in handlers) Invoke(field, handler);
            return null;
        }

        /// <summary>Shown, not a disabled button, and nothing drawn over it.</summary>
        static bool Tappable(string name)
        {
            // A single object with this name or path that is shown, enabled and uncovered is
            // enough.
            return Engine.Objects.Any(go => IsNamed(go, name) && go.activeInHierarchy && Interactable(go) && Over(go) == null);
        }

        /// <summary>An object by its name, or by its path below the canvas ("Hud/iconBleed").</summary>
        static bool IsNamed(GameObject go, string name)
        {
            // The path leaves out the root, so "Hud/iconBleed" matches CanvasUI/Hud/iconBleed.
            return go.name == name || Path(go, false) == name;
        }

        /// <summary>
        /// What takes a tap on the middle of go before go does: an image that catches taps and is drawn later
        /// (a later sibling, or within one) over that point, as a panel, a window or a lock over a button.
        /// </summary>
        static GameObject Over(GameObject go)
        {
            // Only the middle of go is tested, so an object covering one corner does not block it.
            Vector2 point = Middle(go.transform);
            // a tap on a part of a button (or of a card or slot) goes up to it; a window that stands for its buttons
            // is covered by what opens within it
            bool whole = Engine.ComponentsOf(go).Any(c => c is Selectable || c is IEventSystemHandler);
            // Only objects drawn after go can lie over it.
            foreach (GameObject other in DrawOrder().SkipWhile(o => o != go).Skip(1))
            {
                if (!other.activeInHierarchy || (whole && IsWithin(other.transform, go.transform))) continue;
                Image image = other.GetComponent<Image>();
                // Only an enabled image that catches taps can cover. Art images have raycastTarget
                // off, and objects without an Image are ignored.
                if (image == null || !image.enabled || !image.raycastTarget) continue;
                (Vector2 min, Vector2 max) area = Area(other.transform);
                // The bounds are inclusive, so an image whose edge passes exactly through the
                // point still covers it.
                if (point.x >= area.min.x && point.x <= area.max.x && point.y >= area.min.y && point.y <= area.max.y) return other;
            }
            return null;
        }

        /// <summary>The scene in the order Unity draws it: each object before its children, siblings in order.</summary>
        static IEnumerable<GameObject> DrawOrder()
        {
            // Roots come in Engine.Objects order, and each root's tree is walked depth-first with
            // parents before their children.
            return Engine.Objects.Where(go => go.transform.parent == null).SelectMany(Tree);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            // Children are enumerated through the Transform, in sibling order.
            return new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(child => Tree(child.gameObject)));
        }

        static bool IsWithin(Transform t, Transform ancestor)
        {
            // An object counts as within itself.
            for (; t != null; t = t.parent) if (t == ancestor) return true;
            return false;
        }

        /// <summary>Where an object lies on the screen, from its RectTransform within its parent's area.</summary>
        static (Vector2 min, Vector2 max) Area(Transform t)
        {
            // The rectangle is worked out recursively from the root down. A root's parent area is
            // a point at the origin.
            RectTransform r = (RectTransform)t;
            (Vector2 min, Vector2 max) parent = t.parent == null ? (Vector2.zero, Vector2.zero) : Area(t.parent);
            Vector2 span = parent.max - parent.min;
            Vector2 low = parent.min + Scale(span, r.anchorMin), high = parent.min + Scale(span, r.anchorMax);
            // The size is the anchors' span plus sizeDelta. Stretch's anchors 0 and 1 with a
            // sizeDelta of 0 give exactly the parent's area.
            Vector2 size = high - low + r.sizeDelta;
            Vector2 pivot = low + Scale(high - low, r.pivot) + r.anchoredPosition;
            // With anchors and pivot in the middle, the canvas (0, 0, 750, 1334) spans (-375,
            // -667) to (375, 667). MainWindow at (0, 330) with a size of 750 x 200 then spans y
            // 230 to 430.
            return (pivot - Scale(size, r.pivot), pivot - Scale(size, r.pivot) + size);
        }

        static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

        static Vector2 Middle(Transform t)
        {
            (Vector2 min, Vector2 max) area = Area(t);
            // The middle is the centre of Area, in the same coordinates as Over's tests.
            return (area.min + area.max) / 2;
        }

        /// <summary>Not a disabled button.</summary>
        static bool Interactable(GameObject go)
        {
            UnityEngine.UI.Button button = go.GetComponent<UnityEngine.UI.Button>();
            // Objects without a button are always interactable.
            return button == null || button.interactable;
        }

        static GameObject Card(string name)
        {
            // A name that does not already begin with "card" gets the prefix.
            return FindObject(name.StartsWith("card") ? name : "card" + name);
        }

        static Vector2 Position(GameObject go)
        {
            // The position is relative to the parent, as Drag needs for moves between sibling
            // cards.
            return ((RectTransform)go.transform).anchoredPosition;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            // Disabled behaviours take no events; components that are not Behaviours are kept.
            return Engine.ComponentsOf(go).Where(c => !(c is Behaviour b) || b.enabled).OfType<T>().ToList();
        }

        static void Send<T>(GameObject go, Action<T> send)
        {
            // An inactive object receives no drag events, as in Unity.
            if (!go.activeInHierarchy) return;
            foreach (T handler in Handlers<T>(go)) Invoke(handler as UnityEngine.Object, () => send(handler));
        }

        static void Invoke(UnityEngine.Object where, Action action)
        {
            try { action(); }
            catch (Exception e) { Engine.Fail(where, "handler", e is TargetInvocationException t ? t.InnerException : e); }
        }

        /// <summary>An object by name, or by path from its root ("CanvasUI/ItemWindow/Item1_1").</summary>
        public static GameObject FindObject(string name)
        {
            // The first active match is returned at once. Otherwise the first inactive match is
            // returned, or null if nothing matches.
            GameObject inactive = null;
            foreach (GameObject go in Engine.Objects)
            {
                // Here the path includes the root, as in "CanvasUI/ItemWindow/Item1_1".
                if (go.name != name && Path(go, true) != name) continue;
                if (go.activeInHierarchy) return go;
                inactive = inactive ?? go;
            }
            return inactive;
        }

        static string Path(GameObject go, bool withRoot)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                if (withRoot || t.parent != null) path = t.gameObject.name + "/" + path;
            return path;
        }

        // ------------------------------------------------------------------ the screen

        /// <summary>
        /// After each frame: the scene, the music, and each thing on the screen that stood there for a moment
        /// and differs from what was printed for it, in the order they came.
        /// </summary>
        void Sample(bool final = false)
        {
            // A scene header is printed once per scene load, and all printed state for the old
            // scene is dropped.
            if (Engine.SceneLoads != shownScene)
            {
                shownScene = Engine.SceneLoads;
                shown.Clear();
                seen.Clear();
                itemStatus = null;
                screen.WriteLine("== " + Engine.CurrentScene + " ==");
            }
            // The music line is printed only when it changes.
            string bgm = Bgm();
            if (bgm != shownBgm)
            {
                shownBgm = bgm;
                screen.WriteLine("♪ " + bgm);
            }
            // Each sound effect played since the last sample gets its own line, in the order
            // played.
            foreach (string se in sounds) screen.WriteLine("♪ SE " + se);
            sounds.Clear();
            HashSet<string> visible = new HashSet<string>();
            foreach (GameObject go in Engine.Objects)
            {
                // Inactive objects and empty values are skipped, so they are not visible either.
                string value = go.activeInHierarchy ? Shows(go) : null;
                if (string.IsNullOrEmpty(value)) continue;
                string path = Path(go, false);
                visible.Add(path);
                if (!seen.TryGetValue(go, out (string value, float since) was) || was.value != value)
                    seen[go] = was = (value, Engine.Time);
                // Outside the final sample, a value must have stood for MomentSeconds of engine
                // time. A count that ticks 1, 2, 3 every 0.05 seconds prints only the value that
                // finally stays.
                if (!final && Engine.Time - was.since < MomentSeconds) continue;
                // An unchanged value is not printed again.
                if (shown.TryGetValue(path, out string before) && before == value) continue;
                shown[path] = value;
                screen.WriteLine("[" + path + "] " + value);
            }
            // Paths no longer visible are forgotten, so they are printed again when they return.
            foreach (string path in shown.Keys.Where(p => !visible.Contains(p)).ToList()) shown.Remove(path);
            foreach (GameObject go in seen.Keys.Where(g => !g.activeInHierarchy || !visible.Contains(Path(g, false))).ToList()) seen.Remove(go);
            // Only the first line of each engine error is printed, and the errors are cleared so
            // each is printed once.
            foreach (string error in Engine.Errors) screen.WriteLine("!! " + error.Split('\n')[0]);
            Engine.Errors.Clear();
        }

        /// <summary>Prints what the command showed.</summary>
        string Print()
        {
            // The final sample prints values that appeared just before the game stopped, even if
            // they stood only a moment.
            Sample(true);
            string printed = screen.ToString();
            // Clearing the builder starts the next command with an empty buffer.
            screen.GetStringBuilder().Clear();
            output.Write(printed);
            return printed;
        }

        /// <summary>A value shorter on the screen than this was only a step of an effect.</summary>
        const float MomentSeconds = 0.1f;

        /// <summary>What an object shows: its text, or the card, item or gear pictured on it.</summary>
        string Shows(GameObject go)
        {
            Text text = go.GetComponent<Text>();
            // A Text object always yields its text, or nothing when disabled, even if it also has
            // an Image.
            if (text != null) return text.enabled ? Plain(text.text) : null;
            Image image = go.GetComponent<Image>();
            if (image == null || !image.enabled) return null;
            CardStatus card = go.GetComponent<CardStatus>();
            // A card with ID 0 prints a fixed mark for an empty card.
            if (card != null) return card.CardID == 0 ? "(空)" : card.CardName;
            ItemSelect item = go.GetComponent<ItemSelect>();
            if (item != null && item.ItemId > 0)
            {
                // The item table is found once per scene as the first ItemStatus among the
                // objects.
                itemStatus = itemStatus ?? Engine.Objects.Select(o => o.GetComponent<ItemStatus>()).First(c => c != null);
                return itemStatus.GetItemData(item.ItemId).ItemName;
            }
            EquipSelect equip = go.GetComponent<EquipSelect>();
            // Gear slots show their item's Name. Objects that are only art show nothing.
            return equip != null && equip.ItemInfo != null ? equip.ItemInfo.Name : null;
        }

        static string Plain(string text)
        {
            // Color tags are removed, the text is trimmed, and line breaks with the spaces around
            // them become " / ". "HP<color=red>5</color>\n  MP 3" gives "HP5 / MP 3".
            text = Regex.Replace(text, "</?color[^>]*>", string.Empty);
            return Regex.Replace(text.Trim(), @"\s*\n\s*", " / ");
        }

        static string Bgm()
        {
            SoundManager sound = SoundManager.GetInstance();
            if (sound == null) return "(no sound)";
            AudioSource source = (AudioSource)Build.Get(sound, "audioSourceBGM");
            // The music counts as stopped when the BGM source is not playing or has no clip.
            return source.isPlaying && source.clip != null ? "BGM " + source.clip.name : "BGM stopped";
        }
    }
}
