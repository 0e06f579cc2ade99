using UnityEngine;

/// <summary>
/// Draws a tk2d text twice, with a shadow copy offset behind it, and loads it from TextPresets by
/// key.
/// </summary>
public class ShadowTextMesh : MonoBehaviour
{
  [SerializeField]
  private tk2dTextMesh mainMesh;
  [SerializeField]
  private tk2dTextMesh shadowMesh;
  /// <summary>
  /// Флаг необходимости вызова локализацияя, false в трех случаях: если тексмеш является частью labels.prefab, или если
  /// тексмеш используется в коде, которому текст передается с разметкой в виде тегов и он не будет отображаться корректно после
  /// локализации. Например,SkillsMetterController.cs, или блоки текста, в которых цвет выделения меняется в процесее игры, например,
  /// в SkillSliderController.cs, SkillTextController.cs
  /// </summary>
  [SerializeField]
  public bool needToTranslate = true;
  /// <summary>
  /// Ключ, по которому загружается перевод из TextPresets, используется только в том случае, если needToTranslate = true;
  /// </summary>
  [SerializeField]
  public string keyValue;

  public string text
  {
    get
    {
      return mainMesh.text;
    }
  }

  private Transform shadowMeshtransform;

  public Transform ShadowMeshtransform
  {
    get
    {
      if( shadowMeshtransform == null )
      {
        if( shadowMesh == null )
        {
          instanceMesh();
        }
        shadowMeshtransform = shadowMesh.transform;
      }

      return shadowMeshtransform;
    }
    set
    {
      shadowMeshtransform = value;
    }
  }
  /// <summary>
  /// Основная метка
  /// </summary>
  /// <value>The main mesh.</value>
  public tk2dTextMesh MainMesh
  {
    get
    {
      return mainMesh;
    }
  }
  /// <summary>
  /// Метка - тень
  /// </summary>
  /// <value>The shadow mesh.</value>
  public tk2dTextMesh ShadowMesh
  {
    get
    {
      if( shadowMesh == null )
      {
        instanceMesh();
      }
      return shadowMesh;
    }
  }




  [SerializeField]
  private Color shadowColor = ColorPresets.TEXT_SHADOW_COLOR;
  [SerializeField]
  private Vector3 shadowPosition = SHADOW_POSITION;

  /// <summary>
  /// Down-left by 0.04 units and 0.01 deeper, so the shadow renders behind the main text.
  /// </summary>
  private static readonly Vector3 SHADOW_POSITION = new Vector3( -.04f, -.04f, 0.01f );
  #region Unity building functions
  void Awake()
  {
    if( shadowMesh == null )
    {
      instanceMesh();
    }
    LocalizeTextMesh( keyValue );
    setText( mainMesh.text );
  }

  void OnEnable()
  {
    LocalizeTextMesh( keyValue );
    setText( mainMesh.text );
  }
  #endregion

  private void ChangedLanguage( LanguageCode code )
  {
    LocalizeTextMesh( keyValue );
  }

  public void LocalizeTextMesh( string _keyValue )
  {
    if( needToTranslate )
    {
      // With needToTranslate set, an empty key only logs an error, and the current text is kept.
      if( _keyValue == null || _keyValue == string.Empty )
      {
        Debug.LogError( "ShadowTextMesh.LocalizeTextMesh : Please set the KeyValue that should be used for this TextMesh (" + this.name + ")" );
      }
      else
      {
        mainMesh.text = TextPresets.Get( _keyValue );
      }
      
    }
    // Runs even when translation is off, so the shadow copies the main text.
    setText( mainMesh.text );
  }
  /// <summary>
  /// отрисовывает текст на двух метках
  /// </summary>
  public void creatShadow()
  {
    setText( mainMesh.text );
  }
  /// <summary>
  /// Sets the text.
  /// </summary>
  /// <param name="str">Text</param>
  public void setText( string str )
  {
    // Commit is called only when the text changes, which avoids rebuilding the mesh each time.
    if( !str.Equals( mainMesh.text ) )
    {
      mainMesh.text = str;
      mainMesh.Commit();
    }
    if( shadowMesh != null && !str.Equals( shadowMesh.text ) )
    {
      shadowMesh.text = str;
      shadowMesh.Commit();
    }
  }
  /// <summary>
  /// Sets the text.
  /// </summary>
  /// <param name="str">Text</param>
  /// <param name="textColor">Text color</param>
  public void setText( string str, Color textColor )
  {
    setText( str );
    // Only the main mesh is recoloured; the shadow keeps shadowColor.
    mainMesh.color = textColor;
    mainMesh.Commit();
  }
  /// <summary>
  /// Иногда вызов setText by string не подходит(
  /// </summary>
  /// <param name="obj">Text</param>
  public void setText( object obj )
  {
    setText( obj.ToString() );
  }
  /// <returns>The text lenght.</returns>
  public float getTextLenght()
  {
    return calculateWidthOfBloc();
  }
  #region private methods
  private void instanceMesh()
  {
    // Reuses a direct child named "shadow" before creating a new one.
    shadowMesh = findShadowMesh();
    if( shadowMesh == null )
    {
      GameObject shadow = new GameObject( "shadow" );
      shadowMesh = shadow.AddComponent<tk2dTextMesh>();
    }
    cloneProperties();
  }

  private tk2dTextMesh findShadowMesh()
  {
    foreach( Transform child in transform )
    {
      if( child.name.Equals( "shadow" ) )
      {
        return child.GetComponent<tk2dTextMesh>();
      }
    }
    return null;
  }

  private void cloneProperties()
  {
    shadowMesh.gameObject.SetActive( mainMesh.gameObject.activeSelf );

    
    // The shadow is parented under the main mesh so it follows its position; the offset is local.
    ShadowMeshtransform.parent = mainMesh.transform;
    ShadowMeshtransform.localPosition = shadowPosition;
    ShadowMeshtransform.localScale = Vector3.one;
    ShadowMeshtransform.rotation = mainMesh.transform.rotation;

    shadowMesh.gameObject.layer = mainMesh.gameObject.layer;

    shadowMesh.color = shadowColor;
    shadowMesh.font = mainMesh.font;
    shadowMesh.maxChars = mainMesh.maxChars;
    shadowMesh.anchor = mainMesh.anchor;
    shadowMesh.scale = mainMesh.scale;
    shadowMesh.wordWrapWidth = mainMesh.wordWrapWidth;
    shadowMesh.formatting = mainMesh.formatting;
    shadowMesh.LineSpacing = mainMesh.LineSpacing;
    shadowMesh.inlineStyling = mainMesh.inlineStyling;
    useTextMeshConfigurator();
  }

  private void useTextMeshConfigurator()
  {
    TextMeshConfigurator configurator = this.gameObject.GetComponent<TextMeshConfigurator>();
    if( configurator != null )
    {
      // textSize is taken as a percentage. For example 120 gives a scale of 1.2, which overrides
      // the scale copied from the main mesh.
      float value = ( int )configurator.textSize / 100.0f;
      shadowMesh.scale = new Vector3( value, value, value );
    }
  }

  /// <summary>
  /// Определение длины блока.
  /// </summary>
  /// <returns>The width of bloc.</returns>
  private float calculateWidthOfBloc()
  {
    float widthOfBlock = mainMesh.GetEstimatedMeshBoundsForString( mainMesh.text ).size.x * mainMesh.scale.x;

    // The scale multiplication cancels out, so this returns the unscaled bounds width.
    return widthOfBlock / mainMesh.scale.x;
  }
  #endregion

}
