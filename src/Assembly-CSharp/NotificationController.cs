using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

/// <summary>
/// Shows messages over the tabletop: each one is a copy of the template placed on the panel, until the user
/// dismisses it (or asks not to see it again, for the messages that allow that).
/// </summary>
public class NotificationController : INotificationDisplayer, INotificationController {

	public event Action Changed;

	private IGUIUtils guiUtils;
	private IMessageDisplayPrefs messageDisplayPrefs;
	private List<Rect> noManipulationAreas = new List<Rect>();
	private List<NotificationBehaviour> notifications = new List<NotificationBehaviour>();
	private GameObject panel;
	private GameObject template;

	public NotificationController(IGUIUtils guiUtils, IMessageDisplayPrefs messageDisplayPrefs, GameObject panel, GameObject template) {
		this.guiUtils = guiUtils;
		this.messageDisplayPrefs = messageDisplayPrefs;
		this.panel = panel;
		this.template = template;
	}

	/// <summary>The input areas covered by notifications, where touches must not manipulate the tabletop.</summary>
	public List<Rect> NoManipulationAreas() {
		// A copy is returned, so callers can't change the stored list.
		return new List<Rect>(noManipulationAreas);
	}

	/// <summary>
	/// Only active notifications count. Rects are in input coordinates, so they must be rebuilt
	/// after layout or screen changes.
	/// </summary>
	public void RefreshNoManipulationAreas() {
		noManipulationAreas.Clear();
		foreach (NotificationBehaviour notification in notifications) {
			if (notification.gameObject.activeInHierarchy) {
				noManipulationAreas.Add(guiUtils.InputRectFromUIRect(notification.GetComponent<RectTransform>()));
			}
		}
	}

	public void Remove(NotificationBehaviour notification) {
		// Only a notification still in the list is destroyed. Removing the same one twice does
		// nothing and raises no Changed.
		if (notifications.Remove(notification)) {
			UnityEngine.Object.Destroy(notification.gameObject);
			OnChanged();
		}
	}

	public void ShowMessage(string message, bool dismissablePermanently) {
		// Messages the user chose not to see again are dropped.
		if (!messageDisplayPrefs.CanShow(message)) {
			SafeDebug.Log("NotificationController.ShowMessage() not showing: " + message);
			return;
		}
		foreach (NotificationBehaviour shown in notifications) {
			// A message already on screen isn't shown twice.
			if (shown.Message == message) {
				return;
			}
		}
		SafeDebug.Log("NotificationController.ShowMessage(): " + message);
		GameObject notificationObject = UnityEngine.Object.Instantiate(template) as GameObject;
		// Passing false keeps the template's layout relative to the panel instead of its world
		// position.
		notificationObject.transform.SetParent(panel.transform, false);
		// The template is kept inactive, so each copy must be activated.
		notificationObject.SetActive(true);
		NotificationBehaviour notification = notificationObject.GetComponent<NotificationBehaviour>();
		notification.Init(this, messageDisplayPrefs, message, dismissablePermanently);
		notifications.Add(notification);
		OnChanged();
	}

	private void OnChanged() {
		if (Changed != null) {
			Changed();
		}
	}
}
