// Stand-in for TextMesh Pro (namespace TMPro); only what the game calls. Text, colour, font, sizes and auto-sizing are
// kept as state, nothing is drawn. textInfo describes the current text with rich-text tags taken out (a <sprite> tag is
// one character, <br> a line break), laid out monospace from the rect's top left: each character fontSize / 2 wide, each
// line fontSize * (1 + lineSpacing / 100) high, wrapping at the rect's width. It is rebuilt when the text or layout
// settings change (or on ForceMeshUpdate); characters past maxVisibleCharacters, and white space, are not visible.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public class TMP_FontAsset : ScriptableObject
	{
		public Material material;
	}

	public struct TMP_CharacterInfo
	{
		public char character;
		/// <summary>Where the character is in the text, tags included.</summary>
		public int index;
		public int lineNumber;
		public bool isVisible;
		public Vector3 bottomRight;
	}

	public class TMP_TextInfo
	{
		public int characterCount;
		public int lineCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex Tag = new Regex(@"\G<(#[0-9a-fA-F]{3,8}|/?[a-zA-Z-]+(=[^<>]*)?( [^<>]*)?)>");

		[SerializeField] string m_text = "";
		[SerializeField] TMP_FontAsset m_fontAsset;
		[SerializeField] Material m_sharedMaterial;
		[SerializeField] float m_fontSize = 36f, m_lineSpacing;
		[SerializeField] int m_maxVisibleCharacters = 99999;
		[NonSerialized] TMP_TextInfo _textInfo;

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; _textInfo = null; } }
		/// <summary>Setting the font also takes up its material.</summary>
		public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; m_sharedMaterial = value != null ? value.material : null; } }
		public Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; _textInfo = null; } }
		public float fontSizeMin { get; set; } = 18f;
		public float fontSizeMax { get; set; } = 72f;
		public bool enableAutoSizing { get; set; }
		public float lineSpacing { get { return m_lineSpacing; } set { m_lineSpacing = value; _textInfo = null; } }
		public TextAlignmentOptions alignment { get; set; }
		public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; _textInfo = null; } }
		public TMP_TextInfo textInfo { get { return _textInfo ?? (_textInfo = Layout()); } }

		public void ForceMeshUpdate() { _textInfo = Layout(); }

		TMP_TextInfo Layout()
		{
			var chars = new List<TMP_CharacterInfo>();
			Rect rect = rectTransform != null ? rectTransform.rect : default;
			float w = fontSize / 2f, h = fontSize * (1f + lineSpacing / 100f);
			int line = 0, column = 0;
			for (int i = 0; i < m_text.Length; i++)
			{
				char c = m_text[i];
				int at = i;
				Match tag = m_text[i] == '<' ? Tag.Match(m_text, i) : Match.Empty;
				if (tag.Success)
				{
					i += tag.Length - 1;
					if (tag.Value.StartsWith("<br")) c = '\n';
					else if (tag.Value.StartsWith("<sprite")) c = '\uFFFC';
					else continue;
				}
				if (c != '\n' && column > 0 && rect.width > 0f && (column + 1) * w > rect.width) { line++; column = 0; }
				chars.Add(new TMP_CharacterInfo
				{
					character = c, index = at, lineNumber = line, isVisible = !char.IsWhiteSpace(c) && chars.Count < maxVisibleCharacters,
					bottomRight = new Vector3(rect.xMin + (column + 1) * w, rect.yMax - (line + 1) * h)
				});
				if (c == '\n') { line++; column = 0; }
				else column++;
			}
			return new TMP_TextInfo { characterCount = chars.Count, lineCount = chars.Count > 0 ? line + 1 : 0, characterInfo = chars.ToArray() };
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
}
