// Stand-in for the 2D Toolkit (tk2d) text mesh and font data, written for this project's build.
using System;
using System.Text;
using UnityEngine;

/// <summary>Font metrics: line height in world units and the size of one texel (wordWrapWidth is in texels).</summary>
public class tk2dFontData : MonoBehaviour
{
    public float lineHeight = 0.64f;
    public Vector2 texelSize = new Vector2(0.02f, 0.02f);
}

/// <summary>
/// Text shown with a tk2d font. Nothing is drawn: the mesh size is estimated as half the line height per
/// character, one line height per line, times scale.
/// </summary>
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] private tk2dFontData _font;
    [SerializeField] private string _text = "";
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Color _color2 = Color.white;
    [SerializeField] private TextAnchor _anchor = TextAnchor.LowerLeft;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private int _maxChars = 16;
    [SerializeField] private int _wordWrapWidth = 0;
    [SerializeField] private bool _formatting = false;
    [SerializeField] private bool _inlineStyling = false;
    [SerializeField] private float _lineSpacing = 0.0f;

    public tk2dFontData font { get { return _font; } set { _font = value; } }
    public string text { get { return _text; } set { _text = value ?? ""; } }
    public Color color { get { return _color; } set { _color = value; } }
    public Color color2 { get { return _color2; } set { _color2 = value; } }
    public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public int maxChars { get { return _maxChars; } set { _maxChars = value; } }
    public int wordWrapWidth { get { return _wordWrapWidth; } set { _wordWrapWidth = value; } }
    public bool formatting { get { return _formatting; } set { _formatting = value; } }
    public bool inlineStyling { get { return _inlineStyling; } set { _inlineStyling = value; } }
    public float LineSpacing { get { return _lineSpacing; } set { _lineSpacing = value; } }

    /// <summary>Builds the mesh from the current settings; there is no mesh to build here.</summary>
    public void Commit()
    {
    }

    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        float lineHeight = _font != null ? _font.lineHeight : 0.64f;
        float advance = lineHeight * 0.5f;
        float wrapWidth = 0.0f;
        if (_formatting && _wordWrapWidth > 0)
            wrapWidth = _wordWrapWidth * (_font != null ? _font.texelSize.x : 0.02f);

        string[] lines = VisibleText(str ?? "").Split('\n');
        int lineCount = 0;
        float width = 0.0f;
        foreach (string line in lines)
        {
            float lineWidth = line.Length * advance;
            int wrapped = 1;
            if (wrapWidth > 0.0f && lineWidth > wrapWidth)
            {
                int perLine = Math.Max(1, (int)(wrapWidth / advance));
                wrapped = (line.Length + perLine - 1) / perLine;
                lineWidth = perLine * advance;
            }
            lineCount += wrapped;
            width = Mathf.Max(width, lineWidth);
        }
        float height = lineCount * lineHeight + (lineCount - 1) * _lineSpacing;

        Vector3 size = new Vector3(width * Mathf.Abs(_scale.x), height * Mathf.Abs(_scale.y), 0.0f);
        int column = (int)_anchor % 3;
        int row = (int)_anchor / 3;
        Vector3 center = new Vector3((1 - column) * size.x / 2f, (row - 1) * size.y / 2f, 0.0f);
        return new Bounds(center, size);
    }

    // With inline styling on, colour codes (^cRGBA, ^CRRGGBBAA) take no room and ^^ shows one ^.
    private string VisibleText(string str)
    {
        if (!_inlineStyling)
            return str;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < str.Length; ++i)
        {
            if (str[i] == '^' && i + 1 < str.Length)
            {
                char code = str[i + 1];
                if (code == '^') { sb.Append('^'); i += 1; continue; }
                if (code == 'c') { i += 5; continue; }
                if (code == 'C') { i += 9; continue; }
            }
            sb.Append(str[i]);
        }
        return sb.ToString();
    }
}
