/*
 * Miniatures view with add-board-piece, new-miniature and back events; PressedOnEditableMini
 * returns whether an editable mini was pressed and, if so, its group and item.
 */
using UnityEngine;
using ZalraDor;

namespace TorvaTia
{
    public interface IMiniaturesView : IPoppedOverView
    {
        event AddBoardPieceHandler AddBoardPieceEvent;
        event RectEventHandler NewMiniatureEvent;
        event GUIEventHandler BackEvent;

        bool PressedOnEditableMini(out int group, out int item);
    }
}
