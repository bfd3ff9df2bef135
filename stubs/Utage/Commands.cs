// Stand-in for the Utage novel engine: plain, holding only what the game calls (scenario commands and their cells).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Utage
{
    public enum AdvColumnName
    {
        Arg1,
        Arg2,
        Arg3,
        Arg6,
        Text,
        PageCtrl,
        Voice,
    }

    // One scenario row: cells by column name.
    public class StringGridRow
    {
        Dictionary<string, string> cells;

        public StringGridRow(Dictionary<string, string> cells)
        {
            this.cells = cells;
        }

        public string GetCell(string name)
        {
            string value;
            cells.TryGetValue(name, out value);
            return value;
        }
    }

    public abstract class AdvCommand
    {
        StringGridRow row;

        protected AdvCommand(StringGridRow row)
        {
            this.row = row;
        }

        public T ParseCell<T>(AdvColumnName name)
        {
            string text = row.GetCell(name.ToString());
            if (string.IsNullOrEmpty(text))
            {
                Debug.LogError("Cell " + name + " is empty");
                return default(T);
            }
            return Parse<T>(name.ToString(), text, default(T));
        }

        public T ParseCellOptional<T>(AdvColumnName name, T defaultVal)
        {
            string text = row.GetCell(name.ToString());
            return string.IsNullOrEmpty(text) ? defaultVal : Parse<T>(name.ToString(), text, defaultVal);
        }

        static T Parse<T>(string name, string text, T defaultVal)
        {
            try
            {
                if (typeof(T).IsEnum)
                {
                    return (T)Enum.Parse(typeof(T), text);
                }
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Debug.LogError("Cell " + name + " can't be parsed: " + text);
                return defaultVal;
            }
        }
    }

    public class AdvCommandText : AdvCommand
    {
        public AdvCommandText(StringGridRow row) : base(row)
        {
            string voice = ParseCellOptional<string>(AdvColumnName.Voice, string.Empty);
            VoiceFile = voice.Length > 0 ? new AssetFile(voice) : null;
            IsNextBr = ParseCellOptional<string>(AdvColumnName.PageCtrl, string.Empty) == "Br";
        }

        public AssetFile VoiceFile { get; private set; }
        public bool IsNextBr { get; private set; }

        public string ParseCellLocalizedText()
        {
            return ParseCellOptional<string>(AdvColumnName.Text, string.Empty);
        }
    }

    // Arg1 is the message name, Arg2 and Arg3 its arguments.
    public class AdvCommandSendMessage : AdvCommand
    {
        public AdvCommandSendMessage(StringGridRow row) : base(row)
        {
            Name = ParseCellOptional<string>(AdvColumnName.Arg1, string.Empty);
            Arg2 = ParseCellOptional<string>(AdvColumnName.Arg2, string.Empty);
            Arg3 = ParseCellOptional<string>(AdvColumnName.Arg3, string.Empty);
        }

        public string Name { get; private set; }
        public string Arg2 { get; private set; }
        public string Arg3 { get; private set; }
        public bool IsWait { get; set; }

        // Host/test: sends OnDoCommand, then OnWait (a receiver clears IsWait to go on at once).
        public void Execute(GameObject target)
        {
            target.SendMessage("OnDoCommand", this);
            IsWait = true;
            target.SendMessage("OnWait", this);
        }
    }

    // Arg1 names the GameObject, Arg2 the method that gets this command.
    public class AdvCommandSendMessageByName : AdvCommand
    {
        public AdvCommandSendMessageByName(StringGridRow row) : base(row)
        {
        }

        // Host/test: calls the method on the named GameObject.
        public void Execute()
        {
            string name = ParseCell<string>(AdvColumnName.Arg1);
            GameObject target = GameObject.Find(name);
            if (target == null)
            {
                Debug.LogError("SendMessageByName: " + name + " is not found");
                return;
            }
            target.SendMessage(ParseCell<string>(AdvColumnName.Arg2), this);
        }
    }

    public class AdvCommandSpriteEffectBase : AdvCommand
    {
        public AdvCommandSpriteEffectBase(StringGridRow row) : base(row)
        {
        }
    }
}
