/*
 * Shows and animates two UI panels, a luck counter and a trust slider, driven by Utage engine
 * parameters, and copies chosen engine parameters to and from PlayerPrefs. Whenever the bound view
 * opens, OnLoad compares each panel's active state with the boolean parameters "slucky" and
 * "strust" and fades panels in or out to match. Script commands arrive in OnDoCommand as named
 * messages, and OnWait clears the wait flag for the same names. Show and Hide fade a CanvasGroup
 * with DOTween, while Use and Add compute a display value from the "lucky" or "trust" parameter
 * without writing the result back to the engine.
 */
using UnityEngine;
using Utage;
using UnityEngine.UI;
using DG.Tweening;

public class CommandSendUIMessage : MonoBehaviour
{
    public AdvEngine engine;

    public CanvasGroup lucky;
    public CanvasGroup trust;

    public Text luckyText;
    /// <summary>
    /// Cached when the lucky panel's fade-in starts.
    /// </summary>
    int luckyValue;

    public Slider trustSlider;
    /// <summary>
    /// Cached when the trust panel's fade-in starts.
    /// </summary>
    int trustValue;

    public UguiView uguiView;
    
    void OnEnable()
    {
        // Pairing AddListener here with RemoveListener in OnDisable keeps a single OnLoad
        // subscription per enable, so a panel is not toggled twice for one open.
        uguiView.onOpen.AddListener(OnLoad);
    }

    void OnDisable()
    {
        uguiView.onOpen.RemoveListener(OnLoad);
    }

    void OnLoad()
    {
        bool showLuck = (bool)engine.Param.GetParameter("slucky");
        // Animates only when the panel's state differs from the flag. For example, with "slucky"
        // true and the panel inactive it calls ShowLucky, and with both true nothing happens.
        if (lucky.gameObject.activeSelf != showLuck)
        {
            if (showLuck)
            {
                this.ShowLucky();
            }
            else
            {
                this.HideLucky();
            }
        }

        bool showTrust = (bool)engine.Param.GetParameter("strust");
        if (trust.gameObject.activeSelf != showTrust)
        {
            if (showTrust)
            {
                this.ShowTrust();
            }
            else
            {
                this.HideTrust();
            }
        }
    }

    /// <summary>
    /// Dispatches on command.Name. A name not listed here does nothing, and Arg2 and Arg3 are read
    /// only by the trust and save/load cases.
    /// </summary>
    void OnDoCommand(AdvCommandSendMessage command)
    {
        switch (command.Name)
        {
            case "ShowLucky":
                ShowLucky();
                break;

            case "HideLucky":
                HideLucky();
                break;

            case "UseLucky":
                UseLucky();
                break;

            case "AddLucky":
                AddLucky();
                break;

            case "ShowTrust":
                ShowTrust();
                break;

            case "HideTrust":
                HideTrust();
                break;

            case "UseTrust":
                int useValue = 0;
                // A missing or non-numeric Arg2 falls back to 1. For example, Arg2 "5" gives
                // UseTrust(5), and an empty Arg2 gives UseTrust(1).
                if(int.TryParse(command.Arg2, out useValue))
                {
                    UseTrust(useValue);
                }
                else
                {
                    UseTrust(1);
                }
                break;

            case "AddTrust":
                int addValue = 0;
                if(int.TryParse(command.Arg2, out addValue))
                {
                    AddTrust(addValue);
                }
                else
                {
                    AddTrust(1);
                }
                break;

            case "SaveValue":
                SaveValue(command.Arg2, command.Arg3);
                break;

            case "LoadValue":
                LoadValue(command.Arg2, command.Arg3);
                break;
        }
    }

    /// <summary>
    /// Sets IsWait to false for every name OnDoCommand handles, so these commands do not hold the
    /// script while their tweens run.
    /// </summary>
    void OnWait(AdvCommandSendMessage command)
    {
        switch (command.Name)
        {
            case "ShowLucky":
                command.IsWait = false;
                break;

            case "HideLucky":
                command.IsWait = false;
                break;

            case "UseLucky":
                command.IsWait = false;
                break;

            case "AddLucky":
                command.IsWait = false;
                break;

            case "ShowTrust":
                command.IsWait = false;
                break;

            case "HideTrust":
                command.IsWait = false;
                break;

            case "UseTrust":
                command.IsWait = false;
                break;

            case "AddTrust":
                command.IsWait = false;
                break;

            case "SaveValue":
                command.IsWait = false;
                break;

            case "LoadValue":
                command.IsWait = false;
                break;

        }
    }

