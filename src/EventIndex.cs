/// <summary>
/// The ids of the events EventDispatcher carries.
/// </summary>
public enum EventIndex
{
}
