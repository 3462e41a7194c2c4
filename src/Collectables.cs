/// <summary>
/// Adds no members to Stuff, so it only gives collectables their own type.
/// </summary>
public class Collectables : Stuff
{
}
