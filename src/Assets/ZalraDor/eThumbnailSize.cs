/*
 * Thumbnail sizes whose integer values match the number in each name, 128 and 256.
 */
namespace ZalraDor
{
    public enum eThumbnailSize
    {
        Small128 = 128,
        Medium256 = 256
    }
}
