/// <summary>
/// Holds no state or behaviour, and its constructor does nothing.
/// </summary>
public class CBGNotificationServices  {

	 public CBGNotificationServices() {
	 }
}
