/*
 * Holds the settings of one font together with lookup tables for its glyphs and texture pages, in
 * a container that can be emptied and reused. Each scalar setting is null when it has not been
 * filled in, because the constructor and ClearCashedData both reset every one of them to null. The
 * constructor has to create both dictionaries before it calls ClearCashedData, since that method
 * also empties them.
 */
using System.Collections.Generic;
using UnityEngine;

internal class GUIFontCashedData
{
    internal string _fontName = null;
    internal string _fontCharset = null;
    /// <summary>
    /// Typed as object so a missing value can stay null, whatever type is stored in it later.
    /// </summary>
    internal object _fontSize = null;
    internal object _fontBold = null;
    internal object _fontItalic = null;
    internal object _fontUnicode = null;
    internal object _fontStretchH = null;
    internal object _fontSmooth = null;
    internal object _fontOutline = null;
    internal object _fontLineHeight = null;
    internal object _fontBase = null;
    internal object _fontScaleW = null;
    internal object _fontScaleH = null;
    internal object _fontPacked = null;
    internal object _fontPages = null;
    internal object _fontAlphaChnl = null;
    internal object _fontRedChnl = null;
    internal object _fontGreenChnl = null;
    internal object _fontBlueChnl = null;
    internal object _fontCharCount = null;
    internal object _fontDistance = null;

    /// <summary>
    /// Glyph records keyed by a short character code.
    /// </summary>
    internal Dictionary<short, GUIFontChar> _charDictionary;
    /// <summary>
    /// Page textures keyed by a byte page index.
    /// </summary>
    internal Dictionary<byte, Texture> _pageDictionary;
    
    internal GUIFontCashedData()
    {
        _charDictionary = new Dictionary<short, GUIFontChar>();
        _pageDictionary = new Dictionary<byte, Texture>();
        // Must run after the dictionaries are created: ClearCashedData calls Clear on both, and on
        // a null field that throws a NullReferenceException.
        ClearCashedData();
    }

    /// <summary>
    /// Resets every setting to null and empties both tables, so the container can be filled again
    /// for another font.
    /// </summary>
    internal void ClearCashedData()
    {
        _fontName = null;
        _fontCharset = null;
        _fontSize = null;
        _fontBold = null;
        _fontItalic = null;
        _fontUnicode = null;
        _fontStretchH = null;
        _fontSmooth = null;
        _fontOutline = null;
        _fontLineHeight = null;
        _fontBase = null;
        _fontScaleW = null;
        _fontScaleH = null;
        _fontPacked = null;
        _fontPages = null;
        _fontAlphaChnl = null;
        _fontRedChnl = null;
        _fontGreenChnl = null;
        _fontBlueChnl = null;
        _fontCharCount = null;
        _fontDistance = null;

        // clear all dictionaries
        _charDictionary.Clear();
        _pageDictionary.Clear();
    }
}
