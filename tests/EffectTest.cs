/*
 * Tests sprite effects at two levels. SpriteEffectDataManager records effect commands built from
 * script rows, keeps them through an engine save, and applies them to named children of the
 * graphic manager. The image effect components swap the materials of the RawImages under their
 * GameObject, drive shader values from their fields over time, and put the default material back
 * when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    public class EffectTest
    {
        /// <summary>
        /// Builds a command row with only the columns the effects read: target in Arg1, effect type
        /// in Arg2, animation name in Arg3 and time in Arg6.
        /// </summary>
        static AdvCommandSpriteEffectBase Command(string target, string type, string animation = "", string time = "")
        {
            return new AdvCommandSpriteEffectBase(new StringGridRow(new Dictionary<string, string>
            {
                { "Arg1", target }, { "Arg2", type }, { "Arg3", animation }, { "Arg6", time }
            }));
        }

        static RawImage Image(GameObject parent)
        {
            RawImage image = new GameObject("Image").AddComponent<RawImage>();
            image.transform.SetParent(parent.transform);
            return image;
        }

        static GameObject Child(Component parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        [Fact]
        public void RecordedEffectsGoThroughASaveAndStartOnTheirTargets()
        {
            World.Reset();
            AdvEngine engine = new GameObject("AdvEngine").AddComponent<AdvEngine>();
            SpriteEffectDataManager manager = Child(engine, "Effects").AddComponent<SpriteEffectDataManager>();
            manager.engine = engine;
            GameObject sprite = Child(engine.GraphicManager, "Sprite");
            GameObject other = Child(engine.GraphicManager, "Other");
            AnimationClip clip = new AnimationClip();
            clip.name = "Shake";
            // Shake is registered in the animation settings so that the Compression command naming
            // it can find its clip.
            engine.DataManager.SettingDataManager.AnimationSetting.List.Add(new AdvAnimationData("Shake", clip));
            Host.Frame();

            manager.OpenEffect(Command("Sprite", "Compression", "Shake", "1"));
            manager.OpenEffect(Command("Sprite", "Destroyed"));
            manager.OpenEffect(Command("Other", "TiltDown", "", "2"));
            manager.OpenEffect(Command("Other", "Blur"));
            // A command whose target does not exist is still recorded; its error appears only when
            // the effects start.
            manager.OpenEffect(Command("Missing", "Destroyed"));
            manager.OpenEffect(Command("Other", "Compression"));
            // This close carries time 1, while the recorded Compression on Other has an empty
            // time, so nothing is removed and six entries remain. The next close, with the same
            // arguments as the open, removes the entry.
            manager.CloseEffect(Command("Other", "Compression", "", "1"));
            Assert.Equal(6, manager.SpriteEffectData.Data.Count);
            manager.CloseEffect(Command("Other", "Compression"));
            Assert.Equal(5, manager.SpriteEffectData.Data.Count);

            byte[] save = engine.WriteSaveData();
            manager.OnClear();
            Assert.Empty(manager.SpriteEffectData.Data);
            // After a save, a clear and a read, the five entries come back in order: index 2 is
            // the third open, Other's TiltDown with time 2.
            engine.ReadSaveData(save);
            Assert.Equal(5, manager.SpriteEffectData.Data.Count);
            Assert.Equal("Other", manager.SpriteEffectData.Data[2].Target);
            Assert.Equal("TiltDown", manager.SpriteEffectData.Data[2].ImageEffectType);
            Assert.Equal(2f, manager.SpriteEffectData.Data[2].Time);
            Assert.Equal("Shake", manager.SpriteEffectData.Data[0].AnimationName);

            manager.StartEffect();
            // Starting twice still leaves one of each effect component per target, and Other
            // receives only TiltDown, since Blur is not an image effect pattern.
            manager.StartEffect();
            Assert.Single(sprite.GetComponents<CompressionEffect>());
            Assert.Single(sprite.GetComponents<DestroyedEffect>());
            Assert.Single(other.GetComponents<TiltDownEffect>());
            Assert.Null(other.GetComponent<DestroyedEffect>());
            Assert.Equal(0f, sprite.GetComponent<CompressionEffect>().Strength);
            Assert.Contains("Log: Play animation Shake on Sprite", World.Logs);
            Assert.Contains("Error: Blur is not find in Image effect patterns", World.Logs);
            Assert.Contains("Error: Missing is not found", World.Logs);

            Host.Frame(0.5f);
            // Compression with time 1 ramps its strength from 0 to 1 over that second, so it reads
            // 0.5 at 0.5 s; Destroyed also reads 1 by the end, and no Timer is left on the sprite.
            Assert.Equal(0.5f, sprite.GetComponent<CompressionEffect>().Strength, 3);
            Assert.Null(sprite.GetComponent<AdvAnimationPlayer>());
            Host.Frame(0.5f);
            Assert.Equal(1f, sprite.GetComponent<CompressionEffect>().Strength);
            Assert.Equal(1f, sprite.GetComponent<DestroyedEffect>().Strength);
            Assert.Null(sprite.GetComponent<Timer>());
        }

        [Fact]
        public void ImageEffectsSetTheirImagesMaterialsAndPutTheDefaultBack()
        {
            World.Reset();
            GameObject go = new GameObject("Sprite");
            RawImage a = Image(go);
            RawImage b = Image(go);
            // Adding the effect swaps the material of each RawImage under the GameObject at once,
            // before any frame runs.
            DestroyedEffect destroyed = go.AddComponent<DestroyedEffect>();
            Assert.Equal("2DImageFx/Standard/DestroyedFX", a.material.name);
            destroyed.alpha = 0.25f;
            destroyed.Strength = 0.7f;
            b.material = new Material(Shader.Find("Other"));
            Host.Frame();
            // A material set on an image from outside is replaced by the effect's forceMaterial on
            // the next frame.
            Assert.Same(destroyed.forceMaterial, b.material);
            // The effect's alpha of 0.25 shows as _Alpha 0.75, one minus the field, while Strength
            // passes to _Distortion unchanged.
            Assert.Equal(0.75f, a.material.GetFloat("_Alpha"));
            Assert.Equal(0.7f, a.material.GetFloat("_Distortion"));
            Assert.Equal(1f, a.material.GetFloat("_Size"));
            Object.Destroy(destroyed);
            Host.Frame();
            // Destroying the effect puts Sprites/Default back on the images it had changed.
            Assert.Equal("Sprites/Default", b.material.name);

            TiltDownEffect tilt = go.AddComponent<TiltDownEffect>();
            Assert.Equal("2DImageFx/ExtraShaders/TiltDown", a.material.name);
            // Time 10/3 s at speed 0.15 is the curve's top; 10 s goes past its end and pings back to it.
            Host.Frame(10f / 3f - Time.time);
            Assert.Equal(0.08f, a.material.GetFloat("TiltDownUV_TiltDownUV_Value_1"), 3);
            Host.Frame(20f / 3f);
            // After 20/3 s more the clock reads 10 s, which is 1.5 curve units at 0.15 per second;
            // ping-ponging back from the end at 1 gives 0.5 again, so b also reads 0.08.
            Assert.Equal(0.08f, b.material.GetFloat("TiltDownUV_TiltDownUV_Value_1"), 3);
            Object.Destroy(tilt);
            Host.Frame();
            Assert.Equal("Sprites/Default", a.material.name);

            // An effect on an object without images finds the ones added later.
            GameObject empty = new GameObject("Empty");
            CompressionEffect compression = empty.AddComponent<CompressionEffect>();
            compression.Strength = 0.8f;
            RawImage late = Image(empty);
            Host.Frame();
            // After two frames the image added later holds the compression material, carrying the
            // strength set before the image existed.
            Host.Frame();
            Assert.Equal("2DImageFx/Standard/CompressionFX", late.material.name);
            Assert.Equal(0.8f, late.material.GetFloat("_Compression"));
            Object.Destroy(compression);
            Host.Frame();
            Assert.Equal("Sprites/Default", late.material.name);
        }
    }
}
