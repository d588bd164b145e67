/*
 * Fades a CanvasGroup by writing the base switch animation's value into its alpha. It can also
 * toggle interactable to follow the on/off status.
 */
using UnityEngine;
using GalvaRio.ExComponent;

namespace PanoramaVideoDemo
{
    [RequireComponent(typeof(CanvasGroup))]

    public class SimpleCanvasGroupAnimation : SimpleSwitchAnimationBase
    {
        [SerializeField, Range(1f, 15f)] float animValueSpeed = 6f;
        [SerializeField] bool switchInteractable;
        protected override float valueSpeed
        {
            get { return animValueSpeed; }
        }

        CanvasGroup canvasGroup;

        protected override void Awake()
        {
            base.Awake();
            // RequireComponent ensures the CanvasGroup exists; it is cached after base.Awake runs.
            canvasGroup = GetComponent<CanvasGroup>();
        }

        protected override void UpdateValue(float value)
        {
            canvasGroup.alpha = value;
        }

        protected override void SetOnOffStatus(bool status)
        {
            base.SetOnOffStatus(status);
            if (switchInteractable)
            {
                canvasGroup.interactable = status;
            }
        }
    }
}// end namespace
