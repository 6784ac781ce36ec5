/// <summary>
/// Marks the method to call after a SpriteSet changes.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public class SpriteSetUpdateCallbackAttribute : System.Attribute
{
}
