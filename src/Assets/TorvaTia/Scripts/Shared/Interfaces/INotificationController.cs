/// <summary>
/// Removes a given notification behaviour.
/// </summary>
public interface INotificationController
{
	void Remove(NotificationBehaviour notification);
}
