/*
 * Event data for a board piece to add: its asset ID, size, form factor, escaped name, and whether
 * it starts invisible and locked. Every property has a public setter, so handlers can change the
 * values after construction.
 */
using System;

namespace TorvaTia
{
    public class AddBoardPieceEventArgs : EventArgs
    {
        public AddBoardPieceEventArgs(Guid assetID, int size, eBoardPieceFormFactor formFactor, string escapedName, bool invisible, bool locked)
        {
            AssetID = assetID;
            Size = size;
            this.EscapedName = escapedName;
            FormFactor = formFactor;
            Invisible = invisible;
            Locked = locked;
        }

        public Guid AssetID { get; set; }
        public int Size { get; set; }
        public string EscapedName { get; set; }
        public eBoardPieceFormFactor FormFactor { get; set; }
        public bool Invisible { get; set; }
        public bool Locked { get; set; }
    }
}
