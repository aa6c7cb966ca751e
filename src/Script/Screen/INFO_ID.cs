// The places in the string[] that OnLocationChange receives: { previous location, link }.
public enum INFO_ID
{
	SCREEN_ID = 0
}
