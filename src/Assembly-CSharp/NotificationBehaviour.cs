using UnityEngine;
using UnityEngine.UI;
using ZalraDor;

/// <summary>
/// One notification (a copy of the notification template): its message, a dismiss button, and a
/// "don't show again" button for the messages that may be dismissed permanently.
/// </summary>
public class NotificationBehaviour : MonoBehaviour {

	public Text MessageText;
	public GameObject DontShowAgainButton;

	private INotificationController notificationController;
	private IMessageDisplayPrefs messageDisplayPrefs;

	/// <summary>
	/// The message text is also the key for the duplicate check and for the "don't show again"
	/// preference.
	/// </summary>
	public string Message { get; private set; }

	public void Init(INotificationController notificationController, IMessageDisplayPrefs messageDisplayPrefs, string message, bool dismissablePermanently) {
		this.notificationController = notificationController;
		this.messageDisplayPrefs = messageDisplayPrefs;
		Message = message;
		MessageText.text = message;
		// The button is shown only for messages that may be dismissed permanently.
		DontShowAgainButton.SetActive(dismissablePermanently);
	}

	public void OnDismissPressed() {
		notificationController.Remove(this);
	}

	public void OnDontShowAgainPressed() {
		// The preference is recorded before the removal destroys this object.
		messageDisplayPrefs.DontShow(Message);
		notificationController.Remove(this);
	}
}
