/*
 * Runs a sync stage that reports locally deleted assets to the account one at a time. The
 * constructor calls Prepare, which queues the deleted IDs (the subclasses shown also start a table
 * fetch there). Each complete Update checks for an error, sets the status, and clears the local
 * deletion record of the asset just sent. It then either sends the next one or returns NextSyncer.
 * The three hooks do nothing here and are filled in by the subclasses.
 */
namespace DraleVik
{
    using System;
    using System.Collections.Generic;
    using TorvaTia;
    using ZalraDor;

    public abstract class SyncerUploadDeletedAssets : Syncer
    {
        protected List<Guid> assetIDs;
        private int currentID;

        /// <summary>
        /// The ID whose deletion upload is in flight; it stays Guid.Empty until the first upload
        /// starts.
        /// </summary>
        private Guid deletedAsset;

        public SyncerUploadDeletedAssets(
            IAccountManager accountManager,
            AssetCollections<PortraitAsset> miniatures,
            AssetCollections<MapAsset> maps,
            IStorage storage,
            DateTime lastFinishTime,
            DateTime lastSuccessfulFinishTime)
            : base(
            accountManager,
            miniatures,
            maps,
            storage,
            lastFinishTime,
            lastSuccessfulFinishTime,
            string.Empty)
        {
            SafeDebug.Log("SyncerUploadDeletedAssets starting.");

            this.assetIDs = new List<Guid>();
            this.currentID = 0;
            this.deletedAsset = Guid.Empty;

            // Prepare runs from the base constructor, after the fields above are set.
            this.Prepare();
        }

        public override bool IsBusy
        {
            get
            {
                return true;
            }
        }

        public override Syncer Update()
        {
            if (this.accountManager.IsComplete)
            {
                SafeDebug.Log("Account manager operation was complete.");

                if (this.accountManager.IsError)
                {
                    this.CleanUp();

                    return new Syncer(
                        this.accountManager,
                        this.miniatures,
                        this.maps,
                        this.storage,
                        DateTime.Now,
                        this.lastSuccessfulFinishTime,
                        this.accountManager.ErrorDescription);
                }

                // Runs on every complete Update, including the first one, which follows the fetch
                // started in Prepare.
                this.SetOngoingStatusMessage();
                // A record is cleared only after its upload completes without error. For IDs [a,
                // b], the first complete Update clears Guid.Empty and sends a, the next clears a
                // and sends b, and the last clears b and returns NextSyncer.
                this.ClearDeletedUserAsset(this.deletedAsset);

                if (this.currentID < this.assetIDs.Count)
                {
                    this.deletedAsset = this.assetIDs[this.currentID];
                    this.UploadDeletedAsset(this.deletedAsset);
                    ++this.currentID;
                }
                else
                {
                    return this.NextSyncer();
                }
            }

            return this;
        }

        /// <summary>
        /// No-op hook; subclasses remove the local record of a deletion that has been sent.
        /// </summary>
        protected virtual void ClearDeletedUserAsset(Guid assetID)
        {
        }

        protected virtual void SetOngoingStatusMessage()
        {
        }

        protected virtual void UploadDeletedAsset(Guid assetID)
        {
        }
    }
}
