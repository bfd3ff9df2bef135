/*
 * Drives the game's startup through Host. It points Host at the nearest Assets folder and
 * registers builders for the "Start" and "Tanling" scenes, then loads "Start" and hands
 * Host.RunUntil a stop condition. That condition prints each new progress text and reads the
 * procedure state machine through App and its FsmModule. The exit code is 0 when RunUntil returns
 * true and 1 otherwise.
 */
using System;
using System.IO;
using GarmeVio.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the host's part. Says what the scenes hold, loads "Start" and runs frames
/// until the procedures reach ProcedureUtageStart.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Host.AssetsPath = FindAssets();
        // Set only when the "Start" builder runs, so the stop condition must check it for null
        // before reading the progress text.
        GameMain gameMain = null;
        Host.Scenes["Start"] = () =>
        {
            GameObject main = new GameObject("GameMain");
            gameMain = main.AddComponent<GameMain>();
            gameMain.slider = new GameObject("Slider").AddComponent<Slider>();
            gameMain.progress = new GameObject("Progress").AddComponent<Text>();
        };
        Host.Scenes["Tanling"] = () =>
        {
            GameObject engine = new GameObject("AdvEngine");
            engine.AddComponent<Utage.AdvEngine>();
            Utage.AdvEngineStarter starter = engine.AddComponent<Utage.AdvEngineStarter>();
            starter.Strage = Utage.AdvEngineStarter.StrageType.StreamingAssets;
            starter.RootResourceDir = "Utage";
        };

        SceneManager.LoadScene("Start");
        // Holds the last progress text printed, so each distinct text is written once instead of
        // every frame.
        string shown = null;
        bool reached = Host.RunUntil(() =>
        {
            if (gameMain != null && !string.IsNullOrEmpty(gameMain.progress.text) && gameMain.progress.text != shown)
            {
                shown = gameMain.progress.text;
                Console.WriteLine("Progress: " + shown);
            }
            return CurrentProcedure() is ProcedureUtageStart;
        });

        IProcedure procedure = CurrentProcedure();
        Console.WriteLine("Procedure reached: " + (procedure == null ? "none" : procedure.GetType().Name));
        return reached ? 0 : 1;
    }

    /// <summary>
    /// Reads the current state of the IProcedure state machine; null while there is no App, no such
    /// machine, or the machine hasn't been started.
    /// </summary>
    private static IProcedure CurrentProcedure()
    {
        if (App.Instance == null)
        {
            return null;
        }
        IFsm<IProcedure> fsm = App.Instance.Get<IFsmModule>().GetFsm<IProcedure>();
        return fsm == null ? null : fsm.CurrentState;
    }

    // The Assets folder next to the project, found upwards from the program's own folder.
    private static string FindAssets()
    {
        // Walks from the program's folder up to the file-system root and takes the first Assets
        // folder found; null if there is none on the way.
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string assets = Path.Combine(dir.FullName, "Assets");
            if (Directory.Exists(assets))
            {
                return assets;
            }
        }
        return null;
    }
}
