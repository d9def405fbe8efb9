/*
 * Component attaching one string tag to a GameObject.
 */
using UnityEngine;

public class TagStr : MonoBehaviour
{
    public string Tag;
}
