// Stand-in for Unity's UI module (UnityEngine.UI): headless components holding only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        private static Material defaultMaterial;

        [SerializeField]
        protected Color m_Color = Color.white;
        [SerializeField]
        protected Material m_Material;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (defaultMaterial == null)
                {
                    defaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return defaultMaterial;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // Without a material of its own, the shared default one.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;

        // Null is kept as the empty string.
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : MaskableGraphic
    {
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // A change is reported; turning on in a group turns the group's other toggles off first.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                // Here a grouped toggle can always be turned off, even when it is the group's last
                // one on; in Unity it turns itself back on unless the group's allowSwitchOff is
                // set.
                if (value && group != null)
                {
                    group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    // The group's toggles are the active ones whose group is this one.
    public class ToggleGroup : MonoBehaviour
    {
        public void SetAllTogglesOff()
        {
            foreach (Toggle toggle in Toggles())
            {
                toggle.isOn = false;
            }
        }

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle toggle in Toggles())
            {
                if (toggle != on)
                {
                    toggle.isOn = false;
                }
            }
        }

        private List<Toggle> Toggles()
        {
            List<Toggle> toggles = new List<Toggle>();
            foreach (Toggle toggle in FindObjectsOfType<Toggle>())
            {
                if (toggle.group == this)
                {
                    toggles.Add(toggle);
                }
            }
            return toggles;
        }
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField]
        private float m_Value;

        // Kept within [minValue, maxValue].
        public float value
        {
            get { return m_Value; }
            // Unity's Slider rounds the value when wholeNumbers is set and invokes onValueChanged
            // when the value changes. It also clamps the value again when minValue or maxValue
            // changes. This stub does none of the three.
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour
    {
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize
        }

        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    // Nothing is laid out headless: sizes are what callers set.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
