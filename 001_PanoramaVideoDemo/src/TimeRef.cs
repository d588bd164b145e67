/*
 * Abstract base for a playable time source. Subclasses report duration, readiness, error state and
 * current time, and implement Play, Pause and their own Update.
 */
using UnityEngine;

namespace PanoramaVideoDemo
{
    //Unity time information
    public abstract class TimeRef : MonoBehaviour
    {
        public int totalDuration { get; protected set; }
        public bool isDataReady { get; protected set; }

        public abstract bool isPlayReady { get; }

        public bool hasError { get; protected set; }
        public string errorMessage { get; protected set; }

        public abstract int currentTime { get; }
        public abstract void Play(int position = -1);
        public abstract void Pause();
        protected abstract void Update();
    }
}// end namespace
