/*
 * On Start, writes the app version into whichever TextMesh and UI Text are assigned and
 * deactivates both objects; an unassigned field is skipped.
 */
using PanoramaVideoDemo;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.Imprint
{
    public class VersionView : MonoBehaviour
    {
        [SerializeField]
        private TextMesh textMesh;
        [SerializeField]
        private Text textUI;

        private void Start()
        {
            if (textMesh != null)
            {
                // The version text is filled in even though the object is hidden, so enabling it
                // later shows the version.
                textMesh.gameObject.SetActive(false);
                textMesh.text = DataContainer.instance.appDeviceInfo.appVersion;
            }

            if (textUI != null)
            {
                textUI.gameObject.SetActive(false);
                textUI.text = DataContainer.instance.appDeviceInfo.appVersion;
            }
        }
    }
}
