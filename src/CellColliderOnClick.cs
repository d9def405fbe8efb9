/*
 * On click, reads cell coordinates from the parent's TTag2Int and hands them to
 * TGameplay.CellClick.
 */
using UnityEngine;

public class CellColliderOnClick : MonoBehaviour
{
    public CellColliderOnClick()
    {
    }

    protected virtual void OnClick()
    {
        TTag2Int Tag = gameObject.transform.parent.GetComponent<TTag2Int>();

        Vector2Int CellID = new Vector2Int(Tag.TagInt1, Tag.TagInt2);

        GE.Gameplay.CellClick(CellID);
    }
}
