/*
 * Base for ray-driven triggers: the RayInputReaction's confirm event is forwarded to whoever
 * subscribed to interactiveConfirmedEvent, the BoxCollider's enabled state gates interaction, and
 * each subclass supplies its own sizing through SetSize.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using GalvaRio;
using GalvaRio.CustomInput;

using GalvaRio.UI;

public abstract class InteractiveTriggerBase : MonoBehaviour
{
    public event Action interactiveConfirmedEvent;

    [SerializeField] protected RayInputReaction featureButtonInputReaction = null;
    [SerializeField] protected BoxCollider featureButtonCollider = null;
    
    protected virtual void Awake()
    {
        featureButtonInputReaction.onConfirmEvent.AddListener(OnInteractConfirmed);
    }

    /// <summary>
    /// Drops every subscriber so a reused trigger does not fire handlers left from earlier use.
    /// </summary>
    public virtual void ResetValue()
    {
        interactiveConfirmedEvent = null;
    }

    public void SetInteractable(bool interactable)
    {
        featureButtonCollider.enabled = interactable;
    }

    protected void OnInteractConfirmed()
    {
        if (interactiveConfirmedEvent != null)
        {
            interactiveConfirmedEvent();
        }
    }

    public abstract void SetSize(Vector2 newValue);
}
