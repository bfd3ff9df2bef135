// Stand-in for the Utage novel engine: plain, holding only what the game calls (selections and their uGUI).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Utage
{
    public class AdvSelection
    {
        public AdvSelection(string jumpLabel, string text, ExpressionParser exp, string prefabName, float? x, float? y, StringGridRow row)
        {
            Label = jumpLabel;
            Text = text;
            PrefabName = prefabName;
            X = x;
            Y = y;
        }

        // A selection made by tapping a sprite; the sprite's name stands as its text.
        public AdvSelection(string jumpLabel, string spriteName, bool isPolygon, ExpressionParser exp, StringGridRow row)
        {
            Label = jumpLabel;
            Text = spriteName;
        }

        public string Label { get; private set; }
        public string Text { get; private set; }
        public string PrefabName { get; private set; }
        public float? X { get; private set; }
        public float? Y { get; private set; }
    }

    [Serializable]
    public class AdvSelectionEvent : UnityEvent<AdvSelectionManager>
    {
    }

    public class AdvSelectionManager : MonoBehaviour
    {
        List<AdvSelection> selections = new List<AdvSelection>();
        List<AdvSelection> spriteSelections = new List<AdvSelection>();

        public AdvSelectionEvent OnClear = new AdvSelectionEvent();
        public AdvSelectionEvent OnBeginShow = new AdvSelectionEvent();
        public AdvSelectionEvent OnBeginWaitInput = new AdvSelectionEvent();

        public List<AdvSelection> Selections { get { return selections; } }
        public List<AdvSelection> SpriteSelections { get { return spriteSelections; } }
        public AdvSelection Selected { get; private set; }

        public void AddSelection(string label, string text, ExpressionParser exp, string prefabName, float? x, float? y, StringGridRow row)
        {
            selections.Add(new AdvSelection(label, text, exp, prefabName, x, y, row));
        }

        // Host/test: shows the added selections and waits for the player's choice.
        public void Show()
        {
            OnBeginShow.Invoke(this);
            OnBeginWaitInput.Invoke(this);
        }

        public void Select(AdvSelection selection)
        {
            GetComponentInParent<AdvEngine>().SystemSaveData.SelectionData.AddData(selection);
            Selected = selection;
            Clear();
        }

        public void Clear()
        {
            selections.Clear();
            spriteSelections.Clear();
            OnClear.Invoke(this);
        }
    }

    // The selections chosen before.
    public class AdvSelectedHistorySaveData
    {
        HashSet<string> selected = new HashSet<string>();

        public void AddData(AdvSelection selection)
        {
            selected.Add(selection.Label + "\n" + selection.Text);
        }

        public bool Check(AdvSelection selection)
        {
            return selected.Contains(selection.Label + "\n" + selection.Text);
        }
    }

    public class AdvUguiSelectionManager : MonoBehaviour
    {
        public enum SelectedColorMode
        {
            None,
            Change,
        }

        [SerializeField]
        protected AdvEngine engine;
        public SelectedColorMode selectedColorMode;
        public Color selectedColor = new Color(0.8f, 0.8f, 0.8f);
        [SerializeField]
        List<GameObject> prefabList = new List<GameObject>();
        List<GameObject> items = new List<GameObject>();

        public AdvEngine Engine
        {
            get
            {
                if (engine == null)
                {
                    engine = GameObject.FindWithTag("UtageEngine").GetComponent<AdvEngine>();
                }
                return engine;
            }
        }

        public AdvSelectionManager SelectionManager { get { return Engine.SelectionManager; } }
        public List<GameObject> PrefabList { get { return prefabList; } }
        public List<GameObject> Items { get { return items; } }

        /// <summary>
        /// These virtual bodies are empty in this stub, while Utage's own manager builds, shows and
        /// clears the selection items in them, so a subclass's base calls do nothing here.
        /// </summary>
        protected virtual void Awake()
        {
        }

        public virtual void Open()
        {
        }

        public virtual void Close()
        {
        }

        protected virtual void ClearAll()
        {
        }

        protected virtual void CreateItems()
        {
        }

        protected virtual GameObject GetPrefab(AdvSelection selectionData)
        {
            return null;
        }

        protected virtual void CallbackCreateItem(GameObject go, int index)
        {
        }

        protected virtual void OnTap(AdvUguiSelection item)
        {
        }

        public virtual void OnClear(AdvSelectionManager manager)
        {
        }

        public virtual void OnBeginShow(AdvSelectionManager manager)
        {
        }

        public virtual void OnBeginWaitInput(AdvSelectionManager manager)
        {
        }
    }

    public class AdvUguiSelection : MonoBehaviour
    {
        public Text text;
        protected AdvSelection data;

        public AdvSelection Data { get { return data; } }

        public virtual void OnInitSelected(Color color)
        {
            text.color = color;
        }
    }

    // Items laid out top to bottom under its content.
    public class UguiListView : MonoBehaviour
    {
        public RectTransform content;
        public GameObject itemPrefab;
        List<GameObject> items = new List<GameObject>();

        public GameObject ItemPrefab { get { return itemPrefab; } }

        public void ClearItems()
        {
            foreach (GameObject item in items)
            {
                Destroy(item);
            }
            items.Clear();
        }

        public void AddItems(List<GameObject> list)
        {
            Transform parent = content != null ? (Transform)content : transform;
            foreach (GameObject item in list)
            {
                item.transform.SetParent(parent, false);
                items.Add(item);
            }
        }

        public void Reposition()
        {
            float y = 0;
            foreach (GameObject item in items)
            {
                item.transform.localPosition = new Vector3(0, -y, 0);
                RectTransform rect = item.transform as RectTransform;
                y += (rect != null ? rect.rect.height : 0);
            }
        }
    }
}
