/*
 * Turns a drag on the panel into a snake turn. A press records the pointer position; Update fires
 * once the pointer is more than MinVecLength pixels away, without waiting for release. The larger
 * axis of the drag chooses the direction, which goes to Move, and the page's move cooldown is
 * reset.
 */
using System;
using UnityEngine;

public class TSnakeMovedPanel : MonoBehaviour 
{
	private Vector2 PointDown;
	private Vector2 PointUp;
	public bool Pressed = false;
	public int MinVecLength = 20;

	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			PointDown = Input.mousePosition;				
			Pressed = true;
		}
	}

	void Update()
	{
		if (Pressed)
		{
			Vector2 TempPos = Input.mousePosition;
			if (Vector2.Distance(TempPos, PointDown) > MinVecLength)
			{
				PointUp = TempPos;
				// Clearing Pressed limits each press to one turn.
				Pressed = false;
				ProcessMove();
			}
		}
	} // end Update

	public void ProcessMove()
	{
		Vector2 dir = PointUp - PointDown;
		// determine if the swipe was mostly horizontal or mostly vertical
		SnakeDirections SnD = SnakeDirections.None;
		// When both axes are equal the drag counts as vertical.
		if (Math.Abs(dir.x) > Math.Abs(dir.y))
		{
			if (dir.x > 0)
			{
				SnD = SnakeDirections.Right;
			}
			else
			{
				SnD = SnakeDirections.Left;
			}
		}
		else
		{
			if (dir.y > 0)
			{
				SnD = SnakeDirections.Up;
			}
			else
			{
				SnD = SnakeDirections.Down;
			}
		}
		if (SnD != SnakeDirections.None)
		{
			GE.GameSnake.Move(SnD);
			GE.GUI.PageGameSnake.fCooldownTime = 0;
		}
	}
} // end class TSnakeMovedPanel
