/*
 * Stacks its buttons along growthDirection with margin spacing and parents them to
 * anchorTransform. It then moves that transform so the group sits at anchorPoint, with UIDirection
 * computing both positions. The layout is built on enable and rebuilt in Update once any button is
 * deactivated.
 */
using System.Linq;
using UnityEngine;
using RC.UI;

public class UIStackPanel : MonoBehaviour
{
    [SerializeField] BaseButton[] buttons;
    [SerializeField] float margin;
    [SerializeField] UIGrowthDirection growthDirection;
    [SerializeField] tk2dBaseSprite.Anchor anchorPoint = tk2dBaseSprite.Anchor.UpperLeft;
    [SerializeField] Transform anchorTransform;

    void BuildPanel()
    {
        var positions = UIDirection.CalculateChildrenPositions(buttons, growthDirection, margin);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.parent = anchorTransform;
            buttons[i].transform.localPosition = positions[i];
        }

        anchorTransform.localPosition = UIDirection.CalculateAnchorPosition(buttons, growthDirection, anchorPoint, margin);
    }

    void OnEnable()
    {
        BuildPanel();
    }

    void OnDisable()
    {
    }

    void Update()
    {
        // If any button is inactive, every inactive button is dropped from the array for good
        // before the rebuild. A button dropped this way is not laid out again if it is later
        // reactivated.
        bool rearrange = true;
        foreach (var btn in buttons)
        {
            rearrange &= btn.gameObject.activeSelf;
            if (!rearrange) break;
        }
        if (!rearrange)
        {
            buttons = buttons.Where(b => b.gameObject.activeSelf).ToArray();
            BuildPanel();
        }
    }
}
