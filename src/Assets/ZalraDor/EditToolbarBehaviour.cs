/*
 * Shows a toolbar over another view and hides it once a press that began outside the toolbar's
 * rect is released. Init disables the underneath view and activates the toolbar. Update then
 * watches mouse button 0 each frame, but it first waits for any press still held from the moment
 * of Init to be released, so that press cannot close the toolbar at once.
 */
using UnityEngine;

namespace ZalraDor
{
	public class EditToolbarBehaviour : MonoBehaviour
	{
		#region Members
		protected IGUIUtils guiUtils;
		protected IInputWrapper inputWrapper;
		private bool pressHasBeenReleased = false;
		private bool pressOutsideHasBeenDown = false;
		protected IViewController underneathViewController;
		#endregion

		#region Unity lifecycle
		private void Start() {
		}

		void Update() {
			if (inputWrapper.GetMouseButton(0)) {
				if (pressHasBeenReleased) {
					Vector2 mousePosition = inputWrapper.MousePosition;
					bool inputPointIsInSelf = guiUtils.RectTransformContainsInputPoint(gameObject, mousePosition);
					if (!inputPointIsInSelf) {
						pressOutsideHasBeenDown = true;
					}
				}
			}
			else
			{
				pressHasBeenReleased = true;
				if (pressOutsideHasBeenDown)
				{
					Hide();
				}
			}


		}
		#endregion

		#region Public methods
		public void Init(IViewController underneathViewController, IGUIUtils guiUtils, IInputWrapper inputWrapper)
		{
			this.underneathViewController = underneathViewController;
			this.guiUtils = guiUtils;
			this.inputWrapper = inputWrapper;
			underneathViewController.ViewEnabled = false;
			gameObject.SetActive(true);
			pressHasBeenReleased = false;
			pressOutsideHasBeenDown = false;
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Re-enables the underneath view, so Init must have run first to set that field.
		/// </summary>
		protected void Hide() {
			underneathViewController.ViewEnabled = true;
			gameObject.SetActive(false);
		}
		#endregion
	}
}
