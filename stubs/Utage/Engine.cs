// Stand-in for the Utage novel engine: plain, holding only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Utage
{
    // The engine; its managers are components on it or its children, created on it when missing.
    public class AdvEngine : MonoBehaviour
    {
        AdvParamManager param;
        AdvMessageWindowManager messageWindowManager;
        AdvUiManager uiManager;
        AdvPage page;
        AdvSelectionManager selectionManager;
        AdvSystemSaveData systemSaveData;
        AdvDataManager dataManager;
        CameraManager cameraManager;
        SoundManager soundManager;
        AdvGraphicManager graphicManager;
        ChatDataManager chatDataManager;
        CallDataManager callDataManager;

        public AdvParamManager Param { get { return Find(ref param); } }
        public AdvMessageWindowManager MessageWindowManager { get { return Find(ref messageWindowManager); } }
        public AdvPage Page { get { return Find(ref page); } }
        public AdvSelectionManager SelectionManager { get { return Find(ref selectionManager); } }
        public AdvSystemSaveData SystemSaveData { get { return Find(ref systemSaveData); } }
        public AdvDataManager DataManager { get { return Find(ref dataManager); } }
        public CameraManager CameraManager { get { return Find(ref cameraManager); } }
        public SoundManager SoundManager { get { return Find(ref soundManager); } }
        public AdvGraphicManager GraphicManager { get { return Find(ref graphicManager); } }
        public ChatDataManager ChatDataManager { get { return Find(ref chatDataManager); } }
        public CallDataManager CallDataManager { get { return Find(ref callDataManager); } }

        public AdvUiManager UiManager
        {
            get
            {
                if (uiManager == null)
                {
                    uiManager = GetComponentInChildren<AdvUiManager>(true);
                }
                if (uiManager == null)
                {
                    uiManager = gameObject.AddComponent<AdvUguiManager>();
                }
                return uiManager;
            }
        }

        // Set by AdvEngineStarter.LoadEngineAsync.
        public bool IsStarted { get; internal set; }

        T Find<T>(ref T manager) where T : Component
        {
            if (manager == null)
            {
                manager = GetComponentInChildren<T>(true);
            }
            if (manager == null)
            {
                manager = gameObject.AddComponent<T>();
            }
            return manager;
        }

        void Awake()
        {
            gameObject.tag = "UtageEngine";
        }

        // The project's own logs take each page text; wired once the scene is built.
        void Start()
        {
            if (ChatDataManager.engine == null)
            {
                ChatDataManager.engine = this;
            }
            if (ChatDataManager.chatMessageWindow == null)
            {
                ChatDataManager.chatMessageWindow = GetComponentInChildren<AdvChatMessageWindow>(true);
            }
            if (CallDataManager.engine == null)
            {
                CallDataManager.engine = this;
            }
            if (CallDataManager.callMessageWindow == null)
            {
                CallDataManager.callMessageWindow = GetComponentInChildren<AdvCallMessageWindow>(true);
            }
            Page.OnChangeText.AddListener(ChatDataManager.OnChangeText);
            Page.OnChangeText.AddListener(CallDataManager.OnChangeText);
        }

        // Host/test: the save data of every IAdvSaveData under the engine, by key.
        public byte[] WriteSaveData()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                IAdvSaveData[] list = GetComponentsInChildren<IAdvSaveData>(true);
                writer.Write(list.Length);
                foreach (IAdvSaveData data in list)
                {
                    using (MemoryStream item = new MemoryStream())
                    using (BinaryWriter itemWriter = new BinaryWriter(item))
                    {
                        data.OnWrite(itemWriter);
                        itemWriter.Flush();
                        writer.Write(data.SaveKey);
                        writer.Write((int)item.Length);
                        writer.Write(item.ToArray());
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        // Host/test: clears every IAdvSaveData under the engine, then reads each one's data by key.
        public void ReadSaveData(byte[] bytes)
        {
            IAdvSaveData[] list = GetComponentsInChildren<IAdvSaveData>(true);
            foreach (IAdvSaveData data in list)
            {
                data.OnClear();
            }
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    string key = reader.ReadString();
                    byte[] item = reader.ReadBytes(reader.ReadInt32());
                    foreach (IAdvSaveData data in list)
                    {
                        if (data.SaveKey == key)
                        {
                            using (BinaryReader itemReader = new BinaryReader(new MemoryStream(item)))
                            {
                                data.OnRead(itemReader);
                            }
                        }
                    }
                }
            }
        }
    }

    public class AdvEngineStarter : MonoBehaviour
    {
        public enum StrageType
        {
            Local,
            StreamingAssets,
            Server,
            StreamingAssetsAndLocalScenario,
            ServerAndLocalScenario,
            LocalAndServerScenario,
        }

        [SerializeField]
        StrageType strage;
        [SerializeField]
        string serverUrl = "";
        [SerializeField]
        string rootResourceDir = "";

        public StrageType Strage { get { return strage; } set { strage = value; } }
        public string ServerUrl { get { return serverUrl; } set { serverUrl = value; } }
        public string RootResourceDir { get { return rootResourceDir; } set { rootResourceDir = value; } }

        // The scenario is not rebuilt here: this marks the engine started.
        public IEnumerator LoadEngineAsync(Action onFailed)
        {
            // onFailed is never called and serverUrl is never read in this stub, while Utage's own
            // starter loads from the chosen storage and calls onFailed when that load fails.
            FindObjectOfType<AdvEngine>().IsStarted = true;
            Debug.Log("Utage engine started (" + strage + ", " + rootResourceDir + ")");
            yield break;
        }
    }

    public class AdvParamManager : MonoBehaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        public object GetParameter(string name)
        {
            object value;
            parameters.TryGetValue(name, out value);
            return value;
        }

        // Host/test: defines or replaces a parameter (int, float, bool or string).
        public void SetParameter(string name, object value)
        {
            parameters[name] = value;
        }

        public bool TrySetParameter(string name, object value)
        {
            object old = GetParameter(name);
            if (old == null || value == null || old.GetType() != value.GetType())
            {
                return false;
            }
            parameters[name] = value;
            return true;
        }

        public int GetParameterInt(string name)
        {
            object value = GetParameter(name);
            if (value is int)
            {
                return (int)value;
            }
            Debug.LogError("Parameter " + name + " is not an int");
            return 0;
        }

        public void SetParameterInt(string name, int value)
        {
            if (!TrySetParameter(name, value))
            {
                Debug.LogError("Parameter " + name + " is not an int");
            }
        }

        // "name op value" with op among == != < > <= >=, or a bool parameter's name alone.
        public bool CalcExpressionBoolean(ExpressionParser exp)
        {
            // Only one comparison is handled: the text is split at the first operator found in
            // this list's order, so && and || are not understood here, unlike Utage's expression
            // parser, which evaluates whole expressions.
            string text = exp.Exp.Trim();
            string[] ops = { "==", "!=", "<=", ">=", "<", ">" };
            foreach (string op in ops)
            {
                int index = text.IndexOf(op, StringComparison.Ordinal);
                if (index < 0)
                {
                    continue;
                }
                object left = GetParameter(text.Substring(0, index).Trim());
                string right = text.Substring(index + op.Length).Trim().Trim('"');
                int compare = Compare(left, right);
                switch (op)
                {
                    case "==": return compare == 0;
                    case "!=": return compare != 0;
                    case "<=": return compare <= 0;
                    case ">=": return compare >= 0;
                    case "<": return compare < 0;
                    default: return compare > 0;
                }
            }
            object flag = GetParameter(text);
            return flag is bool && (bool)flag;
        }

        static int Compare(object left, string right)
        {
            if (left is int || left is float)
            {
                double value = Convert.ToDouble(left, CultureInfo.InvariantCulture);
                return value.CompareTo(double.Parse(right, CultureInfo.InvariantCulture));
            }
            if (left is bool)
            {
                return ((bool)left).CompareTo(bool.Parse(right));
            }
            return string.CompareOrdinal(left as string, right);
        }
    }

    public class ExpressionParser
    {
        public ExpressionParser(string exp)
        {
            Exp = exp;
        }

        public string Exp { get; private set; }
    }

    public class AdvUiManager : MonoBehaviour
    {
        public enum StatusType
        {
            Default,
            Show,
        }

        public StatusType Status { get; set; }
        public bool IsShowingMessageWindow { get; set; }
        public bool IsInputTrigCustom { get; set; }

        // Set by a tap on the screen.
        public bool IsInputTrig { get; set; }
    }

    public class AdvUguiManager : AdvUiManager
    {
        public void OnPointerDown(PointerEventData data)
        {
            IsInputTrig = true;
        }
    }

    public class AdvSystemSaveData : MonoBehaviour
    {
        AdvSelectedHistorySaveData selectionData = new AdvSelectedHistorySaveData();

        public AdvSelectedHistorySaveData SelectionData { get { return selectionData; } }
    }

    public interface IAdvSaveData
    {
        string SaveKey { get; }
        void OnClear();
        void OnWrite(BinaryWriter writer);
        void OnRead(BinaryReader reader);
    }

    public interface IBinaryIO
    {
    }
}
