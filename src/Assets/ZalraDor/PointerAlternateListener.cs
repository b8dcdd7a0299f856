using System;
using UnityEngine;

namespace ZalraDor
{
	/// <summary>
	/// Reports the "alternate" press on its UI object: a press with the alternate (right) button, or a press held
	/// still for the long-press period; it reports the input position once per press.
	/// </summary>
	public class PointerAlternateListener : MonoBehaviour
	{
		#region Members
		private bool alternateWasDown = false;
		private IGUIUtils guiUtils;
		private IInputWrapper inputWrapper;
		private Action<Vector2> onAlternatePressed;
		private bool pressIsDown = false;
		private bool pressIsDone = false;
		private Vector2 pressDownPosition;
		private float pressDownTime;
		#endregion

		#region Unity lifecycle
		void Update() {
			if (inputWrapper == null) {
				return;
			}

			Vector2 position = inputWrapper.MousePosition;

			bool alternateIsDown = inputWrapper.GetAlternateButton;
			if (alternateIsDown && !alternateWasDown && guiUtils.RectTransformContainsInputPoint(gameObject, position)) {
				Report(position);
			}
			alternateWasDown = alternateIsDown;

			if (inputWrapper.GetMouseButton(0)) {
				if (!pressIsDown) {
					pressIsDown = true;
					pressIsDone = !guiUtils.RectTransformContainsInputPoint(gameObject, position); // a press that began elsewhere is never reported
					pressDownPosition = position;
					pressDownTime = Time.time;
				}
				else if (!pressIsDone) {
					if (!guiUtils.WithinPressThreshold(position, pressDownPosition)) {
						pressIsDone = true;
					}
					else if (Time.time - pressDownTime >= guiUtils.LongPressPeriodSeconds) {
						pressIsDone = true;
						Report(pressDownPosition);
					}
				}
			}
			else {
				pressIsDown = false;
			}
		}
		#endregion

		#region Public methods
		public void Init(IGUIUtils guiUtils, IInputWrapper inputWrapper, Action<Vector2> onAlternatePressed) {
			this.guiUtils = guiUtils;
			this.inputWrapper = inputWrapper;
			this.onAlternatePressed = onAlternatePressed;
		}
		#endregion

		#region Private methods
		private void Report(Vector2 inputPosition) {
			SafeDebug.Log("PointerAlternateListener alternate press at " + inputPosition);
			if (onAlternatePressed != null) {
				onAlternatePressed(inputPosition);
			}
		}
		#endregion
	}
}
