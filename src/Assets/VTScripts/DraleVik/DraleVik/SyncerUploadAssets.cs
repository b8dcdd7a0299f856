/*
 * Runs one upload stage of the sync chain, sending one asset per completed account manager
 * operation. The constructor calls Prepare so that a subclass can fill assetIDs. Each Update waits
 * until the account manager reports complete, then either ends the chain on error, starts the next
 * upload, or returns the subclass's NextSyncer. While work remains, Update returns this object.
 */
namespace DraleVik
{
    using System;
    using System.Collections.Generic;
    using TorvaTia;
    using ZalraDor;

    // You extend this class, implementing abstract methods or capturing events.

    public abstract class SyncerUploadAssets : Syncer
    {
        /// <summary>
        /// Filled by the subclass's Prepare during construction.
        /// </summary>
        protected List<Guid> assetIDs;
        /// <summary>
        /// Position in assetIDs of the next asset to upload.
        /// </summary>
        private int currentID;

        public SyncerUploadAssets(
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
            this.assetIDs = new List<Guid>();
            this.currentID = 0;
            // Prepare runs inside the base constructor, before the subclass constructor body, so
            // overrides can only rely on state set up before this line.
            this.Prepare();

            SafeDebug.Log(this.statusMessage);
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
            // Nothing starts until the previous operation is complete, so at most one upload is in
            // flight at a time.
            if (this.accountManager.IsComplete)
            {
                SafeDebug.Log("Account manager operation was complete.");
                if (this.accountManager.IsError)
                {
                    this.CleanUp();

                    // On error the stage is replaced by a plain Syncer that carries the error
                    // description, and lastSuccessfulFinishTime is passed on unchanged.
                    return new Syncer(
                        this.accountManager,
                        this.miniatures,
                        this.maps,
                        this.storage,
                        DateTime.Now,
                        this.lastSuccessfulFinishTime,
                        this.accountManager.ErrorDescription);
                }

                // With two IDs, the first complete Update starts index 0 and the next starts index
                // 1; the third checks that upload for errors and then returns NextSyncer. With no
                // IDs, the first complete Update moves on.
                if (this.currentID < this.assetIDs.Count)
                {
                    this.StartUploadingAsset(this.currentID);
                    ++this.currentID;
                }
                else
                {
                    return this.NextSyncer();
                }
            }

            return this;
        }

        protected virtual void StartUploadingAsset(int index)
        {
        }
    }
}
