/// <summary>
/// Internal interface exposing a read-only isSingletonObject flag for implementers.
/// </summary>
interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }

}
