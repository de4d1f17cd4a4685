// Stand-in for the Unity engine: the UI Toolkit tree, read from UXML files, with its value-change and
// pointer events. Nothing is drawn; the player's `show` prints the displayed elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }

    public struct Length
    {
        public float value;
        public static Length Percent(float value) => new Length { value = value };
    }

    public struct TransformOrigin
    {
        public Length x, y;
        public TransformOrigin(Length x, Length y) { this.x = x; this.y = y; }
    }

    public struct Scale
    {
        public Vector3 value;
        public Scale(Vector3 scale) { value = scale; }
    }

    public class InlineStyle
    {
        public DisplayStyle display = DisplayStyle.Flex;
        public float opacity = 1f;
        public Scale scale = new Scale(Vector3.one);
        public TransformOrigin transformOrigin;
    }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public class EventBase { }
    public class PointerEnterEvent : EventBase { }
    public class PointerLeaveEvent : EventBase { }
    public class PointerDownEvent : EventBase { }
    public class PointerUpEvent : EventBase { }

    public class ChangeEvent<T> : EventBase
    {
        public T previousValue { get; internal set; }
        public T newValue { get; internal set; }
    }

    public class VisualElement
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<(Type type, Delegate callback)> callbacks = new List<(Type, Delegate)>();

        public string name;
        public InlineStyle style { get; } = new InlineStyle();
        public VisualElement parent { get; private set; }

        public void Add(VisualElement child)
        {
            child.parent = this;
            children.Add(child);
        }

        public IEnumerable<VisualElement> Children() => children;

        internal IEnumerable<VisualElement> SelfAndDescendants() => new[] { this }.Concat(children.SelectMany(c => c.SelfAndDescendants()));

        public T Q<T>(string name = null) where T : VisualElement =>
            SelfAndDescendants().OfType<T>().FirstOrDefault(e => name == null || e.name == name);

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase =>
            callbacks.Add((typeof(TEventType), callback));

        internal void UnregisterCallback(Delegate callback) => callbacks.RemoveAll(c => Equals(c.callback, callback));

        internal void SendEvent<TEventType>(TEventType evt) where TEventType : EventBase
        {
            foreach (var entry in callbacks.Where(c => c.type == typeof(TEventType)).ToList())
                ((EventCallback<TEventType>)entry.callback)(evt);
        }

        internal bool displayed => style.display != DisplayStyle.None && (parent == null || parent.displayed);

        internal virtual string Describe() => "";
    }

    public class TextElement : VisualElement
    {
        public string text = "";

        internal override string Describe() => $" \"{text}\"";
    }

    public class Label : TextElement { }

    public class Button : TextElement
    {
        public event Action clicked;

        internal void Click() => clicked?.Invoke();
    }

    public abstract class BaseField<TValue> : VisualElement
    {
        TValue currentValue;

        public string label = "";

        public virtual TValue value
        {
            get => currentValue;
            set
            {
                TValue next = Clamp(value);
                if (EqualityComparer<TValue>.Default.Equals(currentValue, next)) return;
                TValue previous = currentValue;
                currentValue = next;
                SendEvent(new ChangeEvent<TValue> { previousValue = previous, newValue = next });
            }
        }

        internal virtual TValue Clamp(TValue v) => v;

        public void RegisterValueChangedCallback(EventCallback<ChangeEvent<TValue>> callback) => RegisterCallback(callback);

        public void UnregisterValueChangedCallback(EventCallback<ChangeEvent<TValue>> callback) => UnregisterCallback(callback);

        internal override string Describe() => $" \"{label}\" = {Convert.ToString(currentValue, CultureInfo.InvariantCulture)}";
    }

    public class Slider : BaseField<float>
    {
        public float lowValue;
        public float highValue = 10f;

        internal override float Clamp(float v) => Mathf.Clamp(v, lowValue, highValue);
    }

    public class Toggle : BaseField<bool> { }

    public class DropdownField : BaseField<string>
    {
        public List<string> choices = new List<string>();
    }

    /// <summary>Names a UXML file, relative to the program's folder.</summary>
    public class VisualTreeAsset : Object
    {
        readonly string path;

        public VisualTreeAsset(string path)
        {
            this.path = path;
            name = Path.GetFileName(path);
        }

        /// <summary>Reads the file's elements by tag: name, text, label, low-value, high-value, a toggle's value and display: none.</summary>
        public VisualElement CloneTree()
        {
            XElement document = XElement.Load(Path.Combine(AppContext.BaseDirectory, path));
            VisualElement root = new VisualElement { name = name };
            foreach (XElement child in document.Elements()) root.Add(Read(child));
            return root;
        }

        static VisualElement Read(XElement node)
        {
            string Attr(string key) => (string)node.Attribute(key);
            float Number(string key) => float.Parse(Attr(key), CultureInfo.InvariantCulture);
            VisualElement element = node.Name.LocalName switch
            {
                "Button" => new Button { text = Attr("text") ?? "" },
                "Label" => new Label { text = Attr("text") ?? "" },
                "Slider" => new Slider { label = Attr("label") ?? "" },
                "Toggle" => new Toggle { label = Attr("label") ?? "", value = Attr("value") == "true" },
                "DropdownField" => new DropdownField { label = Attr("label") ?? "" },
                _ => new VisualElement()
            };
            element.name = Attr("name");
            if (element is Slider slider)
            {
                if (Attr("low-value") != null) slider.lowValue = Number("low-value");
                if (Attr("high-value") != null) slider.highValue = Number("high-value");
            }
            if ((Attr("style") ?? "").Replace(" ", "").Contains("display:none")) element.style.display = DisplayStyle.None;
            foreach (XElement child in node.Elements()) element.Add(Read(child));
            return element;
        }
    }

    public class UIDocument : MonoBehaviour
    {
        VisualElement root;

        public VisualTreeAsset visualTreeAsset;

        public VisualElement rootVisualElement => root ??= visualTreeAsset?.CloneTree();

        internal override Component CloneFor(GameObject owner)
        {
            UIDocument copy = (UIDocument)base.CloneFor(owner);
            copy.root = null;
            return copy;
        }
    }
}
