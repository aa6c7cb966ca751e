// The anchoring of a GUI object, as GUIObject.anchor hands it out.
public interface IGUIAnchor
{
}
