using PanoramaVideoDemo.MediaInteractive.BasicElement;

namespace PanoramaVideoDemo.MediaInteractive.SimpleMarker
{
    public enum SimpleMarkerType
    {
        markerImage
    }

    /// <summary>
    /// Marker icon with label of an interaction element; also confirms when its ray reaction is
    /// confirmed (gaze delay or confirm key), not only by its button.
    /// </summary>
    public class MarkerImage : InteractiveTriggerUIView
    {
        protected override void Awake()
        {
            base.Awake();
            featureButtonInputReaction.onConfirmEvent.AddListener(OnInteractConfirmed);
        }
    }
}
