/*
 * A search window: the player turns a pointer until its heading is within 5 degrees of a random
 * target angle, then picks one of up to three charm buttons. The pointer is driven either by the
 * device compass (gyro mode) or by holding the left and right buttons. OnEnable restores the saved
 * mode, picks the target, resets the pointer and charms and subscribes the handlers, which
 * OnDisable removes again. Update runs the search each frame and fades a hint in after five
 * seconds without real movement. On a hit, ShowSpirit reveals the charms; a click dissolves the
 * chosen charm, and ChoicePath hands its index back to the engine and closes the window.
 */
using DG.Tweening;
using UnityEngine.UI;
using Utage;
using GarmeVio.Core;
using UnityEngine;

public class CompassWindow : UIWindowBase
{
    /// <summary>
    /// Its local z rotation is the displayed heading, eased toward trueHeading every frame.
    /// </summary>
    private Image pointer;
    private GameObject panel;
    private Button spirit1;
    private Button spirit2;
    private Button spirit3;

    private DOTweenAnimation sp1Tween;
    private DOTweenAnimation sp2Tween;
    private DOTweenAnimation sp3Tween;

    private DOTweenAnimation lightTween;

    private ButtonEventHandler left;
    private ButtonEventHandler right;

    private Button tip;

    private CanvasGroup hintGroup;

    private Toggle gyrotoggle;
    private Toggle btntoggle;
    private ToggleGroup togglegroup;

    /// <summary>
    /// Tracks whether the hint has been faded in, so each fade starts once and is not restarted
    /// every frame.
    /// </summary>
    private bool showHint;

    /// <summary>
    /// True in compass mode, saved as CompassMode 0; button mode is saved as 1.
    /// </summary>
    private bool canUseGyro;

    /// <summary>
    /// Degrees in 0..360, chosen once per OnEnable.
    /// </summary>
    private float targetAngle;
    /// <summary>
    /// Decimal digits of the engine parameter; ShowSpirit shows charm N when this string contains
    /// the digit N, so 13 shows charms 1 and 3.
    /// </summary>
    private string spirits = string.Empty;

    /// <summary>
    /// In button mode this can go negative, because % keeps the sign; Update reads -30 as 330
    /// through tth.
    /// </summary>
    private float trueHeading; //指南针初始值

    private bool clickRight;
    private bool clickLeft;

    /// <summary>
    /// The endless shake started by ShowSpirit; stays null until the first hit.
    /// </summary>
    Tweener tweener;

    /// <summary>
    /// Set on a hit; Update then stays idle until OnEnable clears it.
    /// </summary>
    private bool isEnd;

    /// <summary>
    /// Seconds of near stillness left before the hint fades in.
    /// </summary>
    private float interval = 5f;

    /// <summary>
    /// While true, Update does nothing, so the search waits until the tip is dismissed.
    /// </summary>
    private bool showTip;

    /// <summary>
    /// Reference heading for the stillness check in Update.
    /// </summary>
    private float curAngle;

