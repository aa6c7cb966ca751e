// Where the origin of a normalised screen rect is: top left or bottom left.
public enum ScreenSpace
{
	TLOrigin,
	BLOrigin
}
