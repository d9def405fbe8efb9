using UnityEngine;

public class TSnakeTile : MonoBehaviour 
{
	public UISprite TileSprite;

	/// <summary>
	/// Hiding deactivates the sprite object. Reset does the same.
	/// </summary>
	public void HideTile()
	{
		TileSprite.gameObject.SetActive(false);
	} // end HideTile

	public void Reset()
	{
		TileSprite.gameObject.SetActive(false);
	} // end Reset

	public void SetColor(Color color)
	{
		TileSprite.color = color;
	} // end SetColor

	public void ShowTile()
	{
		TileSprite.gameObject.SetActive(true);
	} // end ShowTile

} // end class TSnakeTile