    void Awake()
    {
        gyrotoggle = GetUIComponent<Toggle>("GyroToggle");
        btntoggle = GetUIComponent<Toggle>("BtnToggle");
        togglegroup = GetUIComponent<ToggleGroup>("Compass");

        pointer = GetUIComponent<Image>("Pointer");
        panel = GetUIObject("Panel");
        hintGroup = GetUIComponent<CanvasGroup>("Hint");

        left = GetUIComponent<ButtonEventHandler>("Left");
        right = GetUIComponent<ButtonEventHandler>("Right");

        spirit1 = GetUIComponent<Button>("SpiritBtn1");
        spirit2 = GetUIComponent<Button>("SpiritBtn2");
        spirit3 = GetUIComponent<Button>("SpiritBtn3");

        sp1Tween = GetUIComponent<DOTweenAnimation>("SpiritBtn1");
        sp2Tween = GetUIComponent<DOTweenAnimation>("SpiritBtn2");
        sp3Tween = GetUIComponent<DOTweenAnimation>("SpiritBtn3");

        lightTween = GetUIComponent<DOTweenAnimation>("Light");

        tip = GetUIComponent<Button>("Tip");
        // Hidden here; OnEnable shows it again only while no CompassTip key has been saved.
        tip.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        // A saved mode wins over hardware support; on first use the mode follows
        // SystemInfo.supportsGyroscope and is stored.
        if (PlayerPrefs.HasKey("CompassMode"))
        {
            int mode = PlayerPrefs.GetInt("CompassMode");
            canUseGyro = 0 == mode;
        }
        else
        {
           canUseGyro = SystemInfo.supportsGyroscope;
            if (canUseGyro)
            {
                PlayerPrefs.SetInt("CompassMode", 0);
            }
            else
            {
                PlayerPrefs.SetInt("CompassMode", 1);
            }
        }

        // Clearing the group first leaves only the saved mode's toggle on.
        togglegroup.SetAllTogglesOff();

        if (canUseGyro)
        {
            gyrotoggle.isOn = true;
        }
        else
        {
            btntoggle.isOn = true;
        }
        

        showHint = false;
        hintGroup.alpha = 0;

        if (!PlayerPrefs.HasKey("CompassTip"))
        {
            showTip = true;
            tip.gameObject.SetActive(true);
        }

        trueHeading = 0f;
        // MoveCompass checks only for a gyroscope, not canUseGyro, so on such a device the start
        // heading is the compass reading even in button mode.
        MoveCompass();

        // Maps the heading into (0, 360]; a heading of 0 becomes 360, giving a target range of 310
        // to 410.
        float tth = trueHeading > 0 ? trueHeading : 360f + trueHeading;

        if (null != ResourceModule.engine)
        {
            int index = ResourceModule.engine.Param.GetParameterInt(UIAsset.paramJson);
            spirits = index.ToString();
        }
        // The target is taken within 50 degrees either side of the starting heading, then wrapped
        // back into 0..360.
        float max = tth + 50f;
        float min = tth - 50f;
        targetAngle = Random.Range(min, max);
        // For example, a pick of 395 becomes 35 and a pick of -20 becomes 340.
        targetAngle = (targetAngle > 360) ? targetAngle - 360 : (targetAngle < 0) ? 360 + targetAngle : targetAngle;

        interval = 5f;

        isEnd = false;
        // Stops any leftover shake before the pointer is set to its -10 degree start.
        pointer.transform.DOKill();
        pointer.transform.localRotation =Quaternion.Euler(0f,0f,-10f);

        if (canUseGyro)
        {
            right.gameObject.SetActive(false);
            left.gameObject.SetActive(false);
        }
        else
        {
            right.gameObject.SetActive(true);
            left.gameObject.SetActive(true);
        }

        lightTween.gameObject.SetActive(false);
        panel.SetActive(false);
        spirit1.gameObject.SetActive(false);
        spirit2.gameObject.SetActive(false);
        spirit3.gameObject.SetActive(false);

        spirit1.gameObject.transform.localScale = Vector3.zero;
        spirit2.gameObject.transform.localScale = Vector3.zero;
        spirit3.gameObject.transform.localScale = Vector3.zero;

        // Added on every enable and cleared in OnDisable, so each charm holds one listener per
        // showing.
        spirit1.onClick.AddListener(() => { this.OnClick(1); });
        spirit2.onClick.AddListener(() => { this.OnClick(2); });
        spirit3.onClick.AddListener(() => { this.OnClick(3); });

        tip.onClick.AddListener(OnClickTip);

        left.OnPointerDownEvent += OnPointerDownLeft;
        right.OnPointerDownEvent += OnPointerDownRight;

        left.OnPointerUpEvent += OnPointerUpLeft;
        right.OnPointerUpEvent += OnPointerUpRight;
        // This listener is added after the toggles are set above, so setting isOn does not call
        // OnGyroToggleChanged.
        gyrotoggle.onValueChanged.AddListener(OnGyroToggleChanged);
    }

    /// <summary>
    /// 陀螺仪开关改变。
    /// </summary>
    private void OnGyroToggleChanged(bool isOn)
    {
        // Only the gyro toggle is observed; choosing the button toggle turns this one off and
        // arrives here with false.
        if (isOn)
        {
            canUseGyro = true;
            right.gameObject.SetActive(false);
            left.gameObject.SetActive(false);
            PlayerPrefs.SetInt("CompassMode", 0);
        }
        else
        {
            canUseGyro = false;
            right.gameObject.SetActive(true);
            left.gameObject.SetActive(true);
            PlayerPrefs.SetInt("CompassMode", 1);
        }
    }

    void OnDisable()
    {
        // The pointer tween is killed only while the shake is still running.
        if (null != tweener && tweener.IsPlaying())
        {
            pointer.transform.DOKill();
        }

        lightTween.DOPause();
        lightTween.gameObject.SetActive(false);

        // Rewinding returns the charm animations to their start, so the next ShowSpirit plays them
        // from the beginning.
        sp1Tween.DORewind();
        sp2Tween.DORewind();
        sp3Tween.DORewind();

        spirit1.onClick.RemoveAllListeners();
        spirit2.onClick.RemoveAllListeners();
        spirit3.onClick.RemoveAllListeners();
        tip.onClick.RemoveListener(OnClickTip);
        gyrotoggle.onValueChanged.RemoveListener(OnGyroToggleChanged);

        left.OnPointerDownEvent -= OnPointerDownLeft;
        right.OnPointerDownEvent -= OnPointerDownRight;

        left.OnPointerUpEvent -= OnPointerUpLeft;
        right.OnPointerUpEvent -= OnPointerUpRight;
    }

