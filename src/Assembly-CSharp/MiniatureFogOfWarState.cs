/*
 * Holds state shared by MiniatureFogOfWar and MiniatureFogOfWarInternal. The dependencies are set
 * once. MapIsCompletelyHidden is the only settable value: it starts false, is written by
 * SetMapIsCompletelyHidden, and decides whether a hidden miniature is darkened or has rendering
 * disabled for a standalone GM.
 */
using UnityEngine;
using ZalraDor;

public class MiniatureFogOfWarState
{
    public MiniatureFogOfWarState(IGameAuthority gameAuthority, IMaterialFactory materials, ISubFrameTaskQueue tasks, 
        ITabletop tabletop, IAsyncQueue<ITabletopController> tabletopQueue)
    {                
        this.GameAuthority = gameAuthority;
        this.Materials = materials;
        this.MapIsCompletelyHidden = false;
        this.Tabletop = tabletop;
        this.TabletopQueue = tabletopQueue;
        this.Tasks = tasks;
    }

    public IGameAuthority GameAuthority
    {
        get;
        private set;
    }

    public IMaterialFactory Materials
    {
        get;
        private set;
    }

    /// <summary>
    /// Read only in the standalone GM branch of the visibility methods.
    /// </summary>
    public bool MapIsCompletelyHidden
    {
        get;
        set;
    }

    public ITabletop Tabletop
    {
        get;
        private set;
    }
    
    public IAsyncQueue<ITabletopController> TabletopQueue
    {
        get;
        private set;
    }

    public ISubFrameTaskQueue Tasks
    {
        get;
        private set;
    }
}
