/*
 * Shows, hides, moves and reorders on-screen labels keyed by Guid. Init supplies two callbacks,
 * one to reposition without ordering and one to reorder, and SetOrder places a label at a sibling
 * index together with its text, colour and font size.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface ILabelDisplayer
    {
        void Init(Action startRepositioningWithoutOrdering, Action startReordering);
        void Change(Guid id, string escapedLabel, Color32 colour, int fontSize);
        void Hide(Guid id);
        void HideAll();
        void MoveWithoutOrdering(Guid id, Vector2 uiPosition);
        void RepositionEnqueue();
        void SetOrder(Guid id, int siblingIndex, string escapedLabelText, Color32 colour, int fontSize);
        void Show(Guid id, Vector2 uiPposition, string escapedLabelText, Color32 colour, int fontSize);
    }
}
