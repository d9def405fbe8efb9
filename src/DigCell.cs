/*
 * Holds a button, icon, count label and grid position for one cell.
 */
using UnityEngine;

public class DigCell : MonoBehaviour
{
	public GameObject m_Button;
	public UISprite m_Icon;
	public UILabel m_CountText;
	public int m_PosX;
	public int m_PosY;
}
