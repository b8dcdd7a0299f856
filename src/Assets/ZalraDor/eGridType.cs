/*
 * Lists grid types; Square is the only member.
 */
namespace ZalraDor
{
    public enum eGridType
    {
        Square
    }
}
