// The Unity player's part, and no more: sets the save folder (first argument, default saves/ in
// the working directory), starts the game (its [RuntimeInitializeOnLoadMethod] start, then
// SplashScene), runs frames, and reads typed commands from standard input, one a line. After each
// command it runs one second of frames and prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VeldaVel;

namespace VeldaVel.Host
{
    public static class Program
    {
        /// <summary>
        /// The HELP text is printed once at start and is also the message thrown for an unknown
        /// command, so a mistyped command shows the usage again after its "! " prefix.
        /// </summary>
        const string HELP = "commands: tap PATH | tap PATH METHOD [ARG] | type PATH TEXT | choose PATH N | close SCENE | key escape | wait SECONDS | show | quit";

        public static void Main(string[] args)
        {
            // A relative argument resolves against the working directory, and CreateDirectory
            // leaves an existing folder as it is; the path is set before the engine starts, so any
            // save read during start-up already uses it.
            string saveFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "saves");
            Directory.CreateDirectory(saveFolder);
            Application.persistentDataPath = saveFolder;

            Engine.Start(typeof(Game).Assembly);
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("SplashScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
            // LoadSceneAsync completes over frames, so one second is run before the first screen
            // is printed.
            Engine.RunSeconds(1f);
            Console.WriteLine(HELP);
            PrintScreen();

            string line;
            // The loop ends at end of input or at "quit", which exits without printing; a blank
            // line is skipped without running frames.
            while ((line = Console.ReadLine()) != null) {
                List<string> words = Split(line);
                if (words.Count == 0) {
                    continue;
                }
                if (words[0] == "quit") {
                    break;
                }
                Console.WriteLine("> " + line);
                // The default of 1 second means a failing command, such as "wait abc" whose parse
                // throws, still runs one second of frames and prints the screen after its "! "
                // message.
                float seconds = 1f;
                try {
                    seconds = Run(words);
                } catch (Exception exception) {
                    Console.WriteLine("! " + exception.Message);
                }
                Engine.RunSeconds(seconds);
                PrintScreen();
            }
        }

        /// <summary>Carries out one command; returns the seconds of frames to run after it.</summary>
        static float Run(List<string> words)
        {
            string command = words[0];
            // For "key" and "wait" this second word is the argument rather than a path, so "wait
            // 2.5" returns 2.5 seconds; it is null when the command stands alone.
            string path = words.Count > 1 ? words[1] : null;
            switch (command) {
                case "tap":
                    GameObject tapped = Find(path);
                    if (words.Count > 2) {
                        // With a METHOD word the button checks are skipped and the named method is
                        // sent to the object, with the optional ARG or null.
                        tapped.SendMessage(words[2], words.Count > 3 ? words[3] : null);
                    } else {
                        Button button = Exact<Button>(tapped);
                        // A button that cannot be clicked on screen cannot be tapped either.
                        if (button == null || !button.interactable) {
                            throw new InvalidOperationException("no interactable button at " + path);
                        }
                        button.onClick.Invoke();
                    }
                    return 1f;
                case "type":
                    TMP_InputField field = Exact<TMP_InputField>(Find(path));
                    if (field == null) {
                        throw new InvalidOperationException("no input field at " + path);
                    }
                    // A missing TEXT types an empty string; quotes let TEXT keep its spaces.
                    field.TypeAndSubmit(words.Count > 2 ? words[2] : "");
                    return 1f;
                case "choose":
                    TMP_Dropdown dropdown = Exact<TMP_Dropdown>(Find(path));
                    if (dropdown == null) {
                        throw new InvalidOperationException("no dropdown at " + path);
                    }
                    // A missing N makes words[2] throw, and a non-number makes int.Parse throw;
                    // both end up as "! " lines in Main.
                    dropdown.value = int.Parse(words[2]);
                    return 1f;
                case "close":
                    Close(Find(path));
                    return 1f;
                case "key":
                    if (path != "escape") {
                        throw new InvalidOperationException("only 'key escape' is known");
                    }
                    Input.FeedKeyUp(KeyCode.Escape);
                    return 1f;
                case "wait":
                    // This return value is used as the number of seconds of frames that Main runs
                    // next.
                    return float.Parse(path, System.Globalization.CultureInfo.InvariantCulture);
                case "show":
                    // Returning zero prints the screen again without asking for a second of
                    // frames.
                    return 0f;
                default:
                    throw new InvalidOperationException(HELP);
            }
        }

