/*
 * GUIObject is a node in a tree of GUI nodes that wraps a scene-side GUIEd_Object and turns its
 * stored layout into screen, normalised and world rectangles. When its text id, image or texture
 * pack is set, it creates GUIObjectTextData and GUIObjectImageData helpers and forwards property
 * changes, colours, visibility and refreshes to them. Screen bounds are built recursively: a
 * parent group's screen bounds come first, then units, anchors and aspect lock are applied, and
 * the result is offset by the parent's origin and cached until an onChange or Refresh marks it
 * dirty. Bounds, anchor and depth changes are passed on to child nodes so their cached rectangles
 * are recomputed too. Static helpers find objects by name on a screen dock, by default the flow's
 * current location.
 */
using System.Collections.Generic;
using System.Linq;
using DeepThought;
using System;
using DeepThought.Nodes;
using DeepThought.XML;
using UnityEngine;

public sealed class GUIObject : NeuronEx, IGUIObject
{
    /// <summary>
    /// Upper bound used by inverseDepth; a depth of 30 gives an inverse depth of 70.
    /// </summary>
    const int MAX_ZDEPTH = 100;

    /// <summary>
    /// Editor/scene component that holds this object's raw properties; most getters and setters
    /// read or write it directly.
    /// </summary>
    GUIEd_Object _monoObject;

    /// <summary>
    /// Cached absolute screen rectangle; it is valid only while _screenBoundsDirty is false, and it
    /// is cached only for objects that have a parent group.
    /// </summary>
    Rect _screenBounds;
    /// <summary>
    /// Target that GetNormalizedScreenRect overwrites on each call before returning it.
    /// </summary>
    Rect _screenBoundsNormalised;
    /// <summary>
    /// Set by onChange and Refresh so that the next GetScreenBounds call recomputes the rectangle
    /// from the parent.
    /// </summary>
    bool _screenBoundsDirty = true;

    GUIVertexColours _vertexColours;

    GUIRect _bounds;
    GUIAnchor _anchor;
    /// <summary>
    /// Parent node when it implements IGUIObject, otherwise null. A null value marks a root whose
    /// bounds are used as they are.
    /// </summary>
    IGUIObject _uiGroup;
    /// <summary>
    /// Created lazily by CheckForTextAndImage; stays null when the text id is empty or
    /// initialisation fails, and every forwarding call checks it first.
    /// </summary>
    GUIObjectTextData _textData;
    GUIObjectImageData _imageData;

    /// <summary>
    /// Explicitly assigned assets. Each Get* method returns one only when its name matches the
    /// asset currently referenced by the mono object.
    /// </summary>
    Texture _explicitImageAsset;
    Texture _explicitImageAlphaAsset;
    Texture _explicitRenderTexture;
    GUITextStyle _explicitTextStyleReference;

    TexturePack _explicitPackAsset;
    TexturePack _explicitPackAlphaAsset;

    FontPack _explicitFontPackAsset;

    /// <summary>
    /// Lazily found ancestor dock, cached by the Screen property.
    /// </summary>
    GUIScreenDock _screen;
    bool _initialised = false;

    GameObject _gameObject;

    /// <summary>
    /// parameters.param is cast with 'as', so a param of another type leaves _monoObject null, and
    /// the support objects below are built around that value.
    /// </summary>
    public GUIObject(Neuron parent, CreationParameters parameters) : base(parent, parameters)
    {
        _monoObject = parameters.param as GUIEd_Object;

        // A parent that is not a GUI object leaves this object as a root for bounds and depth
        // purposes.
        _uiGroup = getParent() as IGUIObject;

        // Create support classes
        _bounds = new GUIRect(_monoObject);
        _anchor = new GUIAnchor(_monoObject);
        _vertexColours = new GUIVertexColours(_monoObject);

        RefreshVertexColors();
    }

    /// <summary>
    /// Half-size factor used when centring: (group - size) * 0.5.
    /// </summary>
    internal static readonly float _centreRatio = 0.5f;

    public GUIEd_Object monoObject
    {
        get { return _monoObject; }
        set { _monoObject = value; }
    }

    public GUIObjectTextData textData { get { return _textData; } }
    public GUIObjectImageData imageData { get { return _imageData; } }

    public IGUIObject uiGroup { get { return _uiGroup; } }

    public GUIRect bounds { get { return _bounds; } }

    public Rect screenBounds { get { return GetScreenBounds(); } }
    public IGUIAnchor anchor { get { return _anchor; } }

    public GUIVertexColours vertexColours { get { return _vertexColours; } }

    public float alpha
    {
        get { return vertexColours.alpha; }
        set { vertexColours.alpha = value; }
    }

