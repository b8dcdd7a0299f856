/*
 * Decides when the current syncer runs for a logged-in user. Changes to the map or miniature user
 * collections mark the state dirty. Update, meant to be called repeatedly, advances a busy syncer,
 * or starts a sync when the last finish is over 24 hours old or the dirty flag is set. The syncer
 * field is replaced by the object each StartSync, Update or Stop call returns, so the syncer can
 * hand over to its next state.
 */
using System;
using TorvaTia;
using ZalraDor;

namespace DraleVik {
	public class SyncControl : ISyncControl, ISyncInfo {
		
		private IAccountManager accountManager;
		private bool isDirty;
		private DateTime lastSuccessfulSync;
		private ISyncer syncer;

		public SyncControl(
			IAccountManager accountManager,
			IAssetCollections<PortraitAsset> miniatures,
			IAssetCollections<MapAsset> maps,
			ISyncer syncer
		)
		{
			this.accountManager = accountManager;
			this.isDirty = false;
			this.syncer = syncer;
			maps.UserCollectionChanged += this.OnUserCollectionChanged;
			miniatures.UserCollectionChanged += this.OnUserCollectionChanged;
		}

		public string ErrorDescription
		{
			get
			{
				// An empty description while busy keeps an earlier run's error from showing during
				// a new run.
				if (this.syncer.IsBusy)
				{
					return string.Empty;
				}
				else
				{
					return this.syncer.ErrorDescription;
				}
			}
		}

		public bool IsBusy
		{
			get
			{
				return this.syncer.IsBusy;
			}
		}

		public DateTime LastSuccessfulSync
		{
			get
			{
				return this.syncer.LastFinishTime;
			}
		}

		public string StatusMessage
		{
			get
			{
				return this.syncer.StatusMessage;
			}
		}

		public void SetIsDirty()
		{
			SafeDebug.Log("SetIsDirty()");
			this.isDirty = true;
		}

		public void StartSync()
		{
			SafeDebug.Log(SafeDebug.eRichTextColour.normal, "SyncControl.StartSync()");
			// A start request while logged out or busy is not dropped. It sets the dirty flag, so
			// Update starts a sync once the syncer is free.
			if (this.accountManager.IsLoggedIn && !this.syncer.IsBusy)
			{
				this.isDirty = false;
				SafeDebug.Log("isDirty set to false.");
				this.syncer = this.syncer.StartSync();
			}
			else
			{
				SafeDebug.Log("isDirty set to true because sync was started when not (loggedIn and !IsBusy).");
				this.isDirty = true;
			}
		}

		public void Update()
		{
			if (this.accountManager.IsLoggedIn)
			{
				if (this.syncer.IsBusy)
				{
					this.syncer = this.syncer.Update();
				}
				else
				{
					// Example: with the last finish 25 hours ago a sync starts even without
					// changes; at 23 hours it starts only if the state is dirty.
					if (DateTime.Now - this.syncer.LastFinishTime > new TimeSpan(24, 0, 0)) // 1 day
					{
						this.StartSync();
					}
					else if (this.isDirty)
					{
						// This is where a single sync is triggered after many changes.
						SafeDebug.Log("Autosync started because data is dirty.");
						this.StartSync();
					}
				}
			}
			else if (this.syncer.GetType() != typeof(Syncer))
			{
				this.syncer = this.syncer.Stop();
			}
		}

		private void OnUserCollectionChanged(object sender, EventArgs e)
		{
			SafeDebug.Log("OnUserCollectionChanged()");
			this.SetIsDirty();
		}
	}
}
