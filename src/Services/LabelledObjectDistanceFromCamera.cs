using System;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// A labelled object with the screen position of its label's bottom centre, whose z is the distance from the camera.
    /// Sorting puts the nearest first.
    /// </summary>
    public class LabelledObjectDistanceFromCamera : ILabelledObjectDistanceFromCamera
    {
        public LabelledObjectDistanceFromCamera(ILabelledObject labelled, ICameraInfo cameraInfo)
        {
            Labelled = labelled;
            Update(cameraInfo);
        }

        public ILabelledObject Labelled { get; private set; }

        public Vector3 ScreenPosition { get; private set; }

        public void Update(ICameraInfo cameraInfo)
        {
            ScreenPosition = cameraInfo.WorldToScreenPoint(Labelled.LabelBottomCentrePosition(cameraInfo.Up));
        }

        public int CompareTo(ILabelledObjectDistanceFromCamera other)
        {
            if (other == null)
            {
                return 1;
            }
            return ScreenPosition.z.CompareTo(other.ScreenPosition.z);
        }
    }
}
