namespace ZalraDor
{
    /// <summary>
    /// Texture helpers.
    /// </summary>
    public static class GraphicsUtil
    {
        /// <summary>
        /// The deepest mip map level of a texture of the given size whose size is still at least the wanted size
        /// (each level halves the size). 0 when the texture is not bigger than the wanted size.
        /// </summary>
        public static int MipMapLevelForSize(int textureSize, int wantedSize)
        {
            int level = 0;
            int size = textureSize;
            while (wantedSize > 0 && size / 2 >= wantedSize)
            {
                size /= 2;
                level++;
            }
            return level;
        }
    }
}
