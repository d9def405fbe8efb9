/*
 * Two integer tags that CellColliderOnClick reads as cell coordinates.
 */
using UnityEngine;

public class TTag2Int : MonoBehaviour
{
    public int TagInt1, TagInt2;
}
