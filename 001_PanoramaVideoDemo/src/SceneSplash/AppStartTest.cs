/*
 * Lets the splash go on only when the publishing platform's pre-start detection allows the app
 * to run; a refusal is logged and the app stays on the splash.
 */
using UnityEngine;
using PanoramaVideoDemo.Service;

namespace PanoramaVideoDemo.SceneSplash
{
    public class AppStartTest : MonoBehaviour
    {
        public bool appCanStart { get; private set; }

        void Start()
        {
            PublisherPlatformService.publishApi.PreStartDetection(this, (canStart, message) =>
            {
                appCanStart = canStart;
                if (!canStart)
                    Debug.LogErrorFormat("AppStartTest.Start() the platform does not allow the app to start. {0}", message);
            });
        }
    }
}
