/*
 * Handles the new-miniature screen. Back returns to the miniatures list. Save builds a portrait
 * asset with a fresh GUID, then asks the portrait collections to write its full texture and
 * thumbnail. Only if that write succeeds is the asset added, the collection sorted and saved, and
 * the screen sent back to the miniatures list. A failure leaves the user on this screen with the
 * error shown in the view.
 */
using UnityEngine;
using TorvaTia;
using ZalraDor;

namespace DraleVik
{
	public class NewMiniatureViewController: GUIViewControllerTabletop, INewMiniatureViewController
	{
		private INewMiniatureView newMiniatureView;
		private IAssetCollections<PortraitAsset> portraits;

		public NewMiniatureViewController(INewMiniatureView newMiniatureView, IViewControllerFactoryTabletop viewControllerFactory, IAssetCollections<PortraitAsset> portraits)
			: base(newMiniatureView, viewControllerFactory)
		{
			this.newMiniatureView = newMiniatureView;
			
			this.portraits = portraits;

			newMiniatureView.BackEvent += OnBack;
			newMiniatureView.SaveEvent += OnSave;
		}
		
		private void OnBack(object sender, System.EventArgs e)
		{
			// Disappear
			nextViewController = viewControllerFactoryTabletop.CreateMiniaturesViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight();
		}
		
		private void OnSave(object sender, NewPortraitEventArgs pe) 
		{
			PortraitAsset	newPortrait = new PortraitAsset();
					
			// The GUID string doubles as the texture name, so the asset and its stored images
			// share one unique key.
			newPortrait.AssetID = System.Guid.NewGuid();
			newPortrait.FriendlyName = pe.Name;
			newPortrait.SizeCategory = pe.PreferredSize;				
			newPortrait.TextureName = newPortrait.AssetID.ToString();

			// The MiniaturesViewController was already listening for save and deleted the temp file, but this won't work now
			// that we're writing a full and thumb pair
			portraits.BeginSaveUserTexturesAndThumbnails(newPortrait.TextureName, pe.FullTexture, FileUtil.PathWithoutFileProtocolPrefix(pe.TempFileName),
												() => { OnSaveTexturesSucceeded( newPortrait); },
												OnSaveTexturesFailed);
		}
		
		/// <summary>
		/// The lambda in OnSave captures newPortrait, so the asset added here is exactly the one
		/// whose textures were just written.
		/// </summary>
		private void OnSaveTexturesSucceeded( PortraitAsset newPortrait)
		{
			portraits.AddUserAsset( newPortrait);
			// Sorting comes after the add, so the new entry takes its place among the existing
			// ones before the collection is saved.
			portraits.Sort();
			portraits.SaveUserCollectionAsync();

			AnalyticsBridge.LogEvent("New miniature saved");
			
			// Transition somewhere
			nextViewController = viewControllerFactoryTabletop.CreateMiniaturesViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight(); // Transition out to the right instead
		}
		
		private void OnSaveTexturesFailed(string errorDescription)
		{
			// The view shows the error and no transition happens, so the user can retry the save.
			newMiniatureView.ShowError("Save of miniature image failed. " + errorDescription);
		}

		protected override void UnsubscribeFromAllEvents()
		{
			base.UnsubscribeFromAllEvents();

			newMiniatureView.BackEvent -= OnBack;
			newMiniatureView.SaveEvent -= OnSave;
		}
	}
}
