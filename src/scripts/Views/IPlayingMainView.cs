/*
 * Main playing view that raises fog-of-war hide and reveal events, the single forms with a bool
 * and the all forms with a Vector2. It also raises navigation events for home, quit, account,
 * help, maps, miniatures and settings, plus a miniature-removal event. Init connects the view to
 * its controller, GUI maker, manipulation handler and tabletop info.
 */
using System;
using UnityEngine;

namespace TorvaTia
{
    public interface IPlayingMainView : IPoppedOverView
    {
        event Action<bool> FogOfWarHide;
        event Action<Vector2> FogOfWarHideAll;
        event Action<bool> FogOfWarReveal;
        event Action<Vector2> FogOfWarRevealAll;
        event GUIEventHandler HomeEvent;
        event GUIEventHandler QuitEvent;
        event GUIEventHandler RemoveMiniatureEvent;
        event GUIEventHandler ShowAccountEvent;
        event GUIEventHandler ShowHelpEvent;
        event GUIEventHandler ShowMapsEvent;
        event GUIEventHandler ShowMiniaturesEvent;
        event GUIEventHandler ShowSettingsEvent;

        bool PressIsOnMini { get; }

        void Init(IPlayingMainViewController viewController, IGUIMaker guiMaker, IManipulation manipulation, ITabletopControllerInfo tabletopInfo);
    }
}
