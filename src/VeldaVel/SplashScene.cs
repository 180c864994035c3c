/*
 * Waits three seconds, then loads MainScene. The PromiseTimer advances only because Update feeds
 * it each frame's delta time.
 */
using Wellador;
using RSG;
using UnityEngine;

namespace VeldaVel
{
    public class SplashScene : MonoBehaviour
    {
        private PromiseTimer _promiseTimer;

        // Use this for initialization
        void Start()
        {
            _promiseTimer = new PromiseTimer();
            _promiseTimer.WaitFor(3.0f).Then(() =>
            {
                GoToNextScene();
            });
        }

        void Update()
        {
            if (_promiseTimer != null)
            {
                _promiseTimer.Update(Time.deltaTime);
            }
        }

        void GoToNextScene()
        {
            SceneManager.LoadScene("MainScene", null, null, LoadSceneType.LOAD);
        }
    }
}
