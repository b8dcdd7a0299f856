/*
 * Marks this view as a back view, adding no members.
 */
using TorvaTia;

public interface ILoveView : IBackView
{
}
