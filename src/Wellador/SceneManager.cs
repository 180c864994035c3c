/*
 * Loads scenes by name through Unity's scene manager, either replacing every loaded scene or
 * pushing one additively, after making sure the asset bundles the scene needs are loaded.
 * LoadScene leaves out bundles that are already loaded and waits for the rest, then
 * ContinueLoadingScene starts the async load. Once the scene is in, its SceneComponent gets the
 * parameters and the OnClosedScene callback, onFinishedLoadingScene is raised, and the bundles
 * marked for unloading are released. QueueScene lets one queued scene run at a time, each waiting
 * until the one before is destroyed. All state is static, so every caller shares the queue, the
 * additive stack and the pending bundle parameters.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using UnityEngine.Events;


namespace Wellador
{
    /// <summary>
    /// Lists the bundles to have loaded before a scene opens and the bundles to release after it
    /// has loaded, with the manager that does both; assetManager must be set whenever either array
    /// is non-empty.
    /// </summary>
    public class BundleLoadingParameters {
        public AssetBundleManager assetManager;
        public string[] bundlesToLoad;
        public string[] bundlesToUnload;

        public BundleLoadingParameters ()
        {
            this.assetManager = null;
            this.bundlesToLoad = null;
            this.bundlesToUnload = null;
        }

        public BundleLoadingParameters (string[] bundlesToLoad, AssetBundleManager assetManager, string[] bundlesToUnload=null)
        {
            this.assetManager = assetManager;
            this.bundlesToLoad = bundlesToLoad;
            this.bundlesToUnload = bundlesToUnload;
        }
    }

    public class SceneManager : MonoBehaviour
    {
        /// <summary>
        /// Raised after a loaded scene's component has its parameters and close callback, and
        /// before any bundles are unloaded.
        /// </summary>
        public static event Action onFinishedLoadingScene;
        /// <summary>
        /// Raised when a scene component is destroyed, before the next queued scene starts loading.
        /// </summary>
        public static event Action onSceneClosedEvent;

        // store the previous scene
        static string _previousScene = null;
        public static string previousScene { get { return _previousScene; } }

        /// <summary>
        /// Scenes waiting in QueueScene order; _currentTopPushed names the queued scene now open,
        /// or is null when none is.
        /// </summary>
        static List<QueuedScene> _queue;
        static string _currentTopPushed;

        /// <summary>
        /// Names of scenes pushed additively, newest on top; any non-PUSH load resets it, since
        /// single mode drops every other scene.
        /// </summary>
        static Stack<string> _additiveScenes;

        /// <summary>
        /// Kept from the last LoadScene that passed parameters, until HandleUnloadingOfAssets uses
        /// its unload list.
        /// </summary>
        static BundleLoadingParameters _bundleLoadingParameters;

        public static void LoadScene(string sceneName, SceneParameters parameters=null, BundleLoadingParameters bundleLoadingParams=null, LoadSceneType loadSceneType=LoadSceneType.LOAD) {
            // Recorded before the load starts, so previousScene is the scene that was active when
            // LoadScene was called.
            _previousScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            if (loadSceneType == LoadSceneType.PUSH) {
                if (_additiveScenes == null) {
                    _additiveScenes = new Stack<string>();
                }
                _additiveScenes.Push(sceneName);
            } else {
                _additiveScenes = new Stack<string>();
            }

            // A call without parameters keeps any earlier ones, so their unload list still runs
            // after this load.
            if (bundleLoadingParams != null) {
                _bundleLoadingParameters = bundleLoadingParams;
            }

            if ((bundleLoadingParams != null) && (bundleLoadingParams.bundlesToLoad != null) && (bundleLoadingParams.bundlesToLoad.Length > 0)) {
                List<string> bundlesToLoad = new List<string>();
                for (int i = 0; i < bundleLoadingParams.bundlesToLoad.Length; ++i) {
                    string bundleToLoad = bundleLoadingParams.bundlesToLoad[i];
                    // Only bundles not yet loaded are requested: with [a, b] where a is loaded,
                    // only b is fetched, and with both loaded the scene loads at once.
                    if (bundleLoadingParams.assetManager.HasLoadedAssetBundle(bundleToLoad) == false) {
                        bundlesToLoad.Add(bundleToLoad);
                    }
                }

                if (bundlesToLoad.Count > 0) {
                    IPromise<AssetBundle>[] promises = new IPromise<AssetBundle>[bundlesToLoad.Count];
                    for (int i = 0; i < promises.Length; ++i) {
                        promises[i] = bundleLoadingParams.assetManager.LoadAssetBundle(bundlesToLoad[i]);
                    }

                    // Promise.All resolves only when every bundle has loaded; if any load fails,
                    // the error is logged and the scene is not loaded.
                    Promise<AssetBundle>.All(promises)
                    .Then(
                        (assetBundles) => {
                            Debug.Log("Done loading scene.");
                            ContinueLoadingScene(sceneName, parameters, bundleLoadingParams, loadSceneType);
                        }
                    )
                    .Catch(
                        (exception) => {
                            Debug.LogError(exception.ToString());
                        }
                    );

                } else {
                    ContinueLoadingScene(sceneName, parameters, bundleLoadingParams, loadSceneType);
                }

            } else {
                ContinueLoadingScene(sceneName, parameters, bundleLoadingParams, loadSceneType);
            }
        }

        public static void QueueScene(string sceneName, SceneParameters parameters=null, BundleLoadingParameters bundleLoadingParams=null, LoadSceneType loadSceneType=LoadSceneType.LOAD) {
            if (_queue == null) _queue = new List<QueuedScene>();
            // With no queued scene open, the scene loads at once; otherwise it waits.
            // QueueScene(A) then QueueScene(B) loads A, and B starts when A's scene component is
            // destroyed.
            if (_currentTopPushed == null) {
                _currentTopPushed = sceneName;
                LoadScene(sceneName, parameters, bundleLoadingParams, loadSceneType);
            } else {
                QueuedScene queuedScene = new QueuedScene();
                queuedScene.sceneName = sceneName;
                queuedScene.parameters = parameters;
                queuedScene.bundleLoadingParams = bundleLoadingParams;
                queuedScene.loadSceneType = loadSceneType;
                _queue.Add(queuedScene);
            }
        }

        public static void UnloadScene(string sceneName) {
            if (_additiveScenes == null) {
                _additiveScenes = new Stack<string>();
            }

            // Only a name on top of the stack is popped; unloading a scene lower down leaves the
            // stack as it was, though that scene is still unloaded.
            if (_additiveScenes.Count > 0 && _additiveScenes.Peek() == sceneName) {
                _additiveScenes.Pop();
            }

            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);
        }

        static void ContinueLoadingScene(string sceneName, SceneParameters parameters, BundleLoadingParameters bundleLoadingParams, LoadSceneType loadSceneType) {
            AsyncOperation loadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, ConvertLoadSceneType(loadSceneType));

            if (parameters != null) {
                // The handler is declared before it is assigned so the lambda can unsubscribe
                // itself; it ignores other scenes that load meanwhile and runs once for this one.
                UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> eventHandler = null;
                eventHandler = (UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) => {
                    if (scene.name != sceneName) {
                        return;
                    }
                    OnFullyLoadedScene(scene, mode, parameters);
                    UnityEngine.SceneManagement.SceneManager.sceneLoaded -= eventHandler;
                };
                UnityEngine.SceneManagement.SceneManager.sceneLoaded += eventHandler;
            } else {
                // Without parameters to hand over, the scene still needs its close callback once it
                // has loaded, and only then are the events and unloads run.
                loadOperation.completed += (operation) => {
                    // Expects an active object named after the scene, carrying a SceneComponent
                    // whose type has that same name; otherwise no close callback is set.
                    GameObject gameObject = GameObject.Find(sceneName);
                    if (gameObject != null && gameObject.GetComponent(sceneName) is SceneComponent component) {
                        component.SetToCallOnClosed(OnClosedScene);
                    }
                    if (onFinishedLoadingScene != null) {
                        onFinishedLoadingScene();
                    }
                    HandleUnloadingOfAssets();
                };
            }
        }

        static void OnFullyLoadedScene(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode, SceneParameters parameters) {
            // When an object with the scene's name exists, it must carry a SceneComponent subclass
            // of that name, as the result is used directly; parameters go in before the close
            // callback is set.
            GameObject gameObject = GameObject.Find(scene.name);
            if (gameObject != null) {
                SceneComponent component = gameObject.GetComponent(scene.name) as SceneComponent;
                component.ReceiveSceneParameters(parameters);
                component.SetToCallOnClosed(OnClosedScene);
            }

            if (onFinishedLoadingScene != null) {
                onFinishedLoadingScene();
            }
            HandleUnloadingOfAssets();
        }

        static void HandleUnloadingOfAssets() {
            // Runs the unload list once and then forgets the parameters; with no unload list they
            // stay stored for a later load.
            if ((_bundleLoadingParameters != null) && (_bundleLoadingParameters.bundlesToUnload != null)) {
                string[] bundlesToUnload = _bundleLoadingParameters.bundlesToUnload;
                AssetBundleManager assetManager = _bundleLoadingParameters.assetManager;
                foreach (string bundleName in bundlesToUnload) {
                    assetManager.UnloadAssetBundle(bundleName, true);
                }
                _bundleLoadingParameters = null;
            }
        }

        /// <summary>
        /// Returns the top additive scene when asked for and one exists, otherwise the open queued
        /// scene, otherwise Unity's active scene.
        /// </summary>
        public static string GetTopmostScene(bool includeAdditive = true) {
            if (includeAdditive) {
                if (_additiveScenes == null) {
                    _additiveScenes = new Stack<string>();
                }

                if (_additiveScenes.Count > 0) {
                    string sceneOnTop = _additiveScenes.Peek();
                    if (sceneOnTop != null) return sceneOnTop;
                }
            }

            string currentSceneName = GetCurrentSceneName();
            if (_currentTopPushed != null) return _currentTopPushed;
            return currentSceneName;
        }

        public static string GetCurrentSceneName() {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// This is the close callback of every scene loaded here, queued or not, so closing any
        /// scene component starts the next queued scene.
        /// </summary>
        static void OnClosedScene() {
            if (onSceneClosedEvent != null) {
                onSceneClosedEvent();
            }

            if ((_queue != null) && (_queue.Count > 0)) {
                QueuedScene queuedScene = _queue[0];
                _currentTopPushed = queuedScene.sceneName;
                LoadScene(queuedScene.sceneName, queuedScene.parameters, queuedScene.bundleLoadingParams, queuedScene.loadSceneType);
                _queue.RemoveAt(0);
            } else {
                _currentTopPushed = null;
            }
        }

    	// helper function to convert from Wellador's custom LoadSceneType to Unity's custom LoadSceneMode. 
        static UnityEngine.SceneManagement.LoadSceneMode ConvertLoadSceneType(LoadSceneType loadSceneType) {
            UnityEngine.SceneManagement.LoadSceneMode convertedType = UnityEngine.SceneManagement.LoadSceneMode.Single; // if default, or LoadSceneType.LOAD, tell unity to load single, which removes all other loaded scenes.
            if (loadSceneType == LoadSceneType.PUSH) {
                convertedType = UnityEngine.SceneManagement.LoadSceneMode.Additive;
            }
            return convertedType;
        }
    }
}
