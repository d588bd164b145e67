/*
 * Extends Unity's Dropdown so that listeners learn when its list opens and closes. Both overrides
 * run the base behaviour first, then invoke OnDropdownShowEvent with true after the list is
 * created and false after it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GalvaRio.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ModifiedDropdownUI : Dropdown
    {
        /// <summary>
        /// This is a public field rather than an event, so any caller can replace the whole
        /// delegate as well as add to it.
        /// </summary>
        public Action<bool> OnDropdownShowEvent;


        protected override GameObject CreateDropdownList(GameObject template)
        {
            GameObject dropdownObject = base.CreateDropdownList(template);

            if (OnDropdownShowEvent != null)
            {
                OnDropdownShowEvent(true);
            }

            return dropdownObject;
        }

        protected override void DestroyDropdownList(GameObject dropdownList)
        {
            base.DestroyDropdownList(dropdownList);

            if (OnDropdownShowEvent != null)
            {
                OnDropdownShowEvent(false);
            }
        }
    }
}
