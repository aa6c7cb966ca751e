using UnityEngine;

// A node of the GUI tree that holds other GUI objects: a screen dock or a GUIObject.
public interface IGUIObject
{
	#region Properties
	bool active { get; set; }

	// Depths add up along the parent chain.
	float depth { get; }

	// In layout pixels, origin top left.
	Rect screenBounds { get; }
	#endregion
}
