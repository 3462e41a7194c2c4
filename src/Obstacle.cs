/// <summary>
/// Adds no members to Stuff, so it only gives obstacles their own type.
/// </summary>
public class Obstacle : Stuff
{
}
