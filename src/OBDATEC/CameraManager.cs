/*
 * Toggles whether cameras receive input events by zeroing eventMask and later restoring the mask
 * remembered the first time each camera was seen. Initialize forgets all remembered masks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    public class CameraManager
    {
        private static Dictionary<Camera, int> _camOriLayer = new Dictionary<Camera, int>();
        public static void Initialize()
        {
            _camOriLayer.Clear();
        }

        public static void SetCameraCanReceiveEvent(Camera camera, bool canReceive)
        {
            if (camera == null)
            {
                return;
            }
            // Only the first call for a camera records its mask, so a camera first seen with a
            // mask of 0 restores to 0.
            if (!_camOriLayer.ContainsKey(camera))
            {
                _camOriLayer.Add(camera, camera.eventMask);
                _camOriLayer[camera] = camera.eventMask;
            }
            if (canReceive)
            {
                camera.eventMask = _camOriLayer[camera];
            }
            else
            {
                camera.eventMask = 0;
            }
        }
    }
}
