/*
 * Disposable manipulation step. Update and Reset each return an IManipulation, so callers keep
 * whatever instance comes back; Update is given the rects where no manipulation applies. It also
 * reports the selected miniature and whether the press is on a mini.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

namespace TorvaTia
{
    public interface IManipulation : IDisposable
    {
        void Init(IPlayingMainViewController viewController);
        void LateUpdate();
        bool PressIsOnMini();
        IManipulation Reset();
        IMiniature SelectedMini();
        IManipulation Update(List<Rect> noManipulationAreas);
    }
}