    /// <summary>
    /// Reads the text data's shader alpha or the image data's shader alpha, whichever exists. With
    /// both present it logs a warning and returns 1, and with neither it returns 1. The setter
    /// writes the value to both when both exist.
    /// </summary>
    public float alphaInShader
    {
        get
        {
            if (HasTextData() && HasImageData())
            {
                Debug.LogWarning(getName() + ": Ambiguous call to alphaInShader_get");
                return 1.0f;
            }
            else if (HasTextData())
            {
                return _textData.alphaInShader;
            }
            else
            {
                return HasImageData() ? _imageData.alphaInShader : 1.0f;
            }
        }
        set
        {
            if (HasTextData())
            {
                _textData.alphaInShader = value;
            }

            if (HasImageData())
            {
                _imageData.alphaInShader = value;
            }
        }
    }

    /// <summary>
    /// The getter returns only the top-left corner. The setter writes the same colour to all four
    /// corners and then asks the mono object to poll them so the new colours are picked up.
    /// </summary>
    public Color uniformColor
    {
        get
        {
            // Just return the top Left
            return vertexColours.topLeft;
        }

        set
        {
            vertexColours.topLeft = value;
            vertexColours.topRight = value;
            vertexColours.bottomLeft = value;
            vertexColours.bottomRight = value;

            _monoObject.PollVertexColors();
        }
    }

    public GameObject gameObject
    {
        get { return _gameObject; }
        set { _gameObject = value; }
    }

    public float imageRot
    {
        get { return _monoObject.imagerot; }
        set { _monoObject.imagerot = value; }
    }

    public float imageOffsetX
    {
        get { return _monoObject.imageoffsetx; }
        set { _monoObject.imageoffsetx = value; }
    }

    public float imageOffsetY
    {
        get { return _monoObject.imageoffsety; }
        set { _monoObject.imageoffsety = value; }
    }

    public string guiText
    {
        get { return _monoObject.textid; }
        set { _monoObject.textid = value; }
    }

    /// <summary>
    /// The getter uses texturePackIndex to look up the pack's name list. The setter does a linear
    /// search and stores the index of the first matching name. An unknown name logs a warning and
    /// leaves the index as it was.
    /// </summary>
    public string texturePackImage
    {
        get { return _monoObject.texturePack.GetNames()[(int)_monoObject.texturePackIndex]; }
        set
        {
            int index = 0;
            foreach (string name in _monoObject.texturePack.GetNames())
            {
                if (name == value)
                {
                    _monoObject.texturePackIndex = index;
                    return;
                }

                index ++;
            }

            Debug.LogWarning("Cannot set pack image to '" + value + "' because it's not in the pack!");
        }
    }

    /// <summary>
    /// Same lookup as texturePackImage, but on the alpha pack and its own index.
    /// </summary>
    public string texturePackImageAlpha
    {
        get { return _monoObject.texturePackAlpha.GetNames()[(int)_monoObject.texturePackIndexAlpha]; }
        set
        {
            int index = 0;
            foreach (string name in _monoObject.texturePackAlpha.GetNames())
            {
                if (name == value)
                {
                    _monoObject.texturePackIndexAlpha = index;
                    return;
                }

                index++;
            }

            Debug.LogWarning("Cannot set pack image (alpha) to '" + value + "' because it's not in the pack!");
        }
    }

    public GUIScreenDock Screen
    {
        get
        {
            // Speed hack. We may not always have the dock populated yet
            if (_screen == null)
            {
                // Walks up the tree and stops at the first GUIScreenDock ancestor. If no ancestor
                // is a dock, the error is logged and null is cached, so the walk runs again on the
                // next call.
                Neuron ptr = getParent();
                while (ptr != null && !(ptr is GUIScreenDock))
                {
                    ptr = ptr.getParent();
                }

                if (ptr == null)
                {
                    // This should never happen
                    Debug.LogError("GUIObject " + getName() + " is not ultimately parented to a screen");
                }

                _screen = ptr as GUIScreenDock;
            }

            return _screen;
        }
    }

    /// <summary>
    /// Stored as a child node named "textscale" and not on the mono object; the getter needs that
    /// child to exist.
    /// </summary>
    public float textScale
    {
        get { return getChild("textscale").getValue().getNumber(); }
        set { setValue("textscale", value); }
    }

