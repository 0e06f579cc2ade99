/*
 * Lays out one leaderboard row made of three text meshes. The position label and the name sit
 * flush left, and the value sits flush right at the row's width. SetText fills the texts and then
 * recomputes their x positions. If the name would overlap the value, the name is cut with an
 * ellipsis by the overlap. Each setter returns the row so calls can be chained, and SetPosition
 * also activates the row and places it downward by the given offset.
 */
using UnityEngine;

public class LeaderboardLine : MonoBehaviour
{
    [SerializeField]
    tk2dTextMesh positionText;
    [SerializeField]
    tk2dTextMesh nameText;
    [SerializeField]
    tk2dTextMesh valueText;
    [SerializeField]
    float width = 6;
    [SerializeField]
    float spaceBetween = .1f;

    /// <summary>
    /// These anchors make the x positions set in updatePosition act as left edges for the position
    /// and name texts and as the right edge for the value text.
    /// </summary>
    void Start()
    {
        positionText.anchor = TextAnchor.LowerLeft;
        nameText.anchor = TextAnchor.LowerLeft;
        valueText.anchor = TextAnchor.LowerRight;
    }

    public LeaderboardLine SetColor(Color color)
    {
        positionText.color = color;
        nameText.color = color;
        valueText.color = color;
        return this;
    }

    public LeaderboardLine SetText(int position, string name, string value)
    {
        positionText.text = position+".";
        nameText.text = name;
        valueText.text = value;

        updatePosition();

        return this;
    }

    public LeaderboardLine SetPosition(float offset)
    {
        gameObject.SetActive(true);

        transform.localPosition = Vector3.down * offset;

        return this;
    }

    /// <summary>
    /// Example: width 6, spaceBetween .1, position text .4 wide, name 4 wide, value 2 wide. The
    /// name starts at .5 and ends at 4.5, and the value's left edge is 6 - 2 = 4, so an overlap of
    /// .5 is passed to the ellipsis routine.
    /// </summary>
    void updatePosition()
    {
        Vector3 localPos;
        float offsetX = 0;
        float maxX = width;

        float posW = positionText.GetEstimatedMeshBoundsForString(positionText.text).size.x;
        localPos = positionText.transform.localPosition;
        localPos.x = offsetX;
        positionText.transform.localPosition = localPos;
        offsetX += spaceBetween + posW;

        float nameW = nameText.GetEstimatedMeshBoundsForString(nameText.text).size.x;
        localPos = nameText.transform.localPosition;
        localPos.x = offsetX;
        nameText.transform.localPosition = localPos;
        offsetX += nameW;

        localPos = valueText.transform.localPosition;
        localPos.x = maxX;
        valueText.transform.localPosition = localPos;
        maxX -= valueText.GetEstimatedMeshBoundsForString(valueText.text).size.x;
        
        // A negative value here means the name runs past the value's left edge. Its magnitude is
        // the width to remove.
        float notUsedName = maxX - offsetX;
        if(notUsedName < 0)
            RC2.RC2Utill.SetTextAndPastEllipsis(nameText, -notUsedName, nameText.text);
    }

    /// <summary>
    /// In the editor, draws two one-unit vertical lines at local x 0 and x width, marking the row
    /// bounds that updatePosition uses.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 pos = transform.position;
        pos.y += .5f;

        Vector3 left = pos + Vector3.down;

        Vector3 offset = Vector3.right * width;

        Gizmos.DrawLine(pos, left);
        Gizmos.DrawLine(pos+offset, left+offset);
    }
}
