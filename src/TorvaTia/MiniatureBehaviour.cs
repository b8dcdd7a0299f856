/*
 * Base for networked board pieces: it keeps each piece's identity, size and network target pose,
 * and moves or turns the piece either locally or on another client's behalf. A local move sets the
 * transform at once. When the piece belongs to another player, the move also queues an RPC that
 * Update sends to the owner at most once per send period, keeping only the latest per owner.
 * Incoming poses, from PUN serialization or those RPCs, become a target that a coroutine
 * approaches frame by frame by queuing pose updates on the tabletop controller queue. SetUp must
 * run before the first Update, and InitSecondary before any coroutine move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalraDor;
using System;

namespace TorvaTia
{
    public abstract class BoardPieceBehaviour : Photon.MonoBehaviour, IBoardPiece
    {
        #region Constants.
        /// <summary>
        /// Compared against squared distances, so pieces within 0.01 units of a target count as
        /// arrived.
        /// </summary>
        private const float DistanceThreshold = 0.0001f;
        protected const string MoveFromOtherPlayerRPCName = "MoveFromOtherPlayer";
        private const string MoveAndRotateFromOtherPlayerRPCName = "MoveAndRotateFromOtherPlayer";
        private const float SquaresPerSecond = 2f;
        private const float RotationPerSquare = 200f;
        /// <summary>
        /// Lower bound, in degrees per unit moved, on how fast a piece turns toward its heading in
        /// MoveToAndRotateTowardAsync.
        /// </summary>
        private const float RotationPerSquareMin = 90f;
        #endregion // Constants.

        #region Variables.
        private System.Guid assetID;
        private System.Guid guid;
        protected int sizeCategory;
        /// <summary>
        /// True while MoveAndRotateCo runs, so a new destination updates the target instead of
        /// starting a second coroutine.
        /// </summary>
        private bool isMovingWithCoroutine;
        private int sendPeriodMilliseconds;
        private System.DateTime nextSendTimeThreshold;
        /// <summary>
        /// RPCs to other owners waiting for the next send window; created in SetUp.
        /// </summary>
        private Queue<StoredRPC> rpcs;
        /// <summary>
        /// Last facing after a local move or turn; the next move blends from it toward the new
        /// direction.
        /// </summary>
        private Vector3 previousHeading = Vector3.forward;
        private Quaternion correctPlayerRot;
        protected IMiniatureFogOfWar miniFogOfWar;
        private IMultiplayerManager multiplayer;
        private ISettings settings;
        private System.DateTime lastUpdate;
        protected IAsyncQueue<ITabletopController> tabletopControllerQueue;
        #endregion // Variables.

        #region Constructor.
        protected BoardPieceBehaviour()
        {
            // Do nothing.
        }
        #endregion // Constructor.

        #region Properties.
        public System.Guid AssetID
        {
            get { return assetID; }
        }

        public CuratedColour Colour { get; set; }
        public System.Guid Guid { get { return guid; } }
        public GameObject GameObject { get { return transform.root.gameObject; } }
        public bool Hidden { get; protected set; }
        public abstract eBoardPieceFormFactor PreferredFormFactor { get; }
        /// <summary>
        /// Outside a multiplayer game every piece counts as the local player's, whatever the photon
        /// view reports.
        /// </summary>
        public bool IsMine { get { return photonView.isMine || !multiplayer.IsInGame; } }
        public bool IsVisible
        {
            get
            {
                // Uses Renderer.isVisible, which is true when any camera renders the mesh;
                // inactive children are not searched.
                MeshRenderer[] childrenRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
                bool isVisible = false;
                foreach (MeshRenderer r in childrenRenderers)
                {
                    if (r.isVisible)
                    {
                        isVisible = true;
                        break;
                    }
                }
                return isVisible;
            }
        }
        protected virtual bool MovedOthersMini { get; set; }        
        public int Size { get { return sizeCategory; } }
        public int PhotonViewID { get { return photonView.viewID; } set { photonView.viewID = value; } }
        public Vector3 Position { get { return transform.position; } }
        public Quaternion Rotation { get { return transform.rotation; } }
        /// <summary>
        /// Network target position that MoveAndRotateCo moves toward; local moves set it too, so a
        /// running coroutine doesn't drag the piece back.
        /// </summary>
        private Vector3 CorrectPlayerPos { get; set; }
        #endregion // Properties.

        #region Methods.
        public virtual void SetUp(System.Guid id, GameObject go, int sizeCategory, System.Guid assetID, IMultiplayerManager multiplayer, ISettings settings)
        {
            this.assetID = assetID;
            Hidden = false;
            guid = id;
            this.multiplayer = multiplayer;
            this.settings = settings;
            this.sizeCategory = sizeCategory;
            // Spreads PhotonNetwork.sendRate sends over a second using integer division, e.g. a
            // rate of 20 gives 50 ms and 3 gives 333 ms; a rate of 0 would throw.
            sendPeriodMilliseconds = 1000 / PhotonNetwork.sendRate;
            nextSendTimeThreshold = System.DateTime.Now;
            rpcs = new Queue<StoredRPC>();
        }

        public virtual void InitSecondary(IMiniatureFogOfWar miniFogOfWar, IAsyncQueue<ITabletopController> tabletopControllerQueue)
        {
            this.miniFogOfWar = miniFogOfWar;
            this.tabletopControllerQueue = tabletopControllerQueue;
        }

        public abstract void CleanUp();

        public abstract void ClearTextures();

        public abstract void UpdateTexture(Texture2D texture, Mesh specificMesh);

        #region Visibility and Raycast
        public virtual void DisableRenderingAndRaycastHits(ITabletopController tabletopController)
        {
            SafeDebug.Log("BoardPieceBehaviour.DisableRenderingAndRaycastHits()");
            Hidden = true;
        }
        
        public virtual void DisplayNormally(bool topDown, IMaterialFactory materials, ITabletopController tabletopController)
        {
            Hidden = false;
        }
        
        public virtual void EnableRenderingAndRaycastHits(bool isTopDown)
        {
            Hidden = false;
        }
        #endregion

        #region Position and Rotation
        public virtual void FaceHorizontallyInDirection(Vector3 forward)
        {
            // Only the horizontal part counts; a vertical or zero direction has none and leaves
            // the rotation untouched.
            forward.y = 0;
            if (forward.sqrMagnitude > 0)
            {
                forward.Normalize();
                Quaternion q = Quaternion.LookRotation(forward);
                SetRotationLocally(q);
            }
        }

        public virtual void FaceToward(Vector3 lookAt)
        {
            Vector3 v = (lookAt - transform.position);
            Vector3 forward = new Vector3(v.x, 0.0f, v.z);
            Quaternion targetRotation = new Quaternion();
            if (v.sqrMagnitude > 0)
            {
                forward.Normalize();
                targetRotation.SetLookRotation(forward);
            }
            else
            {
                // When lookAt is the piece's own position there is no direction, so the piece
                // resets to the identity rotation.
                targetRotation = Quaternion.identity;
            }
            SetRotationLocally(targetRotation);
        }
        #endregion // Position and Rotation.

        #region RPC
        /// <summary>
        /// Runs on the owner's client when another player moved this piece without turning it; the
        /// location becomes the new interpolation target.
        /// </summary>
        [RPC]
        public void MoveFromOtherPlayer(Vector3 location)
        {
            SetDestination(location);
        }

        [RPC]
        public void MoveAndRotateFromOtherPlayer(Vector3 location, Quaternion rotation)
        {
            SetDestinationAndRotation(location, rotation);
        }
        #endregion // RPC.

        #region Position and Rotation.
        public void MoveToAsync(Vector3 location, ITabletopController tabletopController, System.Action onComplete)
        {
            MoveToAndRotateTowardAsync(location, tabletopController, onComplete);
        }

        public void MoveToAndRotateTowardAsync(Vector3 location, ITabletopController tabletopController, System.Action onComplete)
        {
            // Moves of 0.00001 units or less just complete, with no RPC and no rotation.
            Vector3 displacement = (location - transform.position);
            float distance = displacement.magnitude;
            if (distance > 0.00001f)
            {
                if (!settings.MinisFaceCamera)
                {
                    // Unit heading with its vertical part zeroed afterwards, so it is horizontal
                    // but may be shorter than one.
                    Vector3 heading = displacement * (1.0f / distance);
                    heading.y = 0;

                    // Slerp clamps its factor to 0..1, so moves of a unit or more take the full
                    // new heading, and shorter ones blend from the previous heading in proportion
                    // to the distance.
                    Vector3 interpHeading = Vector3.Slerp(previousHeading, heading, distance);

                    float angle = Mathf.Abs(Vector3.Angle(transform.forward, interpHeading));
                    // The turn is at least 90 degrees per unit moved. E.g. distance 0.5 and angle
                    // 60 give 45 degrees needed and factor 0.75, a 45-degree turn; angle 120 gives
                    // factor 0.5, a 60-degree turn.
                    float rotationAmountPerSquare = Mathf.Max(angle, RotationPerSquareMin);
                    float rotationDegreesRequired = distance * rotationAmountPerSquare;
                    Vector3 turningTo = Vector3.Slerp(transform.forward, interpHeading, rotationDegreesRequired / angle);

                    Quaternion targetRotation = new Quaternion();
                    targetRotation.SetLookRotation(turningTo, Vector3.up);
                    Vector3 eulerRotation = targetRotation.eulerAngles;
                    // Keeps only the yaw, so pieces stay upright whatever vertical component the
                    // heading blend left.
                    targetRotation.eulerAngles = new Vector3(0.0f, eulerRotation.y, 0.0f);
                    SetPositionAndRotationAsync(location, targetRotation, tabletopController, onComplete);
                }
                else
                {
                    // With minis facing the camera, rotation is left to that logic and only the
                    // position changes.
                    SetPositionAsync(location, tabletopController, onComplete);
                }
            }
            else
            {
                onComplete();
            }
        }
        #endregion // Position and Rotation.

        #region PUN
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Rotation is written only when minis don't face the camera, so the stream holds one
            // or two values.
            if (stream.isWriting)
            {
                stream.SendNext(transform.position);
                if (!settings.MinisFaceCamera)
                {
                    stream.SendNext(transform.rotation);
                }
            }
            else
            {
                // The first state received after this client moved someone else's piece is
                // skipped, so the owner's older pose doesn't override the local move; the flag is
                // consumed.
                if (MovedOthersMini)
                {
                    MovedOthersMini = false;
                }
                else
                {
                    Vector3 location = (Vector3) stream.ReceiveNext();
                    if (!settings.MinisFaceCamera)
                    {
                        try
                        {
                            Quaternion rotation = (Quaternion) stream.ReceiveNext();
                            SetDestinationAndRotation(location, rotation);
                        }
                        catch (System.ArgumentOutOfRangeException) 
                        {
                            SetDestination(location);
                        }
                    }
                    else
                    {
                        SetDestination(location);
                    }
                }
            }
        }
        #endregion // PUN.

        #region Secondary onetime updaters.
        /// <summary>
        /// Applies the pose at once and completes synchronously; MoveAndRotateCo reaches the piece
        /// through this method via the tabletop controller queue.
        /// </summary>
        public virtual void SetCurrentPositionAndRotationAsync(Vector3 position, Quaternion rotation, ITabletopController tabletopController, System.Action onComplete)
        {
            transform.position = position;
            transform.rotation = rotation;
            onComplete();
        }        

        public virtual void SetDark(bool topDown, IMaterialFactory materials)
        {
            // Enabling rendering clears Hidden, so Hidden is set afterwards to mark the piece dark
            // yet rendered.
            EnableRenderingAndRaycastHits(topDown);
            Hidden = true;
        }

        public virtual void SetPositionAsync(Vector3 position, ITabletopController tabletopController, System.Action onComplete)
        {
            transform.position = position;
            CorrectPlayerPos = position;
            // Only someone else's piece, while in a game, sends the move on to its owner.
            if (!photonView.isMine && multiplayer.IsInGame)
            {
                EnqueuePeriodicRPC(MoveFromOtherPlayerRPCName, photonView.owner, new object[] { position });
            }
            onComplete();
        }

        public virtual void SetPositionAndRotationAsync(Vector3 position, Quaternion rotation, ITabletopController tabletopController, System.Action onComplete)
        {
            transform.position = position;
            CorrectPlayerPos = position;
            transform.rotation = rotation;
            correctPlayerRot = rotation;
            previousHeading = transform.forward;
            // Unlike SetPositionAsync, this also sets MovedOthersMini, and it sends nothing when
            // minis face the camera.
            if (!photonView.isMine && multiplayer.IsInGame && !settings.MinisFaceCamera)
            {               
                MovedOthersMini = true;
                EnqueuePeriodicRPC(MoveAndRotateFromOtherPlayerRPCName, photonView.owner, new object[]{position, rotation});
            }
            onComplete();
        }

        public virtual void SetVisibilityAsync(bool force, ITabletopController tabletopController, System.Action onComplete)
        {
            onComplete();
        }

        /// <summary>
        /// Updates the network target and the previous heading together with the transform, so
        /// later moves and interpolation start from this rotation; nothing is sent.
        /// </summary>
        private void SetRotationLocally(Quaternion rotation)
        {
            transform.rotation = rotation;
            correctPlayerRot = rotation;
            previousHeading = transform.forward;
        }
        #endregion // Secondary onetime updaters.

        #region Topdown
        // Needed to change the height of the avatars depending on whether we're top down view or not.
        public virtual void RenderTopDown(bool isTopDown)
        {

        }
        #endregion // Topdown.

        #region Unity.
        void Start()
        {
            // A coroutine started before Start has already set the target, which must not be
            // overwritten with the current position.
            if (!isMovingWithCoroutine)
            {
                CorrectPlayerPos = transform.position;
            }
            correctPlayerRot = transform.rotation;
            lastUpdate = System.DateTime.Now;
            isMovingWithCoroutine = false;
        }

        void Update()
        {
            // Runs every frame, so SetUp must have created the RPC queue first.
            SendQueuedPeriodRPCs();
        }
        #endregion // Unity

        #region Visibility and Raycast
        private void EnableRenderingAndCollisionInChildren(Component component, bool isEnabled)
        {
            MeshRenderer[] childrenRenderers = component.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer r in childrenRenderers)
            {
                r.enabled = isEnabled;
            }
            Collider[] colliders = component.GetComponentsInChildren<Collider>(true);
            foreach (Collider c in colliders)
            {
                c.enabled = isEnabled;
            }
        }
        #endregion // Visibility and Raycast.

        #region PUN
        protected void EnqueuePeriodicRPC(string methodName, PhotonPlayer owner, params object[] parameters)
        {
            if (owner != null)
            {
                rpcs.Enqueue(new StoredRPC(methodName, owner, parameters));
            }
        }

        private void SendQueuedPeriodRPCs()
        {
            // Periodically send RPCs.
            if (rpcs.Count > 0 && System.DateTime.Now > nextSendTimeThreshold)
            {
                // Store just the latest command for each player.
                Dictionary<PhotonPlayer, StoredRPC> latestRPCs = new Dictionary<PhotonPlayer, StoredRPC>();
                // Assigning by owner overwrites, so after draining only the last queued RPC per
                // owner remains; e.g. three moves queued for one owner within a window send only
                // the third.
                while (rpcs.Count > 0)
                {
                    StoredRPC rpc = rpcs.Dequeue();
                    try
                    {
                        latestRPCs[rpc.Owner] = rpc;
                        SafeDebug.Log("Skipped RPC.");
                    }
                    catch (KeyNotFoundException)
                    {
                        latestRPCs.Add(rpc.Owner, rpc);
                        SafeDebug.Log("RPC added.");
                    }
                }
                // Send just the latest RPC command for each player.
                foreach (StoredRPC rpc in latestRPCs.Values)
                {
                    photonView.RPC(rpc.MethodName, rpc.Owner, rpc.Parameters);
                    SafeDebug.Log("Sent RPC");
                }
                nextSendTimeThreshold = System.DateTime.Now.AddMilliseconds(sendPeriodMilliseconds);
            }
        }
        #endregion // PUN.

        #region Movement Co-roturine
        private System.Collections.IEnumerator MoveAndRotateCo()
        {
            // Set first so SetDestinationAndRotation won't start a second coroutine while this one
            // is running.
            this.isMovingWithCoroutine = true;
            Vector3 newPosition;
            float distanceSqRemaining;
            Quaternion newRotation;
            float angleRemaining;
            do
            {
                yield return null;
                // Each frame covers a fixed fraction of what remains, 5 × deltaTime; at 60 frames
                // per second that is about 8 percent, so the approach slows as the piece nears the
                // target.
                newPosition = Vector3.Lerp(transform.position, CorrectPlayerPos, 5.0f * Time.deltaTime);
                distanceSqRemaining = (newPosition - CorrectPlayerPos).sqrMagnitude;

                newRotation = Quaternion.Slerp(transform.rotation, correctPlayerRot, 5.0f * Time.deltaTime);
                angleRemaining = Quaternion.Angle(newRotation, correctPlayerRot);

                // The new pose is applied through the tabletop controller queue, not directly on
                // the transform.
                tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, System.Action onComplete)
                {
                    SetCurrentPositionAndRotationAsync(newPosition, newRotation, tc, onComplete);
                });

            } while (distanceSqRemaining > DistanceThreshold || Mathf.Abs(angleRemaining) > 0.1f);
            // Last update is in case the destination has moved again while we were interpolating.
            tabletopControllerQueue.Enqueue(delegate(ITabletopController tc, System.Action onComplete)
            {
                SetCurrentPositionAndRotationAsync(CorrectPlayerPos, correctPlayerRot, tc, onComplete);
            });
            // Cleared once the final snap is queued, so the next destination starts a new
            // coroutine.
            this.isMovingWithCoroutine = false;
        }
        #endregion // Movement Co-routine.

        #region Co-routine.
        protected void SetDestination(Vector3 destination)
        {
            SetDestinationAndRotation(destination, correctPlayerRot);
        }

        private void SetDestinationAndRotation(Vector3 destination, Quaternion rotation)
        {
            float distanceSq = (destination-transform.position).sqrMagnitude;
            float angle = Mathf.Abs(Quaternion.Angle(rotation, transform.rotation));
            // Destinations within 0.01 units and 0.1 degrees of the current pose are ignored, so
            // tiny network jitter starts no movement.
            if (distanceSq > DistanceThreshold || angle > 0.1f)
            {
                SafeDebug.Log("New destination requires movement.");
                CorrectPlayerPos = destination;
                correctPlayerRot = rotation;
                if (!isMovingWithCoroutine)
                {
                    StartCoroutine(MoveAndRotateCo());
                }
            }
        }
        #endregion // Co-routine.
        #endregion // Methods.
    }
}
