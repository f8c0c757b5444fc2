// Stand-in for Unity's packages, not their code: the Input System's values, UI Toolkit built from
// a UXML file, and Cinemachine's camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The value of an action, as PlayerInput sends it with "On" + the action's name.
    /// </summary>
    public class InputValue
    {
        private readonly object _value;

        public InputValue(object value)
        {
            _value = value;
        }

        /// <summary>
        /// A button value of 0.5 or more is pressed.
        /// </summary>
        public bool isPressed => _value is float f && f >= 0.5f;

        public T Get<T>() => (T)_value;
    }

    public class InputAction
    {
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Builds its root from the UXML file named by sourceAsset, beside the program: each tag names
    /// the element's type and the name attribute the name that Q finds.
    /// </summary>
    public class UIDocument : MonoBehaviour
    {
        [SerializeField]
        private string sourceAsset;

        private VisualElement _root;

        public VisualElement rootVisualElement => _root ??= Build(XElement.Load(Path.Combine(AppContext.BaseDirectory, sourceAsset)));

        private static VisualElement Build(XElement element)
        {
            VisualElement visual = element.Name.LocalName switch
            {
                "Button" => new Button(),
                "Image" => new Image(),
                _ => new VisualElement(),
            };
            visual.name = (string)element.Attribute("name");
            foreach (var child in element.Elements())
            {
                visual._children.Add(Build(child));
            }
            return visual;
        }
    }

    public class VisualElement
    {
        internal readonly List<VisualElement> _children = new();

        public string name { get; set; }
        public bool enabledSelf { get; set; } = true;

        /// <summary>
        /// Kept as set; transitions are the renderer's and do not run.
        /// </summary>
        public Style style { get; } = new();

        /// <summary>
        /// The first element of type T with that name, this one or below it.
        /// </summary>
        public T Q<T>(string name) where T : VisualElement
        {
            if (this is T match && this.name == name) return match;
            foreach (var child in _children)
            {
                var found = child.Q<T>(name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Style
    {
        public float opacity { get; set; } = 1f;
        public StyleList<TimeValue> transitionDuration { get; set; }
    }

    public class Button : VisualElement
    {
        public event Action clicked;

        /// <summary>
        /// The host's pointer click; a disabled button ignores it.
        /// </summary>
        public void Click()
        {
            Engine.Enter();
            if (enabledSelf) clicked?.Invoke();
        }
    }

    public class Image : VisualElement
    {
    }

    public struct StyleList<T>
    {
        public List<T> value;

        public StyleList(List<T> value)
        {
            this.value = value;
        }
    }

    public struct TimeValue
    {
        public float value;

        public TimeValue(float value)
        {
            this.value = value;
        }
    }
}

namespace Unity.Cinemachine
{
    /// <summary>
    /// The active one is live; nothing is rendered.
    /// </summary>
    public class CinemachineCamera : MonoBehaviour
    {
    }
}
