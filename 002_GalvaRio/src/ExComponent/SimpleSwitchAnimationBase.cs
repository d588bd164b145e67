/*
 * Animates a value between 0 (off) and 1 (on) at valueSpeed per second and hands it to UpdateValue;
 * isDoingAnim is true while it moves. Switch(on, true) jumps to the end at once. The start state
 * is defaultStatus, applied in Start unless Switch came first.
 */
using UnityEngine;

namespace GalvaRio.ExComponent
{
    public abstract class SimpleSwitchAnimationBase : MonoBehaviour
    {
        protected virtual float valueSpeed { get { return 4f; } }

        protected virtual bool defaultStatus { get { return false; } }

        protected bool isOn { get; private set; }

        public bool isDoingAnim { get; private set; }

        private float currentValue;
        private bool switched = false;

        protected virtual void Awake()
        {
            isOn = defaultStatus;
            currentValue = isOn ? 1f : 0f;
        }

        protected virtual void Start()
        {
            if (!switched)
            {
                Switch(isOn, true);
            }
        }

        public void Switch(bool on, bool immediately)
        {
            switched = true;
            SetOnOffStatus(on);
            if (immediately)
            {
                currentValue = on ? 1f : 0f;
                isDoingAnim = false;
                UpdateValue(currentValue);
            }
            else
            {
                isDoingAnim = true;
            }
        }

        protected virtual void Update()
        {
            if (!isDoingAnim)
            { return; }

            currentValue = Mathf.MoveTowards(currentValue, isOn ? 1f : 0f, valueSpeed * Time.deltaTime);
            isDoingAnim = currentValue != (isOn ? 1f : 0f);
            UpdateValue(currentValue);
        }

        protected virtual void SetOnOffStatus(bool status)
        {
            isOn = status;
        }

        protected abstract void UpdateValue(float value);
    }
}
