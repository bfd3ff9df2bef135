// Stand-in for the Utage novel engine: plain, holding only what the game calls (message windows, page, characters, uGUI text).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Utage
{
    public interface IAdvMessageWindow
    {
        GameObject gameObject { get; }
        void OnInit(AdvMessageWindowManager windowManager);
        void OnChangeCurrent(bool isCurrent);
        void OnChangeActive(bool isActive);
        void OnTextChanged(AdvMessageWindow window);
    }

    public class AdvMessageWindow
    {
        public AdvMessageWindow(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public int TextLength { get; internal set; }
    }

    // Windows by name; a window's UI is the IAdvMessageWindow components under it whose GameObject has that name.
    public class AdvMessageWindowManager : MonoBehaviour
    {
        Dictionary<string, AdvMessageWindow> windows = new Dictionary<string, AdvMessageWindow>();

        public AdvMessageWindow CurrentWindow { get; private set; }

        void Start()
        {
            foreach (IAdvMessageWindow ui in GetComponentsInChildren<IAdvMessageWindow>(true))
            {
                ui.OnInit(this);
            }
        }

        // Host/test: makes the named window current.
        public void ChangeCurrentWindow(string name)
        {
            if (CurrentWindow != null && CurrentWindow.Name == name)
            {
                return;
            }
            string oldName = CurrentWindow != null ? CurrentWindow.Name : null;
            AdvMessageWindow window;
            if (!windows.TryGetValue(name, out window))
            {
                window = new AdvMessageWindow(name);
                windows.Add(name, window);
            }
            CurrentWindow = window;
            foreach (IAdvMessageWindow ui in GetComponentsInChildren<IAdvMessageWindow>(true))
            {
                if (ui.gameObject.name == oldName)
                {
                    ui.OnChangeCurrent(false);
                }
                else if (ui.gameObject.name == name)
                {
                    ui.OnChangeCurrent(true);
                }
            }
        }

        // Host/test: shows or hides the named window.
        public void ChangeActiveWindow(string name, bool isActive)
        {
            foreach (IAdvMessageWindow ui in GetComponentsInChildren<IAdvMessageWindow>(true))
            {
                if (ui.gameObject.name == name)
                {
                    ui.OnChangeActive(isActive);
                }
            }
        }

        internal void OnTextChanged(int length)
        {
            if (CurrentWindow == null)
            {
                return;
            }
            CurrentWindow.TextLength = length;
            foreach (IAdvMessageWindow ui in GetComponentsInChildren<IAdvMessageWindow>(true))
            {
                if (ui.gameObject.name == CurrentWindow.Name)
                {
                    ui.OnTextChanged(CurrentWindow);
                }
            }
        }
    }

    [Serializable]
    public class AdvPageEvent : UnityEvent<AdvPage>
    {
    }

    public class AdvPage : MonoBehaviour
    {
        public AdvPageEvent OnChangeText = new AdvPageEvent();

        public AdvCommandText CurrentTextDataInPage { get; private set; }
        public AdvCharacterInfo CharacterInfo { get; private set; }
        public int CurrentTextLength { get; private set; }
        public int CurrentTextLengthMax { get; private set; }

        // No skip mode here: times and speeds are as given.
        public float SkippedSpeed { get { return 1f; } }

        public float ToSkippedTime(float time)
        {
            return time;
        }

        // Host/test: shows a text command (nothing of it displayed yet) in the current window.
        public void ShowText(AdvCommandText command, AdvCharacterInfo characterInfo)
        {
            CurrentTextDataInPage = command;
            CharacterInfo = characterInfo;
            CurrentTextLength = 0;
            CurrentTextLengthMax = TextParser.MakeLogText(command.ParseCellLocalizedText()).Length;
            OnChangeText.Invoke(this);
            GetComponentInParent<AdvEngine>().MessageWindowManager.OnTextChanged(CurrentTextLength);
        }

        // Host/test: how much of the text is displayed (up to CurrentTextLengthMax).
        public void SetTextLength(int length)
        {
            CurrentTextLength = Math.Min(length, CurrentTextLengthMax);
            GetComponentInParent<AdvEngine>().MessageWindowManager.OnTextChanged(CurrentTextLength);
        }
    }

    public class AdvCharacterInfo
    {
        public AdvCharacterInfo(string label, string nameText, object settingData)
        {
            Label = label;
            LocalizeNameText = nameText;
            Graphic = new AdvGraphicInfoList(new AdvGraphicInfo(settingData));
        }

        public string Label { get; private set; }
        public string LocalizeNameText { get; private set; }
        public AdvGraphicInfoList Graphic { get; private set; }
    }

    public class AdvGraphicInfoList
    {
        public AdvGraphicInfoList(AdvGraphicInfo main)
        {
            Main = main;
        }

        public AdvGraphicInfo Main { get; private set; }
    }

    public class AdvGraphicInfo
    {
        public AdvGraphicInfo(object settingData)
        {
            SettingData = settingData;
        }

        public object SettingData { get; private set; }
    }

    public class AdvCharacterSettingData
    {
        /// <summary>
        /// Icon is never set in this stub, so it is always null, whereas Utage fills it from the
        /// character's setting data.
        /// </summary>
        public AdvCharacterIcon Icon { get; private set; }
    }

    public class AdvCharacterIcon
    {
        public AssetFile File { get; private set; }
    }

    /// <summary>
    /// Utage's UguiNovelText extends Text with novel-style rendering; this one adds nothing, so it
    /// draws as a plain Text.
    /// </summary>
    public class UguiNovelText : Text
    {
    }

    public class UguiView : MonoBehaviour
    {
        public UnityEvent onOpen = new UnityEvent();

        public void Open()
        {
            gameObject.SetActive(true);
            onOpen.Invoke();
        }
    }
}
