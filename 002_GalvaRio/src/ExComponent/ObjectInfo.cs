/*
 * Debug text about its GameObject, shown in the Inspector: SetInfo replaces it (clear) or appends
 * lines to it.
 */
using UnityEngine;

namespace GalvaRio.ExComponent
{
    public class ObjectInfo : MonoBehaviour
    {
        [SerializeField]
        private string info = string.Empty;

        public void SetInfo(bool clear = true, params string[] lines)
        {
            string newText = string.Join("\r\n", lines);
            info = (clear || string.IsNullOrEmpty(info)) ? newText : info + "\r\n" + newText;
        }
    }
}
