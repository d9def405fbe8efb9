/*
 * Component attaching one integer tag to a GameObject.
 */
using UnityEngine;

public class TTagInt : MonoBehaviour 
{
    public int TagInt;
}
