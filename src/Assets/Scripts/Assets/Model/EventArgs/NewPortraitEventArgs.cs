/*
 * Event data for a newly created portrait: its name, temporary file name, full texture, and the
 * size and form factor preferred for a board piece. Every property has a public setter.
 */
using System;
using UnityEngine;

namespace TorvaTia
{
    public class NewPortraitEventArgs : EventArgs
    {
        public NewPortraitEventArgs(string name, string tempFilename, Texture2D texture, int preferredSize, eBoardPieceFormFactor preferredFormFactor)
        {
            Name = name;
            TempFileName = tempFilename;
            FullTexture = texture;
            PreferredSize = preferredSize;
            PreferredFormFactor = preferredFormFactor;
        }

        public string Name { get; set; }
        public string TempFileName { get; set; }
        public Texture2D FullTexture { get; set; }
        public int PreferredSize { get; set; }
        public eBoardPieceFormFactor PreferredFormFactor { get; set; }
    }
}
