/*
 * Carries a newly created map to handlers: its escaped name, a temporary file name, the full
 * texture, and its offset and size in grid squares. The values are fixed at construction and
 * exposed read-only. Unlike the other argument classes alongside it, it does not derive from
 * EventArgs.
 */
using UnityEngine;

namespace TorvaTia
{
    public class NewMapEventArgs
    {
        private string tempFileName;
        private Texture2D fullTexture;
        private Vector2 offsetInSquares;
        private float sizeInSquares;
        
        public NewMapEventArgs(string escapedName, string tempFileName, Texture2D texture, Vector2 offsetInSquares, float sizeInSquares)
        {
            this.EscapedName = escapedName;
            this.tempFileName = tempFileName;
            this.fullTexture = texture;
            this.offsetInSquares = offsetInSquares;
            this.sizeInSquares = sizeInSquares;
        }

        public string EscapedName { get; private set; }
        public string TempFileName { get { return tempFileName; } }
        public Texture2D FullTexture { get { return fullTexture; } }
        public Vector2 OffsetInSquares { get { return offsetInSquares; } }
        public float SizeInSquares { get { return sizeInSquares; } }
    }
}
