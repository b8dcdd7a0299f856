/*
 * Acts as the idle sync stage and holds the state that every stage shares. Each busy stage is a
 * Syncer subclass whose Update returns either itself or a new Syncer for the next stage. The
 * account manager, both asset collections, the storage and the two finish times are passed along,
 * so the holder keeps only the returned object. Stages that end return a plain Syncer carrying the
 * finish times and any error text. The last successful finish time is kept across restarts in six
 * PlayerPrefs integers.
 */
using System;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
	public class Syncer : ISyncer
	{
		protected IAccountManager accountManager;
		protected string errorDescription;
		protected TorvaTia.IHttpUseStatus httpUseStatus;
		protected DateTime lastFinishTime;
		protected DateTime lastSuccessfulFinishTime;		
		protected AssetCollections<MapAsset> maps = null;		
		protected AssetCollections<PortraitAsset> miniatures = null;
		protected string statusMessage;
		protected ZalraDor.IStorage storage;

		const string LastSuccessfulSyncSecondKey = "LastSuccessfulSyncSecond";
		const string LastSuccessfulSyncMinuteKey = "LastSuccessfulSyncMinute";
		const string LastSuccessfulSyncHourKey = "LastSuccessfulSyncHour";
		const string LastSuccessfulSyncDayKey = "LastSuccessfulSyncDay";
		const string LastSuccessfulSyncMonthKey = "LastSuccessfulSyncMonth";
		const string LastSuccessfulSyncYearKey = "LastSuccessfulSyncYear";

		public Syncer(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		              AssetCollections<MapAsset> maps, ZalraDor.IStorage storage) :
			this(accountManager, miniatures, maps, storage, DateTime.MinValue, 
			     DateTime.MinValue, string.Empty)
		{
			// Rebuilds the time from the six keys that SaveLastSuccessfulSyncTime writes. Each
			// missing key falls back to the matching part of DateTime.MinValue (year 1, month 1,
			// day 1, 0:00:00), so with nothing stored the result equals DateTime.MinValue. Stored
			// parts that form no valid date would make the DateTime constructor throw.
			lastSuccessfulFinishTime = new DateTime(
				PlayerPrefs.GetInt(LastSuccessfulSyncYearKey, DateTime.MinValue.Year),
				PlayerPrefs.GetInt(LastSuccessfulSyncMonthKey, DateTime.MinValue.Month),
				PlayerPrefs.GetInt(LastSuccessfulSyncDayKey, DateTime.MinValue.Day),
				PlayerPrefs.GetInt(LastSuccessfulSyncHourKey, DateTime.MinValue.Hour),
				PlayerPrefs.GetInt(LastSuccessfulSyncMinuteKey, DateTime.MinValue.Minute),
				PlayerPrefs.GetInt(LastSuccessfulSyncSecondKey, DateTime.MinValue.Second)
			);
		}

		public Syncer(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		              AssetCollections<MapAsset> maps,	ZalraDor.IStorage storage,
		              DateTime lastFinishTime, DateTime lastSuccessfulFinishTime, 
					  string errorDescription)
		{
			this.accountManager = accountManager;
			this.errorDescription = errorDescription;
			this.lastFinishTime = lastFinishTime;
			this.lastSuccessfulFinishTime = lastSuccessfulFinishTime;
			this.maps = maps;
			this.miniatures = miniatures;
			// Every stage starts as Idle; busy stages overwrite this in their constructor or
			// Prepare.
			this.statusMessage = "Idle";
			this.storage = storage;
		}

		public string ErrorDescription
		{
			get { return errorDescription; }
		}

		public virtual bool IsBusy
		{
			get { return false; }
		}

		public DateTime LastFinishTime
		{
			get { return lastFinishTime; }
		}

		public DateTime LastSuccessfulFinishTime
		{
			get { return lastSuccessfulFinishTime; }
		}

		public string StatusMessage
		{
			get { return statusMessage; }
		}

		public Syncer StartSync()
		{
			SafeDebug.Log("Sync started");
			// When IsLiveInEditor is true, no stage runs and the returned idle Syncer marks both
			// finish times as now. NextSyncer is virtual: on a plain Syncer it yields
			// SyncerPreparation, but on a busy subclass it would return that stage's successor.
			if (ApplicationWrapper.IsLiveInEditor)
				return new Syncer(accountManager, miniatures, maps, storage, DateTime.Now, DateTime.Now, string.Empty);
			else
				return NextSyncer();
		}

		public Syncer Stop()
		{
			// The four-argument constructor reloads the saved success time, resets the last finish
			// time to DateTime.MinValue and clears the error.
			return new Syncer(accountManager, miniatures, maps, storage);
		}

		public virtual Syncer Update()
		{
			return this;
		}

		/// <summary>
		/// Called on an account manager error during asset download, and again when the
		/// deleted-maps stage finishes.
		/// </summary>
		protected void CleanUp()
		{
			accountManager.DiscardUserMiniaturesTable();
			accountManager.DiscardUserMapsTable();
		}

		/// <summary>
		/// Hook called from the SyncerDownloadAssets and SyncerDownloadDeletedAssets constructors;
		/// the override runs before the derived constructor body.
		/// </summary>
		protected virtual void Prepare()
		{
		}

		protected virtual Syncer NextSyncer()
		{
			return new SyncerPreparation(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime);
		}

		protected void SaveLastSuccessfulSyncTime()
		{
			// Writes the same six keys the first constructor reads, so only whole seconds survive.
			PlayerPrefs.SetInt(LastSuccessfulSyncSecondKey, lastSuccessfulFinishTime.Second);
			PlayerPrefs.SetInt(LastSuccessfulSyncMinuteKey, lastSuccessfulFinishTime.Minute);
			PlayerPrefs.SetInt(LastSuccessfulSyncHourKey, lastSuccessfulFinishTime.Hour);
			PlayerPrefs.SetInt(LastSuccessfulSyncDayKey, lastSuccessfulFinishTime.Day);
			PlayerPrefs.SetInt(LastSuccessfulSyncMonthKey, lastSuccessfulFinishTime.Month);
			PlayerPrefs.SetInt(LastSuccessfulSyncYearKey, lastSuccessfulFinishTime.Year);
		}
	}
}
