/*
 * Bundles the services a manipulation state needs with the screen points of each finger, keyed by
 * id. The copy constructor shares the same dictionary instance, so states built from one another
 * see one collection of points.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalraDor;


public class ManipulationStateValues
{
    public ManipulationStateValues(IGUIUtils guiUtils, IInputWrapper inputWrapper, ISceneManager sceneManager, IViewTabletopInteraction view)
    {
        GUIUtils = guiUtils;
        Input = inputWrapper;
        Scene = sceneManager;
        View = view;
        ScreenPoints = new Dictionary<int, Vector2>();
    }

    public ManipulationStateValues(ManipulationStateValues state)
        : this(state.GUIUtils, state.Input, state.Scene, state.View)
    {
        // This replaces the fresh dictionary created by the chained constructor.
        ScreenPoints = state.ScreenPoints;
    }

    public IGUIUtils GUIUtils { get; private set; }

    public IInputWrapper Input { get; private set; }

    public Dictionary<int, Vector2> ScreenPoints { get; set; }

    public ISceneManager Scene { get; private set; }

    public IViewTabletopInteraction View { get; private set; }
}
