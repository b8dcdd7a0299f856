/*
 * Lets the thumbnail camera be positioned, switched on or off, and rendered when asked.
 */
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Reaches a UnityEngine.Camera (the thumbnail camera) through ICameraWrapper.
    /// </summary>
    public class CameraWrapper : ICameraWrapper
    {
        private Camera camera;

        public CameraWrapper(Camera camera)
        {
            this.camera = camera;
        }

        public bool Enabled
        {
            // Write-only: nothing here reads whether the camera is enabled.
            set { camera.enabled = value; }
        }

        public RenderTexture TargetTexture
        {
            get { return camera.targetTexture; }
        }

        public void Render()
        {
            // Renders one frame now, into TargetTexture when one is set.
            camera.Render();
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            // Position and rotation are set on the camera's transform.
            camera.transform.position = position;
            camera.transform.rotation = rotation;
        }
    }
}
