/*
 * Lets other scripts open or close a Dropdown's list, for example to close it when an overlay
 * that blocks it goes away.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvaRio.CustomInput.Wrapper
{
    public class DropdownWrapper : MonoBehaviour
    {
        [SerializeField]
        private Dropdown dropdown;

        public void SetShowDropdownList(bool show)
        {
            if (dropdown == null)
            {
                dropdown = GetComponent<Dropdown>();
            }
            if (dropdown == null)
            { return; }

            if (show)
            {
                dropdown.Show();
            }
            else
            {
                dropdown.Hide();
            }
        }
    }
}