        /// <summary>
        /// The popup's close button that the scene file would hold: the game's own
        /// ClosePopUpButton for that scene, added to the scene and clicked.
        /// </summary>
        static void Close(GameObject sceneRoot)
        {
            // currentSceneName comes from the root object's name, so the root passed in must carry
            // the scene's name. The Button fetched below is not added here, so it must come with
            // ClosePopUpButton.
            var closeButton = new GameObject("closeButton");
            closeButton.transform.SetParent(sceneRoot.transform);
            closeButton.AddComponent<ClosePopUpButton>().currentSceneName = sceneRoot.name;
            closeButton.GetComponent<Button>().onClick.Invoke();
        }

        static GameObject Find(string path)
        {
            // A command with no PATH reaches here with null and gets the same "nothing active"
            // error.
            GameObject found = path == null ? null : Engine.FindActive(path);
            if (found == null) {
                throw new InvalidOperationException("nothing active at " + path);
            }
            return found;
        }

        /// <summary>The component the object holds, without a placeholder's blank answer.</summary>
        static T Exact<T>(GameObject gameObject) where T : Component
        {
            // c != null uses Unity's overloaded ==, so a component that reports itself as null is
            // passed over; null is returned when none is left.
            return gameObject.components.OfType<T>().FirstOrDefault(c => c != null);
        }

        static void PrintScreen()
        {
            Console.WriteLine("== " + Wellador.SceneManager.GetTopmostScene() + " ==");
            // The roots are copied to an array so the loop walks a fixed list.
            foreach (GameObject root in Engine.roots.ToArray()) {
                Print(root, root.name);
            }
            Console.WriteLine();
        }

        static void Print(GameObject gameObject, string path)
        {
            // Returning here also hides every child, since they are visited only below.
            if (!gameObject.activeSelf || gameObject.destroyed) {
                return;
            }
            foreach (Component component in gameObject.components.ToArray()) {
                if (component.destroyed) {
                    continue;
                }
                // The else-if chain prints each component under one kind at most. Texts print only
                // when enabled and non-empty, and buttons only when enabled and holding listeners;
                // inputs and dropdowns always print. Options A, B, C with value 1 print as "A | *B
                // | C".
                if (component is TMP_Text text && text.enabled && !string.IsNullOrEmpty(text.text)) {
                    Console.WriteLine("  text     " + path + ": " + OneLine(text.text));
                } else if (component is Button button && button.enabled && button.onClick.listenerCount > 0) {
                    Console.WriteLine("  button   " + path + (button.interactable ? "" : " (not interactable)"));
                } else if (component is TMP_InputField input) {
                    Console.WriteLine("  input    " + path + ": \"" + input.text + "\"");
                } else if (component is TMP_Dropdown dropdown) {
                    string options = string.Join(" | ", dropdown.options.Select((o, i) => (i == dropdown.value ? "*" : "") + o.text));
                    Console.WriteLine("  dropdown " + path + ": " + options);
                }
            }
            foreach (Transform child in gameObject.transform) {
                // Child paths are joined with "/", for example Canvas/panel/ok, and are printed in
                // the form the commands take as PATH.
                Print(child.gameObject, path + "/" + child.gameObject.name);
            }
        }

        static string OneLine(string text)
        {
            // This keeps each printed entry on one line; only "\n" is replaced.
            return text.Replace("\n", " / ");
        }

        /// <summary>Words of a command; a PATH or TEXT holding spaces is written in double quotes.</summary>
        static List<string> Split(string line)
        {
            // A quoted run becomes one word without its quotes, so tap "Main Canvas/ok" gives tap
            // and Main Canvas/ok; an unclosed quote stays part of a plain word.
            return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                .ToList();
        }
    }
}
