/// <summary>
/// Three placements, Left, Right and Bottom, with the values 0, 1 and 2.
/// </summary>
public enum AvatarPosition
{
	Left,
	Right,
	Bottom
}