    void OnClickTip()
    {
        // Saving the key keeps the tip hidden on later enables.
        PlayerPrefs.SetInt("CompassTip", 1);
        tip.gameObject.SetActive(false);
        showTip = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (showTip || isEnd)
            return;

        if (canUseGyro)
        {
            MoveCompass();
        }
        else
        {
            // Holding both buttons leaves the heading unchanged.
            if (clickLeft && clickRight)
            {

            }
            else if (clickLeft)
            {
                // Turns at 50 degrees per second; at 60 frames per second that is about 0.83
                // degrees per frame.
                trueHeading = (trueHeading + (50 * Time.deltaTime)) % 360;
            }
            else if (clickRight)
            {
                trueHeading = (trueHeading - (50 * Time.deltaTime)) % 360;
            }

            Quaternion target = Quaternion.Euler(0, 0, trueHeading);
            // Each frame closes 5% of the remaining gap, so the pointer eases toward the heading
            // instead of snapping.
            pointer.transform.localRotation = Quaternion.Slerp(pointer.transform.localRotation, target, 0.05f);
        }

        float tth = trueHeading > 0 ? trueHeading : 360f + trueHeading;

        // A plain difference is compared, so moving from 358 to 2 counts as a 356 degree jump and
        // restarts the countdown.
        if (Mathf.Abs(curAngle - tth) > 15f)
        {
            interval = 5f;
            curAngle = tth;
            if (showHint)
            {
                hintGroup.DOFade(0f, 1.5f);
                showHint = false;
            }
        }
        else
        {
            interval -= Time.deltaTime;
        }

        // After five seconds with no move larger than 15 degrees, the hint fades in over 1.5
        // seconds.
        if (interval <= 0f && !showHint)
        {
            showHint = true;
            hintGroup.DOFade(1f, 1.5f);
        }

        // The second test catches headings just past 0 when the target lies near 360, for example
        // tth 2 and target 358 give 2 + 360 - 358 = 4.
        if (Mathf.Abs(tth - targetAngle) < 5f || Mathf.Abs(tth + 360 - targetAngle) < 5f)
        {
            isEnd = true;
            ShowSpirit();
            if (showHint)
            {
                hintGroup.DOFade(0f, 1.5f);
                showHint = false;
            }    
        }
    }

    /// <summary>
    /// These flags are true only between pointer down and up, and Update reads them each frame.
    /// </summary>
    void OnPointerDownLeft()
    {
        clickLeft = true;
    }

    void OnPointerDownRight()
    {
        clickRight = true;
    }

    void OnPointerUpLeft()
    {
        clickLeft = false;
    }

    void OnPointerUpRight()
    {
        clickRight = false;
    }

    void ShowSpirit()
    {
        Handheld.Vibrate();
        lightTween.gameObject.SetActive(true);
        lightTween.DOPlay();

        // A yoyo loop with -1 loops shakes until DOKill in ChoicePath or OnDisable.
        tweener = pointer.transform.DOShakeRotation(5.0f, 45.0f, 15, 15.0f).SetLoops(-1, LoopType.Yoyo);

        // CameraRoot
        CameraRoot root = ResourceModule.engine.CameraManager.FindCameraRoot("UICamera");
        // The effect is added to the first camera under the UICamera root; OnClick finds it there
        // and destroys it.
        VisionAura vision = root.GetComponentInChildren<Camera>().gameObject.AddComponent<VisionAura>();
        vision.Color = new Color(0.14f, 0.18f, 0.26f, 1.0f);
        vision.Twist = 0.18f;

        PlayAudio("扫描到灵体", false);
        PlayAudio("符咒出现", false);

        panel.SetActive(true);

        TiltDownEffect td = null;
        // Each check stands alone, so several charms can appear together.
        if (spirits.Contains("1"))
        {
            spirit1.gameObject.SetActive(true);
            td = sp1Tween.GetComponent<TiltDownEffect>();
            // Turning TiltDownEffect off and on again runs its OnEnable, so it restarts
            // each time a charm appears.
            td.enabled = false;
            td.enabled = true;
            sp1Tween.DOPlay();
        }
        if (spirits.Contains("2"))
        {
            spirit2.gameObject.SetActive(true);
            td = sp2Tween.GetComponent<TiltDownEffect>();
            td.enabled = false;
            td.enabled = true;
            sp2Tween.DOPlay();
        }
        if (spirits.Contains("3"))
        {
            spirit3.gameObject.SetActive(true);
            td = sp3Tween.GetComponent<TiltDownEffect>();
            td.enabled = false;
            td.enabled = true;
            sp3Tween.DOPlay();
        }
    }

