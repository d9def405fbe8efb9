// Stand-in for NcUvAnimation, the UV-scrolling script of the effects package on the charge beam:
// the field the game's scripts set; it animates nothing.
using UnityEngine;

public class NcUvAnimation : MonoBehaviour
{
    public float m_fOffsetY;
}
