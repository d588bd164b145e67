using UnityEngine;

namespace PanoramaVideoDemo.UI
{
    /// <summary>
    /// Base of the dialogs shown on the PersistantCanvas.
    /// </summary>
    public class DialogBase : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Creates a copy of this dialog prefab under the parent.
        /// </summary>
        public DialogBase CreateDialog(Transform parent)
        {
            return Instantiate(this, parent, false);
        }

        public void CloseDialog()
        {
            Destroy(gameObject);
        }
    }
}
