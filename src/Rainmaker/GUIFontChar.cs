// One glyph of a bitmap font (a BMFont "char" line); kept as state only, nothing draws it.
public class GUIFontChar
{
	#region Public Variables
	public short id;
	public int x;
	public int y;
	public int width;
	public int height;
	public int xoffset;
	public int yoffset;
	public int xadvance;
	public byte page;
	#endregion
}
