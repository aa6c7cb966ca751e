// How an object that is anchored on both sides (left and right, or top and bottom) fills its parent on that axis.
public enum AnchorMode
{
	None,
	Center,
	Dock,
	Stretch
}
