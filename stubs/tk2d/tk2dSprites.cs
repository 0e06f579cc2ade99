// Stand-in for the 2D Toolkit (tk2d) sprites and sprite collections, written for this project's build.
using System;
using UnityEngine;

/// <summary>One sprite of a collection: its name, its local bounds (center, size) and its texel size.</summary>
[Serializable]
public class tk2dSpriteDefinition
{
    public string name = "";
    public Vector3[] boundsData = new Vector3[] { Vector3.zero, Vector3.zero };
    public Vector2 texelSize = new Vector2(0.01f, 0.01f);
}

/// <summary>The sprite table of a collection: ids are the indexes of spriteDefinitions.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int Count { get { return spriteDefinitions == null ? 0 : spriteDefinitions.Length; } }

    public bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < Count && spriteDefinitions[id] != null;
    }

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        for (int i = 0; i < Count; ++i)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
                return i;
        }
        return defaultValue;
    }
}

public abstract class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerLeft,
        LowerCenter,
        LowerRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        UpperLeft,
        UpperCenter,
        UpperRight,
    }

    [SerializeField] private tk2dSpriteCollectionData collection;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private int _spriteId = 0;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    /// <summary>The definition of the current sprite, or null when the collection has none for it.</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return collection != null && collection.IsValidSpriteId(_spriteId) ? collection.spriteDefinitions[_spriteId] : null; }
    }

    public void SetSprite(int newSpriteId)
    {
        spriteId = newSpriteId;
    }

    /// <summary>Looks the name up in the collection; an unknown name leaves the sprite as it is.</summary>
    public bool SetSprite(string spriteName)
    {
        int id = collection != null ? collection.GetSpriteIdByName(spriteName, -1) : -1;
        if (id < 0)
        {
            Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
            return false;
        }
        SetSprite(id);
        return true;
    }

    /// <summary>Local bounds of the sprite: the definition's bounds times scale.</summary>
    public virtual Bounds GetBounds()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        if (def == null || def.boundsData == null || def.boundsData.Length < 2)
            return new Bounds(Vector3.zero, Vector3.zero);
        return new Bounds(Mul(def.boundsData[0], _scale), Abs(Mul(def.boundsData[1], _scale)));
    }

    internal static Vector3 Mul(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    internal static Vector3 Abs(Vector3 a)
    {
        return new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
    }

    /// <summary>Center of a box of the given size placed at the origin by its anchor point.</summary>
    internal static Vector3 AnchoredCenter(Anchor anchor, Vector2 size)
    {
        int column = (int)anchor % 3;
        int row = (int)anchor / 3;
        return new Vector3((1 - column) * size.x / 2f, (1 - row) * size.y / 2f, 0f);
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] private Vector2 _dimensions = new Vector2(50.0f, 50.0f);
    [SerializeField] private Anchor _anchor = Anchor.LowerLeft;

    /// <summary>Size in texels of the sprite.</summary>
    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    public Anchor anchor
    {
        get { return _anchor; }
        set { _anchor = value; }
    }

    public override Bounds GetBounds()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        Vector2 texel = def != null ? def.texelSize : new Vector2(0.01f, 0.01f);
        Vector2 size = new Vector2(_dimensions.x * texel.x * scale.x, _dimensions.y * texel.y * scale.y);
        Vector2 absSize = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y));
        return new Bounds(AnchoredCenter(_anchor, absSize), new Vector3(absSize.x, absSize.y, 0f));
    }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] private Rect _clipRect = new Rect(0, 0, 1, 1);

    /// <summary>Visible part of the sprite, in fractions of its size.</summary>
    public Rect ClipRect
    {
        get { return _clipRect; }
        set { _clipRect = value; }
    }

    public override Bounds GetBounds()
    {
        Bounds full = base.GetBounds();
        Vector3 min = full.center - full.size * 0.5f;
        Vector3 size = full.size;
        Vector3 clipMin = new Vector3(min.x + size.x * _clipRect.x, min.y + size.y * _clipRect.y, min.z);
        Vector3 clipSize = new Vector3(size.x * _clipRect.width, size.y * _clipRect.height, size.z);
        return new Bounds(clipMin + clipSize * 0.5f, clipSize);
    }
}

/// <summary>Makes a sprite from a texture at runtime; the texture is held, nothing is drawn.</summary>
public class tk2dSpriteFromTexture : MonoBehaviour
{
}

/// <summary>Merges child sprites into one mesh for drawing; nothing is drawn here, so Build has no mesh to make.</summary>
public class tk2dStaticSpriteBatcher : MonoBehaviour
{
    public void Build()
    {
    }
}
