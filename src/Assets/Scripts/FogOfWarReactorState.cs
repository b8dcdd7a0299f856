/*
 * Holds the services that the fog-of-war reactor logic reads on every call, supplied once through
 * the constructor, plus two shared constants.
 */
using UnityEngine;
using ZalraDor;

public class FogOfWarReactorState
{
    /// <summary>
    /// Each parameter is stored in the property for its role. Nothing is checked, so a null
    /// argument stays null until a method uses it.
    /// </summary>
    public FogOfWarReactorState(IGameAuthority gameAuthority, IMaterialFactory materialFactory, IMiniatureFogOfWar miniFogOfWar, IMiniatureReactor miniatureReactor, IModelFactory modelFactory, IPhysicsWrapper physics, ISettingsInfo settings, ISubFrameTaskQueue taskQueue)
    {
        GameAuthority = gameAuthority;
        MaterialFactory = materialFactory;
        ModelFactory = modelFactory;
        MiniatureFogOfWar = miniFogOfWar;
        MiniatureReactor = miniatureReactor;
        PhysicsWrapper = physics;
        Settings = settings;
        TaskQueue = taskQueue;
    }
    
    /// <summary>
    /// The setters are private, so code outside this class cannot swap a service after
    /// construction.
    /// </summary>
    public IGameAuthority GameAuthority { get; private set; }
    public IMaterialFactory MaterialFactory { get; private set; }
    public IMiniatureFogOfWar MiniatureFogOfWar { get; private set; }
    public IMiniatureReactor MiniatureReactor { get; private set; }
    public IModelFactory ModelFactory { get; private set; }
    public IPhysicsWrapper PhysicsWrapper { get; private set; }
    public ISettingsInfo Settings { get; private set; }
    public ISubFrameTaskQueue TaskQueue { get; private set; }

    public const int MaxGridsToRevealAtOnce = 258;

    // The distance from a square's center to each of its corners.
    // = ((1f / 1.414214f) * 2f) * 0.5f
    public const float SquareCornerDistanceFromCentre = 0.707107f;
}
