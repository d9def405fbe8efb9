/*
 * Holds an icon sprite and text label for a list item.
 */
using UnityEngine;

public class GUIItemWithIconAndText : MonoBehaviour
{
    public UISprite m_Icon;
    public UILabel m_Text;
}
