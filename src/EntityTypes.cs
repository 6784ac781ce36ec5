/// <summary>
/// String constants naming the player and other entity kinds, so code can compare type strings
/// against one shared spelling.
/// </summary>
public class EntityTypes
{
    public const string PLAYER = "PLAYER";
    public const string FLOATING_EYE = "FLOATING_EYE";
    public const string ROLLING_EYE = "ROLLING_EYE";
    public const string BOUNCING_EYE = "BOUNCING_EYE";
    public const string LOST_ONE = "LOST_ONE";
    public const string SHAGRIM = "SHAGRIM";
    public const string BEWINGED = "BEWINGED";
    public const string FLYING_SKULL = "FLYING_SKULL";
}
