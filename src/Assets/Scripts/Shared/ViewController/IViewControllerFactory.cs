/*
 * Factory contract for shared view controllers: alerts, edit popovers, error, loader, loading and
 * wait overlays. Overlay creators take the controller lying underneath, and the on-top and
 * proximal alerts take two button labels, each with its action; the proximal alert adds a source
 * point. Popover creators take a parent IPoppedOverViewController.
 */
using System;
using UnityEngine;
using TorvaTia;

public interface IViewControllerFactory
{
	IViewController CreateAlertOnTopViewController(IViewController underneathViewController, string message, string button0Text, Action onButton0, string button1Text, Action onButton1);
	IViewController CreateAlertProximalViewController(IViewController underneathViewController, string message, string button0Text, Action onButton0, string button1Text, Action onButton1, Vector2 source);
	IViewController CreateAlertViewController(string message, IViewController previousViewController);
	IEditMapInCollectionPopoverViewController CreateEditMapInCollectionPopoverViewController(IPoppedOverViewController parent);
	IEditMiniInCollectionPopoverViewController CreateEditMiniInCollectionPopoverViewController(IPoppedOverViewController parent);
	IEditMiniOnBoardPopoverViewController CreateEditMiniOnBoardPopoverViewController(IPoppedOverViewController parent);
	/// <summary>
	/// The error controller takes a function that builds a new controller, not an existing
	/// instance.
	/// </summary>
	IViewController CreateErrorViewController(Func<IViewController> createNewViewController, string title, string message);
	IViewController CreateLoaderViewController();
	IViewController CreateLoadingViewController();
	IViewController CreateWaitOnTopViewController(string message, IViewController underneathViewController, WaitOnTopViewController.WaitTask task, Action onSucceeded, Action<string> onFailed);
}
