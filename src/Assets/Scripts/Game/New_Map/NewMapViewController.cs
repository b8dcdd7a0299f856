/*
 * Drives the new-map screen. Back returns to the maps list. Save fills a MapAsset from the event's
 * name, offset and size, then starts writing its texture and thumbnail. The asset waits in a field
 * until the success callback adds it to the collection, sorts, saves and returns to the maps list.
 * On failure the screen hands over to an error view controller whose onward screen is the maps
 * list.
 */
using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

namespace DraleVik
{
	public class NewMapViewController: GUIViewControllerTabletop, IViewController
	{
		const int PixelsPerSquareMin = 10;
		const int PixelsPerSquareMax = 300;
		
		// Will build this up as the process goes along then save it
		MapAsset newMap;
		
		INewMapView newMapView;
		
		// These don't belong to NewMapViewController
		AssetCollections<MapAsset> maps;
		
		public NewMapViewController(INewMapView newMapView, IViewControllerFactoryTabletop viewControllerFactoryTabletop,
			AssetCollections<MapAsset> maps)

			: base(newMapView, viewControllerFactoryTabletop)
		{
			this.newMapView = newMapView;
			this.newMapView.BackEvent += OnBack;
			this.newMapView.SaveEvent += OnSave;

			this.maps = maps;
		}
		
		private void OnBack(object sender, EventArgs e)
		{
			// Disappear
			nextViewController = viewControllerFactoryTabletop.CreateMapsViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight();
		}
		
		private void OnSave(object sender, NewMapEventArgs me)
		{
			// A new asset replaces the field on each save. The field holds it until the success
			// callback adds it to the collection.
			newMap = new MapAsset();					
			newMap.AssetID = Guid.NewGuid();
			// The name arrives URL-escaped, so it is unescaped first and then re-escaped by the
			// sanitizer before storage. For example, "Dragon%20Lair" becomes "Dragon Lair" before
			// sanitizing.
			newMap.FriendlyName = new Sanitizer().EscapeUserInput(Uri.UnescapeDataString(me.EscapedName));
			newMap.OffsetInSquares = me.OffsetInSquares;
			newMap.SizeInSquares = me.SizeInSquares;				
			// Reusing the GUID string as the texture name ties the written images to this asset.
			newMap.TextureName = newMap.AssetID.ToString();

			SafeDebug.Log("NewMapViewController.OnSave() OffsetInSquares: " + me.OffsetInSquares.ToString());

			// The MapsViewController was already listening for save and deleted the temp file, but this won't work now
			// that we're writing a full and thumb pair
			maps.BeginSaveUserTexturesAndThumbnails(newMap.TextureName, me.FullTexture, 
												   FileUtil.PathWithoutFileProtocolPrefix(me.TempFileName), 
												   OnSaveUserTexturesAndThumbnailsSucceeded, OnSaveUserTexturesAndThumbnailsFailed);
		}
		
		/// <summary>
		/// This only runs after both the texture and the thumbnail were written, so the collection
		/// never gains a map without its images.
		/// </summary>
		private void OnSaveUserTexturesAndThumbnailsSucceeded()
		{
			SafeDebug.Log("NewMapViewController.OnSaveUserTexturesAndThumbnailsSucceeded()");

			// Add the asset to the bundle
			maps.AddUserAsset( newMap);
			maps.Sort();
			maps.SaveUserCollectionAsync();
			
			AnalyticsBridge.LogEvent("New map saved");

			// Transition somewhere
			nextViewController = viewControllerFactoryTabletop.CreateMapsViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight();
		}
		
		private void OnSaveUserTexturesAndThumbnailsFailed(string errorDescription)
		{
			SafeDebug.Log("NewMapViewController.OnSaveUserTexturesAndThumbnailsFailed()");
			
			// The maps controller is passed as a lambda rather than an instance, so none is
			// created here. The title is left empty, and the message puts the save error after a
			// blank line.
			nextViewController = viewControllerFactory.CreateErrorViewController(
                () => viewControllerFactoryTabletop.CreateMapsViewController(),
				string.Empty,
				"An error occurred when saving your map." +
				Environment.NewLine + Environment.NewLine +
				errorDescription);
			
			// The error screen enters from the bottom, while this one slides beneath it.
			nextViewController.StartTransitionInFromBottom();
			StartTransitionOutBeneath();
		}

		protected override void UnsubscribeFromAllEvents()
		{
			base.UnsubscribeFromAllEvents();
			
			newMapView.BackEvent -= OnBack;
			newMapView.SaveEvent -= OnSave;
		}
	}
}
