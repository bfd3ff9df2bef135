// Stand-in for the Utage novel engine: plain, holding only what the game calls (effects, graphics, cameras, sound, settings).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    public static class AdvEffectManager
    {
        public enum TargetType
        {
            Default,
        }
    }

    public interface IImageEffectStrength
    {
        float Strength { get; set; }
    }

    // Runs over the frames for a duration, calling back each frame and at the end.
    public class Timer : MonoBehaviour
    {
        float duration;
        float time;
        bool isPlaying;
        Action<Timer> onUpdate;
        Action<Timer> onComplete;

        public bool AutoDestroy { get; set; }
        public float Time01 { get; private set; }

        public void StartTimer(float duration, Action<Timer> onUpdate, Action<Timer> onComplete)
        {
            this.duration = duration;
            this.onUpdate = onUpdate;
            this.onComplete = onComplete;
            time = 0;
            Time01 = 0;
            isPlaying = true;
            onUpdate(this);
        }

        public float GetCurve(float start, float end)
        {
            return start + (end - start) * Time01;
        }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            Time01 = duration <= 0 || time >= duration ? 1 : time / duration;
            onUpdate(this);
            if (Time01 >= 1)
            {
                isPlaying = false;
                onComplete(this);
                if (AutoDestroy)
                {
                    Destroy(this);
                }
            }
        }
    }

    public class AdvAnimationData
    {
        public AdvAnimationData(string name, AnimationClip clip)
        {
            Name = name;
            Clip = clip;
        }

        public string Name { get; private set; }
        public AnimationClip Clip { get; private set; }
    }

    // A clip here has no length: it ends at the next frame.
    public class AdvAnimationPlayer : MonoBehaviour
    {
        AnimationClip clip;
        Action onEnd;

        public bool AutoDestory { get; set; }
        public bool EnableSave { get; set; }

        public void Play(AnimationClip clip, float speed, Action onEnd)
        {
            this.clip = clip;
            this.onEnd = onEnd;
            Debug.Log("Play animation " + clip.name + " on " + gameObject.name);
        }

        void Update()
        {
            if (clip == null)
            {
                return;
            }
            clip = null;
            onEnd();
            if (AutoDestory)
            {
                Destroy(this);
            }
        }
    }

    public class AdvGraphicManager : MonoBehaviour
    {
        public GameObject FindObjectOrLayer(string name)
        {
            foreach (Transform child in GetComponentsInChildren<Transform>(true))
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }
            }
            return null;
        }
    }

    public class CameraManager : MonoBehaviour
    {
        public CameraRoot FindCameraRoot(string name)
        {
            foreach (CameraRoot root in GetComponentsInChildren<CameraRoot>(true))
            {
                if (root.name == name)
                {
                    return root;
                }
            }
            return null;
        }
    }

    public class CameraRoot : MonoBehaviour
    {
    }

    public class VisionAura : MonoBehaviour
    {
        public Color Color { get; set; }
        public float Twist { get; set; }
    }

    public class AdvDataManager : MonoBehaviour
    {
        AdvSettingDataManager settingDataManager = new AdvSettingDataManager();

        public AdvSettingDataManager SettingDataManager { get { return settingDataManager; } }
    }

    public class AdvSettingDataManager
    {
        AdvAnimationSetting animationSetting = new AdvAnimationSetting();
        AdvSoundSetting soundSetting = new AdvSoundSetting();

        public AdvAnimationSetting AnimationSetting { get { return animationSetting; } }
        public AdvSoundSetting SoundSetting { get { return soundSetting; } }
    }

    public class AdvAnimationSetting
    {
        // Host/test: the animations the scenario defines.
        public List<AdvAnimationData> List = new List<AdvAnimationData>();

        public AdvAnimationData Find(string name)
        {
            return List.Find(x => x.Name == name);
        }
    }

    // No sound table here: a label is its own file path.
    public class AdvSoundSetting
    {
        public string LabelToFilePath(string label, SoundType type)
        {
            return label;
        }

        /// <summary>
        /// Always null in this stub, so no label finds sound setting data, even one the scenario
        /// defines.
        /// </summary>
        public object FindData(string label)
        {
            return null;
        }
    }

    public enum SoundType
    {
        Se,
    }

    public enum SoundPlayMode
    {
        Add,
    }

    public class AssetFile
    {
        public AssetFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public static class AssetFileManager
    {
        public static AssetFile GetFileCreateIfMissing(string path, object settingData)
        {
            return new AssetFile(path);
        }

        // Nothing to load headless.
        public static void Load(AssetFile file, object referenceObj)
        {
        }
    }

    // Logs what plays.
    public class SoundManager : MonoBehaviour
    {
        public void PlaySe(AssetFile file, float volume, string label, SoundPlayMode playMode, bool isLoop)
        {
            Debug.Log("PlaySe " + label + " (" + file.FileName + ") volume " + volume + ", " + playMode + (isLoop ? ", loop" : ""));
        }
    }
}
