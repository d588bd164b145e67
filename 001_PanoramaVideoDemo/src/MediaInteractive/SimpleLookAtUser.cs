/*
 * Turns the object so its forward axis points from the user's centre position through the object,
 * optionally with pitch zeroed. It aligns on Start and OnEnable, checks again one frame after
 * enabling, and with alwaysUpdateLooking set, rechecks every five frames. Each recheck realigns
 * only if the user centre or the object has moved since the last alignment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalvaRio;

namespace PanoramaVideoDemo.MediaInteractive
{
    public class SimpleLookAtUser : MonoBehaviour
    {
        [SerializeField] private bool lockXRotation = false;
        [SerializeField] private bool alwaysUpdateLooking = false;

        private Vector3 userCenter;
        private Vector3 myPosition;

        private void Awake()
        {
        }

        private void Start()
        {
            LookAtUser();
        }

        private void OnEnable()
        {
            LookAtUser();
            StartCoroutine(DelayLookAtUser());

            if (alwaysUpdateLooking)
            {
                StartCoroutine(RefreshCoroutine());
            }
        }

        private void OnDisable()
        {
            // Zeroing the cached positions makes the next check after re-enabling compare against
            // zero rather than stale values.
            userCenter = Vector3.zero;
            myPosition = Vector3.zero;
        }

        private bool NeedRefresh()
        {
            if (userCenter != UserRigManager.GetUserCenterPosition() || myPosition != transform.position)
            {
                return true;
            }
            return false;
        }

        [ContextMenu("Execute LookAtUser")]
        private void LookAtUser()
        {
            myPosition = transform.position;
            userCenter = UserRigManager.GetUserCenterPosition();

            transform.forward = (myPosition - userCenter);
            if (lockXRotation)
            {
                // Zeroing the X Euler angle removes pitch, keeping the object upright.
                transform.eulerAngles = transform.eulerAngles.SetOneValue(MethodExtend.CoordinateAxis.x, 0);
            }
        }

        private IEnumerator DelayLookAtUser()
        {
            yield return null;
            if (NeedRefresh())
            {
                LookAtUser();
            }
        }

        private IEnumerator RefreshCoroutine()
        {
            for (var i = 0; i < 5; i++)
            {
                yield return null;
            }

            if (NeedRefresh())
            {
                LookAtUser();
            }

            // Starts a fresh copy of itself rather than looping.
            StartCoroutine(RefreshCoroutine());
        }
    }
}
