/*
 * Component holding one inspector-editable time limit in seconds.
 */
using UnityEngine;

public class DemoVersion : MonoBehaviour
{
    public int MaxTime = 1800; //1800 - 30min

    public DemoVersion()
    {
    }
}
