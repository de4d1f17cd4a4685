// Stand-in for the Unity engine's player: runs the registered scenes frame by frame, driven by typed
// commands (wait, key, click, point, set, send, move, show, gizmos), one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static class Player
    {
        public static void RegisterScene(string name, Action builder) => World.scenes[name] = builder;

        /// <summary>A prefab: an active GameObject kept out of the scene, found by nothing, that Instantiate clones.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, true);

        /// <summary>Destroys every object, kept ones included, then loads the scene and runs its first frame.</summary>
        public static void Load(string scene)
        {
            World.Reset();
            SceneManager.LoadScene(scene);
            World.Frame();
        }

        /// <summary>Opens the first scene, then carries out each line until the input ends or the game quits.</summary>
        public static void Run(TextReader input, string firstScene)
        {
            Load(firstScene);
            string line;
            while (!World.quitRequested && (line = input.ReadLine()) != null) Execute(line);
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / World.FrameTime);
            for (int i = 0; i < frames && !World.quitRequested; i++) World.Frame();
        }

        public static void Execute(string line)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            try
            {
                Command(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Debug.LogError($"bad command: {line.Trim()}");
            }
            catch (Exception e)
            {
                Debug.LogError($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");
            }
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        static void Command(string[] w)
        {
            switch (w[0])
            {
                case "wait": Wait(Number(w[1])); break;
                case "key": Key(w[1], w[2] == "down"); break;
                case "click": Click(w[1]); break;
                case "point": Point(w[1], w[2]); break;
                case "set": Set(w[1], string.Join(" ", w.Skip(2))); break;
                case "send": WithObject(w[1], go => go.SendMessage(w[2])); break;
                case "move": WithObject(w[1], go => go.transform.position = new Vector3(Number(w[2]), Number(w[3]), go.transform.position.z)); break;
                case "show": Show(); break;
                case "gizmos": DrawGizmos(); break;
                default: Debug.LogError($"unknown command: {w[0]}"); break;
            }
        }

        static void Key(string name, bool down)
        {
            if (!Keyboard.current.ByName.TryGetValue(name, out KeyControl key)) { Debug.LogError($"unknown key: {name}"); return; }
            if (down && !key.held) key.pressFrame = World.frameCount + 1;
            key.held = down;
        }

        static IEnumerable<UIDocument> Documents => World.FindAll<UIDocument>().Where(d => d.enabled && d.rootVisualElement != null);

        static T Displayed<T>(string name) where T : VisualElement =>
            Documents.SelectMany(d => d.rootVisualElement.SelfAndDescendants()).OfType<T>().FirstOrDefault(e => e.name == name && e.displayed);

        static void Click(string name)
        {
            Button button = Displayed<Button>(name);
            if (button == null) { Debug.LogError($"no displayed button {name}"); return; }
            button.SendEvent(new PointerDownEvent());
            button.SendEvent(new PointerUpEvent());
            button.Click();
        }

        static void Point(string name, string evt)
        {
            VisualElement element = Displayed<VisualElement>(name);
            if (element != null)
            {
                if (evt == "enter") element.SendEvent(new PointerEnterEvent());
                else if (evt == "leave") element.SendEvent(new PointerLeaveEvent());
                else if (evt == "down") element.SendEvent(new PointerDownEvent());
                else if (evt == "up") element.SendEvent(new PointerUpEvent());
                else Debug.LogError($"unknown pointer event: {evt}");
                return;
            }
            WithObject(name, go =>
            {
                PointerEventData data = new PointerEventData();
                foreach (Component c in go.components.ToList())
                {
                    if (evt == "enter" && c is IPointerEnterHandler enter) enter.OnPointerEnter(data);
                    if (evt == "leave" && c is IPointerExitHandler exit) exit.OnPointerExit(data);
                    if (evt == "down" && c is IPointerDownHandler down) down.OnPointerDown(data);
                    if (evt == "up" && c is IPointerUpHandler up) up.OnPointerUp(data);
                }
            });
        }

        static void Set(string name, string value)
        {
            VisualElement element = Displayed<VisualElement>(name);
            if (element is Slider slider) slider.value = Number(value);
            else if (element is Toggle toggle) toggle.value = bool.Parse(value);
            else if (element is DropdownField dropdown && dropdown.choices.Contains(value)) dropdown.value = value;
            else Debug.LogError($"cannot set {name} to {value}");
        }

        static void WithObject(string name, Action<GameObject> action)
        {
            GameObject go = GameObject.Find(name);
            if (go == null) Debug.LogError($"no active object {name}");
            else action(go);
        }

        /// <summary>The screen as text: the displayed elements of the active documents, then the active objects.</summary>
        static void Show()
        {
            foreach (UIDocument doc in Documents)
            {
                Console.WriteLine($"[ui] {doc.name} ({doc.visualTreeAsset.name})");
                foreach (VisualElement child in doc.rootVisualElement.Children()) ShowElement(child, 1);
            }
            foreach (GameObject go in World.objects.Where(o => o.Alive && o.activeInHierarchy))
            {
                string line = $"[object] {go.name} {go.transform.position}";
                if (go.GetComponent<TMPro.TextMeshPro>() is TMPro.TextMeshPro tmp && tmp) line += $" text \"{tmp.text}\"";
                if (go.GetComponent<Light>() is Light light && light) line += $" intensity {Mathf.Format(light.intensity)}";
                if (go.GetComponent<ParticleSystem>() is ParticleSystem ps && ps) line += $" particles {ps.particleCount}";
                if (go.transform.localScale != Vector3.one) line += $" scale {Mathf.Format(go.transform.localScale.x)}";
                if (go.transform.eulerAngles != Vector3.zero) line += $" rotation {go.transform.eulerAngles}";
                Console.WriteLine(line);
            }
        }

        static void ShowElement(VisualElement element, int depth)
        {
            if (element.style.display == DisplayStyle.None) return;
            string line = $"{new string(' ', depth * 2)}{element.GetType().Name} {element.name}{element.Describe()}";
            if (element.style.scale.value != Vector3.one) line += $" scale {Mathf.Format(element.style.scale.value.x)}";
            if (element.style.opacity != 1f) line += $" opacity {Mathf.Format(element.style.opacity)}";
            Console.WriteLine(line);
            foreach (VisualElement child in element.Children()) ShowElement(child, depth + 1);
        }

        static void DrawGizmos()
        {
            Gizmos.lines.Clear();
            foreach (MonoBehaviour script in World.FindAll<MonoBehaviour>().ToList()) World.Call(script, "OnDrawGizmos");
            foreach (var (from, to, color) in Gizmos.lines) Console.WriteLine($"[gizmo] {from} -> {to} {color}");
        }
    }
}
