// Test helper: a fresh Player run on a temporary data folder, driven by the Player's own commands.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class Session : IDisposable
    {
        public readonly string DataPath;

        static Dictionary<FieldInfo, object> initialStatics;

        public Session(string dataPath = null, bool editor = false, string model = null, bool start = true)
        {
            RestoreGameStatics();
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            EngineHost.Output = null;
            Boot.Setup(DataPath, editor, model);
            if (start) EngineHost.Start();
        }

        /// <summary>A new process starts with the game's static fields as their initializers set them.</summary>
        static void RestoreGameStatics()
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            if (initialStatics == null)
            {
                initialStatics = typeof(LansaRen.ThePurgeAR.GameManager).Assembly.GetTypes()
                    .Where(t => !t.IsGenericTypeDefinition)
                    .SelectMany(t => t.GetFields(flags))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (var pair in initialStatics) pair.Key.SetValue(null, pair.Value);
        }

        /// <summary>Runs Player commands, one a line; returns what the last one said.</summary>
        public string Do(params string[] lines)
        {
            string said = "";
            foreach (string line in lines) said = Commands.Run(line);
            return said;
        }

        /// <summary>As a person reaches Main on a first launch: storage OK, Continue, how-to exit, camera OK.</summary>
        public void ThroughStartupToMain()
        {
            Do("wait 0.1", "click PopUpOkButton", "wait 0.5", "click ContinueButton", "wait 1.4", "click HowToExitButton", "wait 0.3", "click PopUpOkButton", "wait 0.5");
        }

        /// <summary>OKs SCAN YOUR FLOOR and reports a 4 by 4 m floor where the phone looks; ends in preparation.</summary>
        public void ScanFloor()
        {
            Do("click PopUpOkButton", "wait 1.1", "plane f1 floor 0 0 1.7 4 4", "wait 3.5");
        }

        /// <summary>Opens the tray, chooses its K-th item (set order) and confirms it where the phone looks.</summary>
        public static string[] PlaceCommands(int k)
        {
            return new[] { "click DefensesButton", "wait 0.6", "click DefenseItemButton[" + k + "]", "wait 0.6", "click PlacementConfirmButton", "wait 1.6" };
        }

        public void Place(params int[] items)
        {
            foreach (int k in items) Do(PlaceCommands(k));
        }

        public bool Logged(string text) { return EngineHost.Log.Any(l => l.Contains(text)); }
        public string Screen() { return Commands.Show(); }
        public GameObject Find(string name) { return Commands.Find(name); }
        public T Get<T>(string name) where T : Component { GameObject go = Find(name); return go == null ? null : go.GetComponent<T>(); }

        public void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
