using System;

// A shared text style asset; the stand-in keeps the reference only, as nothing draws text.
[Serializable]
public class GUITextStyle
{
}