    void OnClick(int index)
    {
        // CameraRoot
        CameraRoot root = ResourceModule.engine.CameraManager.FindCameraRoot("UICamera");
        VisionAura vision = root.GetComponentInChildren<VisionAura>();

        if (null != vision)
        {
            Destroy(vision);
        }

        PlayAudio("符咒消失", false);

        // Listeners are removed first, so further clicks during the 1.5 second dissolve start
        // nothing new.
        spirit1.onClick.RemoveAllListeners();
        spirit2.onClick.RemoveAllListeners();
        spirit3.onClick.RemoveAllListeners();
        switch (index)
        {
            case 1:
                sp1Tween.gameObject.GetComponent<TiltDownEffect>().enabled = false;
                DestroyedEffect fx1 = sp1Tween.gameObject.AddComponent<DestroyedEffect>();
                fx1.enabled = false;
                fx1.enabled = true;
                // Strength runs from 0 to 1 over 1.5 seconds, and ChoicePath follows only when the
                // tween completes.
                DOTween.To(x => fx1.Strength = x, 0f, 1, 1.5f).onComplete = () => { ChoicePath(index); };
                break;
            case 2:
                sp2Tween.gameObject.GetComponent<TiltDownEffect>().enabled = false;
                DestroyedEffect fx2 = sp2Tween.gameObject.AddComponent<DestroyedEffect>();
                fx2.enabled = false;
                fx2.enabled = true;
                DOTween.To(x => fx2.Strength = x, 0f, 1, 1.5f).onComplete = () => { ChoicePath(index); };
                break;
            case 3:
                sp3Tween.gameObject.GetComponent<TiltDownEffect>().enabled = false;
                // This case reuses a DestroyedEffect already on the object; cases 1 and 2 always
                // add a new one.
                DestroyedEffect fx3 = sp3Tween.gameObject.GetComponent<DestroyedEffect>();
                if (null == fx3)
                {
                    fx3 = sp3Tween.gameObject.AddComponent<DestroyedEffect>();
                }
                fx3.enabled = false;
                fx3.enabled = true;
                DOTween.To(x => fx3.Strength = x, 0f, 1, 1.5f).onComplete = () => { ChoicePath(index); };
                break;
        }
    }

    void ChoicePath(int index)
    {
        if (null != tweener)
        {
            pointer.transform.DOKill();
        }

        if (null != ResourceModule.engine)
        {
            // Writes the chosen index into the parameter OnEnable read, so the set of digits
            // becomes this single choice; if the engine is null, the window stays open.
            ResourceModule.engine.Param.SetParameterInt(UIAsset.paramJson, index);
            ResourceModule.engine.UiManager.IsInputTrigCustom = true;
            this.Close();
        }
    }

    void MoveCompass()
    {
        if (!SystemInfo.supportsGyroscope)
            return;

        // The heading is scaled by eight, so the pointer turns eight times faster than the device:
        // 50 degrees gives 400, then 40; 0 becomes 360, then 0.
        float th = Input.compass.magneticHeading;
        th = th > 0 ? th : th + 360;
        th = th * 8.0f;
        th %= 360;
        trueHeading = th;

        Quaternion target = Quaternion.Euler(0, 0, th);
        pointer.transform.localRotation = Quaternion.Slerp(pointer.transform.localRotation, target, 0.05f);
    }

    void PlayAudio(string name, bool isLoop = false)
    {
        if (null == ResourceModule.engine)
            return;

        // Resolves the label to a sound-effect file through the sound settings, loads it for this
        // window and plays it at volume 1.
        var file = AssetFileManager.GetFileCreateIfMissing(ResourceModule.engine.DataManager.SettingDataManager.SoundSetting.LabelToFilePath(name, SoundType.Se), ResourceModule.engine.DataManager.SettingDataManager.SoundSetting.FindData(name));

        AssetFileManager.Load(file, this);
        ResourceModule.engine.SoundManager.PlaySe(file, 1, name, SoundPlayMode.Add, isLoop);
    }
}