    /// <summary>
    /// The setter runs in a fixed order. It sets the mono object's state, updates text and image
    /// visibility, then pushes the value to each direct child transform that carries a GUIEd_Object
    /// with a bound GUIObject. Because that child's setter runs the same logic, the change reaches
    /// the whole subtree. Finally it resets any button and, in play mode only, tells the layout
    /// facade.
    /// </summary>
    public bool active
    {
        get { return _monoObject.isActive; }

        set
        {
            _monoObject.SetActive(value);
            RefreshImageAndTextVisibility();

            // Push active state to subobjects
            var childObjects = _monoObject.transform;

            // Iterating a Transform yields its direct children only; deeper levels are reached
            // through the recursive setter call below.
            foreach (Transform childObject in childObjects)
            {
                GUIEd_Object childGUIObject = childObject.gameObject.GetComponent<GUIEd_Object>();

                if (childGUIObject != null)
                {
                    if (childGUIObject._object != null)
                    {
                        childGUIObject._object.active = value;
                    }
                }
            }

            if (_monoObject.button != null)
            {
                _monoObject.button.ResetState(value);
            }

            if (Application.isPlaying)
            {
                if (value)
                {
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Activate);
                }
                else
                {
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Deactivate);
                }
            }
        }
    }

    public bool interactive
    {
        get { return monoObject.isInteractive; }

        // Applies the interactive flag to the mono object and, in play mode, notifies the layout
        // facade. CheckForTextAndImage uses a self-assignment of this property to fire the setter
        // once at initialisation.
        set
        {
            monoObject.SetInteractive(value);

            if (Application.isPlaying)
            {
                if (value)
                {
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Interactive);
                }
                else
                {
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.NonInteractive);
                }
            }
        }
    }

    public bool initialised
    {
        get { return _initialised; }
    }

    public bool visible
    {
        get { return monoObject.isVisible; }

        // After changing visibility, text and image are redrawn only when the object is both
        // active and visible.
        set
        {
            monoObject.SetVisible(value);
            RefreshImageAndTextVisibility();
        }
    }

    public float depth
    {
        get
        {
            // Makes sure a "zdepth" property exists (default 0) before it is read as text and as a
            // number.
            this.VerifyProperty("zdepth", 0f);

            string zdepth = getText("zdepth");
            // An "@" prefix gives an absolute depth that ignores the parents, so "@5" yields 5.
            if (zdepth.StartsWith("@")) return float.Parse(zdepth.Substring(1));

            float _zdepth = getNumber("zdepth");

            // Also include parental depths
            IGUIObject uiGroup = getParent() as IGUIObject;
            // Otherwise depths add up along the ancestor chain: a local 2 under a parent whose
            // total depth is 10 gives 12.
            if (uiGroup != null) _zdepth += uiGroup.depth;

            return _zdepth;
        }
    }

    public float inverseDepth
    {
        get
        {
            return MAX_ZDEPTH - this.depth;
        }
    }

    /// <summary>
    /// Colour changes are forwarded as a "colour" change to whichever of text and image data exist.
    /// </summary>
    void RefreshVertexColors()
    {
        if (HasTextData())
        {
            _textData.OnChange("colour");
        }

        if (HasImageData())
        {
            _imageData.OnChange("colour");
        }
    }

    void OnChangeVisibility(Neuron messageItem)
    {
        visible = messageItem.Boolean;
    }

    /// <summary>
    /// Change type 1 makes the text and image data deinitialise before the base class handles the
    /// change.
    /// </summary>
    public override void onChange(int type, Neuron neuron)
    {
        switch (type)
        {
            case 1:
                Deinitialise();
                break;
        }

        base.onChange(type, neuron);
    }

    public void Deinitialise()
    {
        if (HasTextData())
        {
            _textData.Deinitialise();
        }

        if (HasImageData())
        {
            _imageData.Deinitialise();
        }
    }

    public void SetImageAsset(Texture texture)
    {
        _explicitImageAsset = texture;
    }
    /// <summary>
    /// Returns the explicit texture only when its name equals the name of the mono object's current
    /// image. It logs a warning and returns null on a mismatch or when none was set.
    /// </summary>
    public Texture GetImageAsset()
    {
        if (_explicitImageAsset != null)
        {
            string assetName = _explicitImageAsset.name;
            string assignedTextureName = _monoObject.image.name;
            if (assetName == assignedTextureName)
            {
                return _explicitImageAsset;
            }
            else
            {
                Debug.LogWarning("Explicit image mismatch " + assetName + "!=" + assignedTextureName);
            }
        }
        else
        {
            Debug.LogWarning("explicit image not set");
        }

        return null;
    }

    public void SetImageAlphaAsset(Texture texture)
    {
        _explicitImageAlphaAsset = texture;
    }
    
    public Texture GetImageAlphaAsset()
    {
        if (_explicitImageAlphaAsset != null)
        {
            string assetName = _explicitImageAlphaAsset.name;
            string assignedTextureName = _monoObject.imageAlpha.name;
            if (assetName == assignedTextureName)
            {
                return _explicitImageAlphaAsset;
            }

            Debug.LogWarning("Explicit image (alpha) mismatch " + assetName + "!=" + assignedTextureName);
        }
        else
        {
            Debug.LogWarning("explicit image (alpha) not set");
        }

        return null;
    }

    public void SetRenderTexture(Texture texture)
    {
        _explicitRenderTexture = texture;
    }

    /// <summary>
    /// The render texture is checked against the name of the mono object's main image, the same
    /// field GetImageAsset uses.
    /// </summary>
    public Texture GetRenderTexture()
    {
        if (_explicitRenderTexture != null)
        {
            string assetName = _explicitRenderTexture.name;
            string assignedTextureName = _monoObject.image.name;
            if (assetName == assignedTextureName)
            {
                return _explicitRenderTexture;
            }

            Debug.LogWarning("Explicit render texture mismatch " + assetName + "!=" + assignedTextureName);
        }
        else
        {
            Debug.LogWarning("explicit render texture not set");
        }

        return null;
    }

    public void SetTexturePackAsset(TexturePack texturePack)
    {
        _explicitPackAsset = texturePack;
    }
    /// <summary>
    /// Unlike the texture getters, a name mismatch here returns null without logging.
    /// </summary>
    public TexturePack GetTexturePackAsset()
    {
        if (_explicitPackAsset != null)
        {
            if (_explicitPackAsset.name == _monoObject.texturePack.name)
            {
                return _explicitPackAsset;
            }

            // Fall through and return null
        }

        return null;
    }

    public void SetTexturePackAlphaAsset(TexturePack texturePack)
    {
        _explicitPackAlphaAsset = texturePack;
    }
    public TexturePack GetTexturePackAlphaAsset()
    {
        if (_explicitPackAlphaAsset != null)
        {
            if (_explicitPackAlphaAsset.name == _monoObject.texturePackAlpha.name)
            {
                return _explicitPackAlphaAsset;
            }

            // Fall through and return null
        }

        return null;
    }

    public void SetFontPackAsset(FontPack fontPack)
    {
        _explicitFontPackAsset = fontPack;
    }
    public FontPack GetFontPackAsset()
    {
        if (_explicitFontPackAsset != null)
        {
            if (_explicitFontPackAsset.name == _monoObject.fontPack.name)
            {
                return _explicitFontPackAsset;
            }

            // Fall through and return null
        }

        return null;
    }

    public void SetTextStyleRef(GUITextStyle textStyle)
    {
        _explicitTextStyleReference = textStyle;
    }
    /// <summary>
    /// No name check is made. When no style was assigned, it logs the object and screen names and
    /// returns null.
    /// </summary>
    public GUITextStyle GetTextStyleRef()
    {
        if (_explicitTextStyleReference != null) return _explicitTextStyleReference;

        GUIScreenDock screen = Screen;
        Debug.LogWarning("GUIObject::GetTextStyleRef - Text Style Ref not returned. Object:" + getName() + "  Screen:" + (screen != null ? screen.getName() : "null"));
        return null;
    }

    /// <summary>
    /// Creates text data and image data from the mono object's current settings and then marks the
    /// object initialised. onChange clears _initialised before calling this method so that
    /// detection runs again.
    /// </summary>
    void CheckForTextAndImage()
    {
        // We don't need to OnChange things again if we've already been initialised
        // This is due to the nature of loading the GUI prefabs and screen xml files
        if (_initialised) return;

        // Textual data?
        if (_textData == null && monoObject.textid != null && monoObject.textid != string.Empty)
        {
            _textData = new GUIObjectTextData(this);
            // A helper that fails to initialise is dropped, so HasTextData stays false and nothing
            // is forwarded to it.
            if (!_textData.Initialise())
            {
                Debug.LogWarning("Text did not init properly");
                _textData = null;
            }
        }

        // Graphical data?
        CheckForImageData();

        // Setup initial active state
        interactive = interactive;

        _initialised = true;
    }

    /// <summary>
    /// Image data is created only once, and only when an image or a texture pack is set. Initialise
    /// receives true outside play mode.
    /// </summary>
    public void CheckForImageData()
    {
        if (_imageData == null)
        {
            if (monoObject.image != null || monoObject.texturePack != null)
            {
                _imageData = new GUIObjectImageData(this);
                if (!_imageData.Initialise(!Application.isPlaying))
                {
                    Debug.LogWarning("Image did not init properly");
                    _imageData = null;
                }
            }
        }
    }

    /// <summary>
    /// rect is already in the parent's units, in coordinates relative to the parent. Sizing runs
    /// first (dock or stretch, then aspect lock), then positioning (centre or dock, then right or
    /// bottom anchoring), so each position step sees the final size.
    /// </summary>
    Rect ApplyAnchor(Rect groupRect, Rect rect)
    {
        bool horStrOrDck = false, vertStrOrDck = false;

        // Check anchor mode (for horizontal)
        if (_anchor.horizontal)
        {
            // Work out width
            switch (_anchor.anchorModeH)
            {
                case AnchorMode.Dock:
                    rect.width = groupRect.width;
                    break;

                case AnchorMode.Stretch:
                    // Example: group width 800, x 50, stored width 20 gives width 800 - 20 - 50 =
                    // 730, which leaves a 20-pixel gap on the right.
                    rect.width = groupRect.width - rect.width - rect.xMin;	// Leaving the width in becomes a right margin
                    break;
            }
            horStrOrDck = true;
        }

        // Check anchor mode (for vertical)
        if (_anchor.vertical)
        {
            // Work out height
            switch (_anchor.anchorModeV)
            {
                case AnchorMode.Dock:
                    rect.height = groupRect.height;
                    break;

                case AnchorMode.Stretch:
                    // Same rule vertically: the stored height becomes the bottom margin.
                    rect.height = groupRect.height - rect.height - rect.yMin;	// Leaving the height in becomes a bottom margin
                    break;
            }
            vertStrOrDck = true;
        }

        // Do aspect lock
        switch (_anchor.lockaspect)
        {
            case GUIAnchor.LockAspect.Horizontal:
                rect.width = rect.height * _anchor.lockratio;
                break;
            case GUIAnchor.LockAspect.Vertical:
                rect.height = rect.width * _anchor.lockratio;
                break;
        }

        // Now work out position based on anchor

        // Horizontal
        if (_anchor.horizontal)
        {
            switch (_anchor.anchorModeH)
            {
                case AnchorMode.Center:	// Centering is based on initial rect size, and removes offsets
                    // Example: group width 800 and width 200 give x = 400 - 100 = 300, so any
                    // stored x offset is discarded.
                    rect.x = groupRect.width * _centreRatio - rect.width * _centreRatio;
                    break;
                case AnchorMode.Dock:
                    rect.xMin = 0f;
                    break;
                default:
                    // Nothing to do
                    break;
            }
        }

        // Vertical
        if (_anchor.vertical)
        {
            switch (_anchor.anchorModeV)
            {
                case AnchorMode.Center:	// Centering is based on initial rect size, and removes offsets
                    rect.y = groupRect.height * _centreRatio - rect.height * _centreRatio;
                    break;
                case AnchorMode.Dock:
                    rect.yMin = 0f;
                    break;
                default:
                    // Nothing to do
                    break;
            }
        }

        // Right (do backwards so left has priority)
        // apply offset so width stays constant
        // Skip if horizontal anchor was applied
        if (horStrOrDck == false && _anchor.right)
        {
            rect.x = groupRect.width - rect.width - rect.xMin;
        }

        // Bottom (do backwards so top has priority)
        if (vertStrOrDck == false && _anchor.bottom)
        {
            rect.y = groupRect.height - rect.height - rect.yMin;
        }

        return rect;
    }

    /// <summary>
    /// Percent units are fractions of the parent's size, so an x of 0.25 in an 800-wide parent
    /// becomes 200. Pixel units are floored, so 12.7 becomes 12.
    /// </summary>
    Rect ApplyUnits(Rect groupRect, Rect thisRect)
    {
        // x offset
        if (_monoObject.xoffsetunit == MeasurementUnit.Percent)
        {
            thisRect.x *= groupRect.width;
        }
        else
        {
            // Snap to nearest pixel
            thisRect.x = Mathf.Floor(thisRect.x);
        }

        // y offset
        if (_monoObject.yoffsetunit == MeasurementUnit.Percent)
        {
            thisRect.y *= groupRect.height;
        }
        else
        {
            // Snap to nearest pixel
            thisRect.y = Mathf.Floor(thisRect.y);
        }

        // width
        if (_monoObject.widthunit == MeasurementUnit.Percent)
        {
            thisRect.width *= groupRect.width;
        }
        else
        {
            // Snap to nearest pixel
            thisRect.width = Mathf.Floor(thisRect.width);
        }

        // height
        if (_monoObject.heightunit == MeasurementUnit.Percent)
        {
            thisRect.height *= groupRect.height;
        }
        else
        {
            // Snap to nearest pixel
            thisRect.height = Mathf.Floor(thisRect.height);
        }

        return thisRect;
    }

    /// <summary>
    /// Returns the cached rectangle while it is clean. Otherwise it converts the stored bounds
    /// through the parent's screen bounds, which recurses up to the root, and adds the parent's
    /// origin.
    /// </summary>
    Rect GetScreenBounds()
    {
        if (!_screenBoundsDirty) return _screenBounds;

        _screenBoundsDirty = false;

        // Get bounds rect
        Rect rect = _bounds.rect;

        // If in a gui group, convert to screen space
        if (_uiGroup != null)
        {
            Rect parentRect = _uiGroup.screenBounds;

            // Apply units
            rect = ApplyUnits(parentRect, rect);

            // Apply anchors
            rect = ApplyAnchor(parentRect, rect);

            // Get absolute rect
            _screenBounds = rect;
            // Anchoring works relative to the parent, and these additions move the result into
            // absolute screen space.
            _screenBounds.x += parentRect.x;
            _screenBounds.y += parentRect.y;

            return _screenBounds;
        }

        // No need to cache our bounds in this instance
        _screenBoundsDirty = true;
        return rect;
    }

    /// <summary>
    /// Normalises the range of the passed in rect, exchanging [0,screenWidth] to [0,1] for the x axis, and [0,screenHeight] to [0,1] for the y axis
    /// </summary>
    public static void NormalizeRect(Rect rect, ref Rect normalizedRect, ScreenSpace screenSpace)
    {
        // Divides by the layout facade's screen size, so a 400-pixel xMin on an 800-wide screen
        // becomes 0.5.
        normalizedRect.xMin = rect.xMin / Facades<GUILayoutFacade>.Instance.ScreenWidth;
        normalizedRect.yMin = rect.yMin / Facades<GUILayoutFacade>.Instance.ScreenHeight;
        normalizedRect.xMax = rect.xMax / Facades<GUILayoutFacade>.Instance.ScreenWidth;
        normalizedRect.yMax = rect.yMax / Facades<GUILayoutFacade>.Instance.ScreenHeight;

        if (screenSpace == ScreenSpace.BLOrigin)
        {
            // Flips y for a bottom-left origin. Example: yMin 150 on a 600-high screen gives 0.25,
            // which becomes 0.75. The new yMin then lies above the new yMax.
            normalizedRect.yMin = (float)(1.0 - normalizedRect.yMin);
            normalizedRect.yMax = (float)(1.0 - normalizedRect.yMax);
        }
    }

    /// <summary>
    /// Returns the screen bounds, normalised from [0,screenWidth] to [0,1] for the x axis, and [0,screenHeight] to [0,1] for the y axis
    /// In this function we assume that screenBounds is expressed in screen space coordinates.
    /// </summary>
    public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
    {
        // The result goes into a field and is returned by value, because Rect is a struct.
        NormalizeRect(GetScreenBounds(), ref _screenBoundsNormalised, screenSpace);

        return _screenBoundsNormalised;
    }

    /// <summary>
    /// Returns the object's rect in world space.
    /// At 100% scale this is 1:1 ratio for pixels:world units.
    /// 0,0 is screen center.
    /// +Y is up, +X is right.
    /// </summary>
    public Rect GetWorldSpaceRect()
    {
        // Net effect: x becomes x - screenWidth/2 and y becomes screenHeight/2 - y, while width
        // and height are unchanged. Example: on 800x600, x 100 and y 50 become -300 and 250, with
        // y the top edge.
        float screenWidth = Facades<GUILayoutFacade>.Instance.ScreenWidth;
        float screenHeight = Facades<GUILayoutFacade>.Instance.ScreenHeight;

        // This could ocur if GD tries to get the Rect in Awake
        if (screenWidth == 0 || screenHeight == 0)
        {
            // Fallback for when the layout facade has no screen size yet.
            screenWidth = UnityEngine.Screen.width;
            screenHeight = UnityEngine.Screen.height;
        }

        Rect rect = GetScreenBounds();
        rect.Set(rect.x / screenWidth, rect.y / screenHeight, rect.width / screenWidth, rect.height / screenHeight);

        Vector2 centreOffset = new Vector2(-(screenWidth / 2f), screenHeight / 2f);

        rect.x = centreOffset.x + (rect.x * screenWidth);
        rect.y = centreOffset.y - (rect.y * screenHeight);
        rect.Set(rect.x, rect.y, screenWidth * rect.width, screenHeight * rect.height);

        return rect;
    }

    /// <summary>
    /// Blends the four corner colours bilinearly for a world-space vertex position: first across x
    /// between left and right, then down y between the top and bottom results.
    /// </summary>
    internal Color FindVertexColourForPosition(Vector2 vertPos, float? height)
    {
        Color retColor = Color.white;

        Color[] screenColors = new Color[4];
        screenColors[0] = vertexColours.topLeft;
        screenColors[1] = vertexColours.topRight;
        screenColors[2] = vertexColours.bottomLeft;
        screenColors[3] = vertexColours.bottomRight;


        UInt32 screenColorsCount = (UInt32)screenColors.GetLength(0);
        if (screenColorsCount == 0)
        {
            return retColor;
        }

        Rect worldRect = GetWorldSpaceRect();

        float rectTop;
        float rectHeight; 
        if (height.HasValue)
        {
            // With an explicit height, both the top and the span are that value, so yRat = (height
            // - y) / height. Example: height 100 and y 25 give 0.75.
            rectTop = height.Value;
            rectHeight = height.Value;
        }
        else
        {
            rectTop = worldRect.y;
            rectHeight = worldRect.height;
        }
        float xRat = (vertPos.x - worldRect.x) / worldRect.width;
        // y is measured downward from the top, because world +Y is up: a vertex at the top gives 0
        // and one at the bottom gives 1.
        float yRat = (rectTop - vertPos.y) / rectHeight;

        Color topColor;
        topColor = new Color();

        Color bottomColor;
        bottomColor = new Color();
        // Ratios outside 0..1 use the edge colours and are not extrapolated. A ratio of 0.25 puts
        // the top colour a quarter of the way from top-left to top-right.
        if (xRat <= 0.0f)
        {
            topColor = screenColors[0];
            bottomColor = screenColors[2];
        }
        else if (xRat >= 1.0f)
        {
            topColor = screenColors[1];
            bottomColor = screenColors[3];
        }
        else
        {
            topColor = Color.Lerp(screenColors[0], screenColors[1], xRat);
            bottomColor = Color.Lerp(screenColors[2], screenColors[3], xRat);
        }

        Color retVal;
        retVal = new Color();
        if (yRat <= 0.0f)
        {
            retVal = topColor;
        }
        else if (yRat >= 1.0f)
        {
            retVal = bottomColor;
        }
        else
        {
            retVal = Color.Lerp(topColor, bottomColor, yRat);
        }

        return retVal;
    }

    /// <summary>
    /// Changes that arrive before initialisation are reported as handled and otherwise ignored.
    /// After that, every change dirties the cached bounds. Content changes re-run text and image
    /// detection, and visibility changes return early. Colour paths refresh the vertex colours,
    /// while other paths go to the helpers, followed by a full Refresh.
    /// </summary>
    public override bool onChange(string changePath)
    {
        if (!_initialised)
        {
            // This can happen if there is an onChange before the object is deemed fully initialised
            return true;
        }

        // Invalidate cached values
        _screenBoundsDirty = true;

        switch (changePath)
        {
            case "textid":
            case "image":
            case "packimage":
            case "pack":
            case "texturePackIndex":
                // Any of these properties can add or remove text or image content, so detection is
                // re-run; an existing helper is kept and a missing one may be created.
                _initialised = false;   // Look for text or image data again
                CheckForTextAndImage();
                break;

            case "interactive.Boolean":
            case "isVisible.Boolean":
                RefreshImageAndTextVisibility();
                return true;    // Handled
        }

        if (changePath.Contains("colour"))
        {
            RefreshVertexColors();
        }
        else
        {
            if (HasTextData())
            {
                _textData.OnChange(changePath);
            }

            if (HasImageData())
            {
                _imageData.OnChange(changePath);
            }
        }

        // Refresh calls CheckForTextAndImage again, which returns at once here because
        // initialisation has just completed.
        Refresh();

        // No need to pass messages that are handled by text / image data
        if (changePath.Contains("bounds") || changePath.Contains("anchor") || changePath.Contains("zdepth"))
        {
            // Send this message on to children
            foreach (Neuron uio in this)
            {
                if (uio.getType() == "uiobj")
                {
                    uio.onChange(getName() + "/" + changePath);
                }
            }
        }

        // Something was handled
        return true;
    }

    /// <summary>
    /// The base handler runs first. A "refreshText" message then makes the text data re-read its
    /// text id and redraw with force.
    /// </summary>
    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);

        string messageName = messageItem.getName();
        switch (messageName)
        {
            case "refreshText":
                if (HasTextData())
                {
                    _textData.OnChange("textid");
                    _textData.Refresh(true);
                }
                break;
        }
    }

    /// <summary>
    /// Ensures the helpers exist, dirties the cached bounds and redraws. The force flag is passed
    /// only to the text data.
    /// </summary>
    public void Refresh(bool force = true)
    {
        // Ensure the object is initialised
        CheckForTextAndImage();

        _screenBoundsDirty = true;

        if (HasTextData())
        {
            _textData.Refresh(force);
        }

        if (HasImageData())
        {
            _imageData.Refresh();
        }
    }

    void RefreshImageAndTextVisibility()
    {
        // A helper is drawn only when both the active flag and the visible flag are set.
        bool bDraw = active && visible;

        if (HasTextData())
        {
            _textData.active = bDraw;
        }

        if (HasImageData())
        {
            _imageData.active = bDraw;
        }
    }

    public bool HasVertexColours()
    {
        return true;
    }

    public bool HasTextData()
    {
        return _textData != null;
    }

    public bool HasImageData()
    {
        return _imageData != null;
    }

    //this is used in the editor
    public Rect GetGuiObjectBoundsInPixelSpace()
    {
        return GetWorldSpaceRect();
    }

    public static void StaticInitialise()
    {

    }

    /// <summary>
    /// Returns null when the layout facade is missing, when a screen is not given and the flow
    /// facade is missing, when the dock does not exist, or when the named node is not a GUIObject.
    /// </summary>
    public static GUIObject Find(string objectName, string screenName = null)
    {
        if (Facades<GUILayoutFacade>.Instance == null)
        {
            return null;
        }

        if (screenName == null)
        {
            if (Facades<FlowFacade>.Instance == null)
            {
                return null;
            }

            // With no screen name given, the lookup uses the flow's current location.
            screenName = Facades<FlowFacade>.Instance.CurrentLocation;
        }

        GUIScreenDock scr = Facades<GUILayoutFacade>.Instance.GetDock(screenName);
        if (scr == null)
        {
            return null;
        }

        return scr.tryGetNeuron(objectName) as GUIObject;
    }
    /// <summary>
    /// A reference that is already set counts as success and no lookup is made, so repeated calls
    /// are cheap once the object has been found.
    /// </summary>
    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string screenName = null)
    {
        if (objToAssignTo != null)
        {
            return true;
        }

        if ((objToAssignTo = GUIObject.Find(objectName, screenName)) == null)
        {
            return false;
        }

        return true;
    }
    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string objectName2, ref GUIObject objToAssignTo2, string screenName = null)
    {
        // The multi-name overloads chain with &&, so the first failed lookup stops the chain and
        // the later references are left as they were.
        return SearchAndAssign(objectName, ref objToAssignTo, screenName) && SearchAndAssign(objectName2, ref objToAssignTo2, screenName);
    }
    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string objectName2, ref GUIObject objToAssignTo2, string objectName3, ref GUIObject objToAssignTo3, string screenName = null)
    {
        return SearchAndAssign(objectName, ref objToAssignTo, objectName2, ref objToAssignTo2, screenName) && SearchAndAssign(objectName3, ref objToAssignTo3, screenName);
    }
    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string objectName2, ref GUIObject objToAssignTo2, string objectName3, ref GUIObject objToAssignTo3, string objectName4, ref GUIObject objToAssignTo4, string screenName = null)
    {
        return SearchAndAssign(objectName, ref objToAssignTo, objectName2, ref objToAssignTo2, objectName3, ref objToAssignTo3, screenName) && SearchAndAssign(objectName4, ref objToAssignTo4, screenName);
    }

    public void OnDrawGizmos(Camera guiCamera, Color gizmoColor)
    {
        GUIEd_Screen.EditorDrawStyle buttonMaskType;
        // Any mask other than Ellipse is drawn as a crossed box. The gizmo uses the
        // top-left-origin normalised rectangle, and text data draws its own gizmos on top.
        switch (_monoObject.buttonMask)
        {
            default:
            case GUIEd_Object.ButtonMask.Rectangle:
                buttonMaskType = GUIEd_Screen.EditorDrawStyle.BoxCross;
                break;
            case GUIEd_Object.ButtonMask.Ellipse:
                buttonMaskType = GUIEd_Screen.EditorDrawStyle.Ellipse;
                break;
        }

        GUIEd_Screen.DrawGizmos(guiCamera, GetNormalizedScreenRect(ScreenSpace.TLOrigin), gizmoColor, buttonMaskType, _monoObject.ellipseMaskPercent);

        if (HasTextData())
        {
            _textData.OnDrawGizmos(guiCamera);
        }
    }
    /// <summary>
    /// Uses reflection to call the editor's non-public static GameView.GetSizeOfMainGameView, so it
    /// depends on the UnityEditor assembly being loaded.
    /// </summary>
    Vector2 mainGameViewSize
    {
        get
        {
            Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
            System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
            return (Vector2)Res;
        }
    }

    // Text verts
    public int textLength
    {
        get
        {
            if (HasTextData())
            {
                return _textData.textLength;
            }
            return 0;
        }
    }

    public Rect textBounds
    {
        get
        {
            if (HasTextData())
            {
                return _textData.TextBounds;
            }
            return Rect.MinMaxRect(0, 0, 0, 0);
        }
    }

    public Vector2 GetCharacterPosition(int index)
    {
        if (HasTextData())
        {
            return _textData.GetCharacterPosition(index);
        }
        return Vector2.zero;
    }

    public int GetCharacterWidth(int index)
    {
        if (HasTextData())
        {
            return _textData.GetCharacterWidth(index);
        }
        return 0;
    }
}