    void SaveValue(string type, string key)
    {
        // Lowercasing lets "Int" or "INT" pick the same case.
        type = type.ToLower();
        switch (type)
        {
            case "int":
                // The warning branch runs only when the lookup returns null. The value is stored
                // in PlayerPrefs under the same key as the engine parameter, which LoadValue
                // relies on.
                int? tempIntParam = (int?)engine.Param.GetParameter(key);
                if (tempIntParam != null)
                {
                    PlayerPrefs.SetInt(key, tempIntParam.Value);
                    // Save is called after every write, so each stored value reaches disk on its
                    // own.
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.LogWarning(string.Format("There is no [key:{0}]",key));
                }
                break;

            case "float":
                float? tempFloatParam = (float?)engine.Param.GetParameter(key);
                if (tempFloatParam != null)
                {
                    PlayerPrefs.SetFloat(key, tempFloatParam.Value);
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.LogWarning(string.Format("There is no [key:{0}]", key));
                }
                break;

            case "string":
                string tempStringParam = (string)engine.Param.GetParameter(key);
                if (tempStringParam != null)
                {
                    PlayerPrefs.SetString(key, tempStringParam);
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.LogWarning(string.Format("There is no [key:{0}]", key));
                }
                break;

            case "bool":
                bool? tempBoolParam = (bool?)engine.Param.GetParameter(key);
                if (tempBoolParam != null)
                {
                    // Bools go into PlayerPrefs as strings such as "True" or "False". The "bool"
                    // case of LoadValue reads them back with bool.TryParse.
                    PlayerPrefs.SetString(key, tempBoolParam.ToString());
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.LogWarning(string.Format("There is no [key:{0}]", key));
                }
                break;

            default:
                Debug.LogWarning("Save unknown type!");
                break;
        }
    }

    void LoadValue(string type, string key)
    {
        // A key never saved returns silently with no warning and leaves the engine parameter
        // unchanged.
        if (!PlayerPrefs.HasKey(key))
        {
            return;
        }

        bool isSet = false;
        type = type.ToLower();
        switch (type)
        {
            case "int":
                int tempIntParam = PlayerPrefs.GetInt(key);
                isSet = engine.Param.TrySetParameter(key, tempIntParam);
                if (!isSet)
                {
                    Debug.LogWarning(string.Format("Try set [key:{0}] failure!", key));
                }
                break;

            case "float":
                float tempFloatParam = PlayerPrefs.GetFloat(key);
                isSet = engine.Param.TrySetParameter(key, tempFloatParam);
                if (!isSet)
                {
                    Debug.LogWarning(string.Format("Try set [key:{0}] failure!", key));
                }
                break;

            case "string":
                string tempStringParam = PlayerPrefs.GetString(key);
                isSet = engine.Param.TrySetParameter(key, tempStringParam);
                if (!isSet)
                {
                    Debug.LogWarning(string.Format("Try set [key:{0}] failure!", key));
                }
                break;

            case "bool":
                string tempBoolString = PlayerPrefs.GetString(key);
                bool tempBoolParam;
                isSet = false;

                // If the stored string does not parse, isSet stays false and the warning below is
                // logged.
                if (bool.TryParse(tempBoolString, out tempBoolParam))
                {
                    isSet = engine.Param.TrySetParameter(key, tempBoolParam);
                }
                if (!isSet)
                {
                    Debug.LogWarning(string.Format("Try set [key:{0}] failure!", key));
                }
                break;

            default:
                Debug.LogWarning("Load unknown type!");
                break;
        }
    }

    void ShowLucky()
    {
        // The object must be active before the fade, or the tween would have nothing visible to
        // show.
        this.lucky.gameObject.SetActive(true);

        // Fades alpha to 1 over one second. The count is read when the tween starts, not when
        // ShowLucky is called.
        this.lucky.DOFade(1.0f, 1.0f)
          .OnStart(() =>
          {
              luckyValue = (int)engine.Param.GetParameter("lucky");
              luckyText.text = luckyValue.ToString();
          });
    }

    void HideLucky()
    {
        // Waits 2 seconds, then fades out for 1 second, so the panel is deactivated about 3
        // seconds after the call.
        this.lucky.DOFade(0.0f, 1.0f).SetDelay(2.0f)
          .OnComplete(() =>
          {
              this.lucky.gameObject.SetActive(false);
          });
    }

    void UseLucky()
    {
        // Only the text changes, and the "lucky" parameter itself is not written. For example,
        // with lucky = 3 the text shows "2".
        int tempLuckyValue = (int)engine.Param.GetParameter("lucky");
        tempLuckyValue--;
        luckyText.text = tempLuckyValue.ToString();
    }

    void AddLucky()
    {
        int tempLuckyValue = (int)engine.Param.GetParameter("lucky");
        tempLuckyValue++;
        // After a one-second delay, types the new value into the text over one second. For
        // example, with lucky = 3 the text becomes "4".
        luckyText.DOText(tempLuckyValue.ToString(), 1.0f, false).SetDelay(1.0f);
    }

    void ShowTrust()
    {
        this.trust.gameObject.SetActive(true);

        // Same timing as ShowLucky, but the slider takes the "trust" value when the fade starts.
        this.trust.DOFade(1.0f, 1.0f)
          .OnStart(() =>
          {
              trustValue = (int)engine.Param.GetParameter("trust");
              trustSlider.value = trustValue;
          });
    }

    void HideTrust()
    {
        this.trust.DOFade(0.0f, 1.0f).SetDelay(2.0f)
          .OnComplete(() =>
          {
              this.trust.gameObject.SetActive(false);
          });
    }

    void UseTrust(int use = 1)
    {
        int tempTrustValue = (int)engine.Param.GetParameter("trust");
        tempTrustValue -= use;
        // Unity's Slider clamps the value to its min and max, so a result below the minimum shows
        // as the minimum. The "trust" parameter stays unchanged.
        trustSlider.value = tempTrustValue;
    }

    void AddTrust(int add = 1)
    {
        int tempTrustValue = (int)engine.Param.GetParameter("trust");
        tempTrustValue += add;
        // Same as UseTrust in the other direction. For example, trust = 2 with add = 3 sets the
        // slider to 5.
        trustSlider.value = tempTrustValue;
    }
}
