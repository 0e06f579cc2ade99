using UnityEngine;

/// <summary>
/// Screen laid over a menu whose network content is unavailable. One instance sits in the scene;
/// the menus drive it through the static methods.
/// </summary>
public class UnavailableScreen : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh titleText;
    [SerializeField]
    private tk2dTextMesh messageText;

    private static UnavailableScreen instance;
    private static MonoBehaviour owner;
    private static string titleKey;
    private static string messageKey;

    private void Awake()
    {
        instance = this;
        updateText();
        gameObject.SetActive(owner != null);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Shows the screen over the given menu.
    /// </summary>
    public static void Open(MonoBehaviour menu)
    {
        owner = menu;
        if (instance != null)
        {
            instance.updateText();
            instance.gameObject.SetActive(true);
        }
    }

    public static void Close()
    {
        owner = null;
        if (instance != null)
        {
            instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the title and the message by their localisation keys.
    /// </summary>
    public static void FillText(string titleKey, string messageKey)
    {
        UnavailableScreen.titleKey = titleKey;
        UnavailableScreen.messageKey = messageKey;
        if (instance != null)
        {
            instance.updateText();
        }
    }

    private void updateText()
    {
        if (titleText != null && titleKey != null)
        {
            titleText.text = TextPresets.Get(titleKey);
        }
        if (messageText != null && messageKey != null)
        {
            messageText.text = TextPresets.Get(messageKey);
        }
    }
}
