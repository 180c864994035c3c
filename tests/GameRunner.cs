using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VeldaVel.Tests
{
    /// <summary>
    /// Starts the game as the host does (the game's start, then SplashScene, frames of 1/30 s) in a
    /// save folder of its own, after clearing what an earlier game of the same test run left:
    /// the stand-in's objects and the game's static state.
    /// </summary>
    static class GameRunner
    {
        static readonly Assembly _game = typeof(Game).Assembly;

        internal static string NewSaveFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "veldavel-game-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static void Start(string saveFolder)
        {
            Engine.Reset();
            foreach (Type type in _game.GetTypes().Where(t => !t.ContainsGenericParameters)) {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                    if (!field.IsLiteral && !field.IsInitOnly) {
                        field.SetValue(null, null);
                    }
                }
            }
            Application.persistentDataPath = saveFolder;
            Engine.Start(_game);
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("SplashScene", LoadSceneMode.Single);
        }

        /// <summary>Starts a game and runs it until the base scene has shown its counts.</summary>
        internal static void StartToBase(string saveFolder)
        {
            Start(saveFolder);
            RunUntil(() => Text("BaseScene/chefCountLabel") != "");
        }

        /// <summary>Runs frames until the condition holds; fails the test after maxSeconds.</summary>
        internal static void RunUntil(Func<bool> condition, float maxSeconds = 10f)
        {
            for (int frame = 0; frame < maxSeconds * Engine.FRAMES_PER_SECOND; frame++) {
                if (condition()) {
                    return;
                }
                Engine.RunFrame();
            }
            Assert.That(condition(), Is.True, "The game did not get there in " + maxSeconds + " s.");
        }

        internal static void RunSeconds(float seconds)
        {
            Engine.RunSeconds(seconds);
        }

        internal static string Topmost()
        {
            return Wellador.SceneManager.GetTopmostScene();
        }

        /// <summary>The active object at the path, or null (no placeholder is made for a miss).</summary>
        internal static GameObject Find(string path)
        {
            return Engine.FindActive(path);
        }

        /// <summary>The text shown at the path, or "" when nothing is shown there.</summary>
        internal static string Text(string path)
        {
            GameObject found = Find(path);
            TMPro.TMP_Text text = found == null ? null : found.components.OfType<TMPro.TMP_Text>().FirstOrDefault();
            return text == null ? "" : text.text;
        }

        /// <summary>A method sent to the object at the path, as the host's "tap PATH METHOD [ARG]".</summary>
        internal static void Tap(string path, string method, object argument = null)
        {
            GameObject found = Find(path);
            Assert.That(found, Is.Not.Null, "Nothing active at " + path);
            found.SendMessage(method, argument);
        }
    }
}
