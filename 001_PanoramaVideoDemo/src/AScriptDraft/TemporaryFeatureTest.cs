/*
 * Component whose awake, start and update methods are empty, so it does nothing at run time.
 */
using UnityEngine;

namespace PanoramaVideoDemo.AScriptDraft
{
    public class TemporaryFeatureTest : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
