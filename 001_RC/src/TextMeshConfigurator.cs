/*
 * Applies scale and color presets chosen in the inspector to a sibling tk2dTextMesh, in the editor
 * as well as at runtime. Each setting has a cache of the last applied value. Awake and every
 * Update compare each field with its cache and apply it only on change, so an inspector edit takes
 * effect on the next frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextMeshConfigurator : MonoBehaviour { 

    /// <summary>
    /// Values are percentages of the base scale; Per0 is 1, not 0, so the smallest option scales to
    /// 0.01 rather than zero.
    /// </summary>
    public enum TextSize {
        None = 0,
        Per00 = 100,
        Per95 = 95,
        Per90 = 90,
        Per85 = 85,
        Per80 = 80,
        Per75 = 75,
        Per70 = 70,
        Per65 = 65,
        Per60 = 60,
        Per55 = 55,
        Per50 = 50,
        Per45 = 45,
        Per40 = 40,
        Per35 = 35,
        Per30 = 30,
        Per25 = 25,
        Per20 = 20,
        Per15 = 15,
        Per10 = 10,
        Per05 = 5,
        Per0 = 1,

        Per110 = 110,
        Per120 = 120,
        Per130 = 130
    }

    public enum TextColor {
        None,
        White,
        Blue,
        Gold,
        LightBlue
    }

    public enum TextFormat {
        None,
        Num,
        Str,
        Mix
    }

    public const int MAX_CHARS = 160;

    TextFormat textFormatCache = TextFormat.None;
    [SerializeField]
    public TextFormat textFormat = TextFormat.None;

    TextColor textColorCache = TextColor.None;
    [SerializeField]
    public TextColor textColor = TextColor.None;

    TextSize textSizeCache = TextSize.None;
    [SerializeField]
    public TextSize textSize = TextSize.None;

    tk2dTextMesh textMeshCache = null;
    tk2dTextMesh textMesh {
        get {
            // Looks the component up lazily, and logs a warning and returns null when it is
            // absent.
            if (textMeshCache == null)
                textMeshCache = gameObject.GetComponent<tk2dTextMesh>();

            if (textMeshCache == null)
                Debug.LogWarning("TextMeshConfigurator.textMesh : tk2dTextMesh on GameObject (" + gameObject.name + ") not founded.");

            return textMeshCache;
        }

        set { 
            if(textMeshCache == null)
                return;

            textMeshCache = value;
        }
    }

    void Awake() {       
        // Raises maxChars to at least MAX_CHARS and never lowers a larger value.
        textMesh.maxChars = textMesh.maxChars > MAX_CHARS ? textMesh.maxChars : MAX_CHARS;

        textSizeInit();
        textColorInit();
    }

    private void Update() {
        textSizeInit();
        textColorInit();
    }

    void textSizeInit() {
        if (textSizeCache == textSize)
            return;

        textSizeCache = textSize;

        if (textSizeCache == TextSize.None)
            return;

        // For example, Per85 gives 0.85 on all three axes.
        float size = (int)textSizeCache / 100f;
        textMesh.scale = new Vector3(size, size, size);
    }

    void textColorInit() {
        if (textColorCache == textColor)
            return;

        textColorCache = textColor;

        // Caches start at None, so a field left at None never changes the mesh.
        if (textColorCache == TextColor.None)
            return;

        Color col = Color.white;
        switch (textColor) {           
            case TextColor.Blue:
                col = ColorPresets.DARK_BLUE;
                break;

            case TextColor.Gold:
                col = ColorPresets.GOLD;
                break;

            case TextColor.LightBlue:
                col = ColorPresets.LIGHT_BLUE;
                break;
        }
        if (col != Color.white)
            textMesh.color = col;
    }
}
