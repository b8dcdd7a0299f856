/*
 * Redeclares EscapedLabelText with a setter so the label text can be changed.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface ILabelledObjectEditable : ILabelledObject
    {
        new string EscapedLabelText { get; set; }
    }
}
