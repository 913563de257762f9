// Helpers for the scene builders: plain UI objects, and the references that a Unity scene would hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using UIButton = UnityEngine.UI.Button;

namespace DarkBloodPlay
{
    static class Build
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static Text Txt(string name, GameObject parent, string text = "")
        {
            Text t = Obj(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Img(string name, GameObject parent, bool active = true)
        {
            return Obj(name, parent, active).AddComponent<Image>();
        }

        /// <summary>A picture that takes no tap (raycastTarget off), as art is set in the scenes.</summary>
        public static Image Art(string name, GameObject parent, bool active = true)
        {
            Image image = Img(name, parent, active);
            image.raycastTarget = false;
            return image;
        }

        /// <summary>Places an object: its middle at x, y from its parent's middle, and its size.</summary>
        public static GameObject At(GameObject go, float x, float y, float width, float height)
        {
            RectTransform rect = (RectTransform)go.transform;
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return go;
        }

        /// <summary>Stretches an object over the whole of its parent, as a panel over the screen.</summary>
        public static GameObject Stretch(GameObject go)
        {
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return go;
        }

        /// <summary>A canvas the size of the screen (CanvasScaler's 750 x 1334).</summary>
        public static GameObject Canvas(string name)
        {
            return At(Obj(name), 0, 0, 750, 1334);
        }

        /// <summary>A button object: an image, a UI button and its label as a child.</summary>
        public static GameObject Btn(string name, GameObject parent, string textName = null, string label = "")
        {
            GameObject go = Img(name, parent).gameObject;
            go.AddComponent<UIButton>();
            Txt(textName ?? name + "Text", go, label);
            return go;
        }

        public static T Add<T>(GameObject go, params (string field, object value)[] values) where T : Component, new()
        {
            T component = go.AddComponent<T>();
            Set(component, values);
            return component;
        }

        public static void Set(object target, params (string field, object value)[] values)
        {
            foreach ((string field, object value) in values) FieldOf(target.GetType(), field).SetValue(target, value);
        }

        public static object Get(object target, string field) { return FieldOf(target.GetType(), field).GetValue(target); }

        static FieldInfo FieldOf(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields);
                if (f != null) return f;
            }
            throw new ArgumentException(type.Name + " has no field " + name);
        }

        /// <summary>The fields a Unity scene sets: public ones and [SerializeField] ones.</summary>
        static IEnumerable<FieldInfo> SceneFields(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
        }

        static bool IsUi(Type type)
        {
            return typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type)
                || type == typeof(CanvasScaler) || type == typeof(SpriteAnimation);
        }

        /// <summary>Sets each unset field of a scene class to the one object of its type in the scene.</summary>
        public static void Wire(params Type[] skip)
        {
            List<Component> all = new List<Component>();
            foreach (GameObject go in Engine.Objects)
                all.AddRange(Engine.ComponentsOf(go));
            foreach (Component c in all)
            {
                if (!(c is MonoBehaviour) || IsUi(c.GetType()) || Array.IndexOf(skip, c.GetType()) >= 0) continue;
                foreach (FieldInfo f in SceneFields(c.GetType()))
                {
                    if (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) || IsUi(f.FieldType) || f.GetValue(c) != null) continue;
                    List<Component> found = all.FindAll(o => f.FieldType.IsInstanceOfType(o));
                    if (found.Count == 1) f.SetValue(c, found[0]);
                }
            }
        }

        /// <summary>Makes plain UI objects under parent for the unset Text, Image, button and GameObject fields of a component.</summary>
        public static void Fill(Component c, GameObject parent)
        {
            // the objects first, so that a button's label field (its name + "Text") becomes the button's child
            List<FieldInfo> fields = SceneFields(c.GetType()).OrderBy(f => f.FieldType != typeof(GameObject)).ToList();
            foreach (FieldInfo f in fields)
            {
                if (f.GetValue(c) != null) continue;
                Type type = f.FieldType;
                object value = null;
                if (type == typeof(GameObject))
                {
                    FieldInfo label = fields.Find(l => l.Name == f.Name + "Text" && l.FieldType == typeof(Text) && l.GetValue(c) == null);
                    bool isButton = f.Name.Contains("Button");
                    GameObject go = (isButton ? Img(f.Name, parent) : Art(f.Name, parent)).gameObject;   // art takes no tap
                    if (isButton) go.AddComponent<UIButton>();
                    if (label != null) label.SetValue(c, Txt(label.Name, go));
                    value = go;
                }
                else if (type == typeof(Text)) value = Txt(f.Name, parent);
                else if (type == typeof(Image)) value = Art(f.Name, parent);
                else if (type == typeof(UIButton)) value = Img(f.Name, parent).gameObject.AddComponent<UIButton>();
                else if (type == typeof(InputField)) value = Obj(f.Name, parent).AddComponent<InputField>();
                else if (type == typeof(Sprite)) value = new Sprite(f.Name);
                else if (type == typeof(AudioClip)) value = new AudioClip(f.Name.Replace("audioClip", ""));
                else if (type == typeof(SpriteAnimation)) value = Animation(f.Name, parent);
                if (value != null) f.SetValue(c, value);
            }
        }

        /// <summary>An animation of three blank frames shown on its own image.</summary>
        public static SpriteAnimation Animation(string name, GameObject parent, float interval = 0.2f, bool loop = false)
        {
            Image target = Art(name, parent, false);
            return Add<SpriteAnimation>(Obj(name + "Anim", parent),
                ("clip", new[] { new Sprite(name + "1"), new Sprite(name + "2"), new Sprite(name + "3") }),
                ("intervals", new[] { interval, interval, interval }),
                ("interval", interval), ("isLoop", loop), ("animTargetImage", target));
        }

        /// <summary>SoundManager with its two sources; the clips are named after its fields.</summary>
        public static void Sound()
        {
            GameObject go = Obj("SoundManager");
            SoundManager sound = Add<SoundManager>(go,
                ("audioSourceSE", go.AddComponent<AudioSource>()), ("audioSourceBGM", go.AddComponent<AudioSource>()));
            Fill(sound, go);
        }

        /// <summary>The full-screen black image that SceneFadeManager fades.</summary>
        public static SceneFadeManager Fade()
        {
            GameObject go = Obj("SceneFadeManager");
            Image image = go.AddComponent<Image>();
            image.color = Color.clear;
            return Add<SceneFadeManager>(go, ("imageFade", image));
        }
    }
}
