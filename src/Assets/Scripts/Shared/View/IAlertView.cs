/*
 * Marks an alert view as a back view, adding no members.
 */
using TorvaTia;

public interface IAlertView : IBackView
{
}
