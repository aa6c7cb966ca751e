using System.Collections.Generic;
using DeepThought;
using UnityEngine;

// A bitmap font of the layout (a "GUIFont" node under GUILayoutFacade's "fonts", named after its font pack). It reads
// the BMFont text description of the pack's current font set and keeps its glyphs; nothing draws them, and a missing
// description leaves a font without glyphs.
public class GUIFont : NeuronEx
{
	#region Constants
	private const string FONT_NAME_PROPERTY = "font";
	#endregion

	#region Private Variables
	private static FontPack[] _fontPacks = new FontPack[0];
	private static int _fontSetIndex = -1;

	private GUIFontCashedData _cashedData = new GUIFontCashedData();
	private TextAsset _fontAsset = null;
	#endregion

	#region Constructors
	public GUIFont(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
	}
	#endregion

	#region Properties
	// The font pack's name: the child "font", else the node's name.
	public string _pFontName
	{
		get
		{
			string fontName = getText(FONT_NAME_PROPERTY);
			return string.IsNullOrEmpty(fontName) ? getName() : fontName;
		}
	}
	#endregion

	#region Public Methods
	// The font packs of the game and the font set to use (-1: the first).
	public static void StaticInitialise(int fontSetIndex, FontPack[] fontPacks)
	{
		_fontSetIndex = fontSetIndex;
		// A null list becomes empty so FindFontAsset can loop without a check.
		_fontPacks = fontPacks ?? new FontPack[0];
	}

	public void LoadAndInitialise()
	{
		Initialise();
	}

	// Looks up the description of the current font set and reads its glyphs again (after the localisation, and so the
	// font set, changed).
	public void Initialise()
	{
		_fontAsset = FindFontAsset();
		// Cleared before the lookup result is checked, so a font whose description vanished keeps
		// no glyphs from the last set.
		_cashedData.ClearCashedData();
		if (_fontAsset == null)
		{
			Debug.LogWarning("GUIFont::Initialise - no font description for '" + _pFontName + "', it has no glyphs");
			return;
		}
		foreach (string line in _fontAsset.text.Split('\n'))
		{
			// Trim drops the '\r' left by CRLF files after splitting on '\n'.
			ReadLine(line.Trim());
		}
	}
	#endregion

	#region Private Methods
	private TextAsset FindFontAsset()
	{
		string fontName = _pFontName;
		foreach (FontPack pack in _fontPacks)
		{
			if (pack == null || pack.name != fontName || pack.fontsets == null || pack.fontsets.Length == 0)
			{
				continue;
			}
			// -1 clamps to the first set and an index past the end to the last. For example, index
			// 5 with three sets gives set 2.
			int index = Mathf.Clamp(_fontSetIndex, 0, pack.fontsets.Length - 1);
			if (pack.fontsets[index] != null && pack.fontsets[index].font != null)
			{
				return pack.fontsets[index].font;
			}
		}
		// Used when no pack of this name exists or the chosen set has no font. The other sets of
		// the pack are not tried.
		return Resources.Load(fontName) as TextAsset;
	}

	// One line of a BMFont text file: info, common, page or char.
	private void ReadLine(string line)
	{
		int space = line.IndexOf(' ');
		// Empty lines and a bare tag with no values are skipped.
		if (space < 0)
		{
			return;
		}
		string tag = line.Substring(0, space);
		Dictionary<string, string> values = ReadValues(line.Substring(space + 1));
		switch (tag)
		{
			case "info":
				_cashedData._fontName = Get(values, "face");
				_cashedData._fontCharset = Get(values, "charset");
				_cashedData._fontSize = Get(values, "size");
				_cashedData._fontBold = Get(values, "bold");
				_cashedData._fontItalic = Get(values, "italic");
				_cashedData._fontUnicode = Get(values, "unicode");
				_cashedData._fontStretchH = Get(values, "stretchH");
				_cashedData._fontSmooth = Get(values, "smooth");
				_cashedData._fontOutline = Get(values, "outline");
				break;

			case "common":
				_cashedData._fontLineHeight = Get(values, "lineHeight");
				_cashedData._fontBase = Get(values, "base");
				_cashedData._fontScaleW = Get(values, "scaleW");
				_cashedData._fontScaleH = Get(values, "scaleH");
				_cashedData._fontPages = Get(values, "pages");
				_cashedData._fontPacked = Get(values, "packed");
				_cashedData._fontAlphaChnl = Get(values, "alphaChnl");
				_cashedData._fontRedChnl = Get(values, "redChnl");
				_cashedData._fontGreenChnl = Get(values, "greenChnl");
				_cashedData._fontBlueChnl = Get(values, "blueChnl");
				break;

			case "chars":
				_cashedData._fontCharCount = Get(values, "count");
				break;

			case "char":
				GUIFontChar glyph = new GUIFontChar();
				glyph.id = (short)GetInt(values, "id");
				glyph.x = GetInt(values, "x");
				glyph.y = GetInt(values, "y");
				glyph.width = GetInt(values, "width");
				glyph.height = GetInt(values, "height");
				glyph.xoffset = GetInt(values, "xoffset");
				glyph.yoffset = GetInt(values, "yoffset");
				glyph.xadvance = GetInt(values, "xadvance");
				glyph.page = (byte)GetInt(values, "page");
				// A repeated id replaces the earlier glyph.
				_cashedData._charDictionary[glyph.id] = glyph;
				break;
		}
	}

	// key=value pairs; quoted values may hold spaces.
	private static Dictionary<string, string> ReadValues(string text)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		int i = 0;
		while (i < text.Length)
		{
			int equals = text.IndexOf('=', i);
			if (equals < 0)
			{
				break;
			}
			// The key is trimmed, so extra spaces between pairs are tolerated.
			string key = text.Substring(i, equals - i).Trim();
			int start = equals + 1;
			int end;
			if (start < text.Length && text[start] == '"')
			{
				end = text.IndexOf('"', start + 1);
				// An unclosed quote takes the rest of the line as the value.
				end = end < 0 ? text.Length : end;
				values[key] = text.Substring(start + 1, end - start - 1);
				end++;
			}
			else
			{
				end = text.IndexOf(' ', start);
				end = end < 0 ? text.Length : end;
				values[key] = text.Substring(start, end - start);
			}
			i = end + 1;
		}
		return values;
	}

	private static string Get(Dictionary<string, string> values, string key)
	{
		string value;
		return values.TryGetValue(key, out value) ? value : null;
	}

	private static int GetInt(Dictionary<string, string> values, string key)
	{
		int number;
		// A missing or non-numeric value reads as 0.
		return int.TryParse(Get(values, key), out number) ? number : 0;
	}
	#endregion
}
