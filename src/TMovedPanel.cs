/*
 * Turns a press-and-release swipe into a 2048 move along its dominant axis.
 */
using UnityEngine;

public class TMovedPanel : MonoBehaviour
{
    #region Fields
    Vector2 PointDown;
    Vector2 PointUp;
    public int MinVecLength = 10;
    #endregion


    #region Private methods
   
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            PointDown = Input.mousePosition;
        }
        else
        {
            PointUp = Input.mousePosition;
           // A release during a multi-touch is ignored as a swipe.
           if (Input.touchCount > 1) return;
           ProcessMove();
        }        
    }

    /// <summary>
    /// Swipes shorter than MinVecLength pixels are ignored. For example, a press at (100,100) and a
    /// release at (160,120) give (60,20), which is longer than 10 and mostly horizontal, so the
    /// move is Right. Screen y grows upward, so positive y means Up.
    /// </summary>
    public void ProcessMove()
    {
        Vector2 Vec = (PointUp - PointDown);
        if (Vec.magnitude < MinVecLength) return;
        var Dir = Dir2048.None;
        if (Mathf.Abs(Vec.x) > Mathf.Abs(Vec.y))
        {
            if (Vec.x > 0) Dir = Dir2048.Right;
            else Dir = Dir2048.Left;
        }
        else
        {
            if (Vec.y > 0) Dir = Dir2048.Up;
            else Dir = Dir2048.Down;
        }
        if (Dir != Dir2048.None)GE.Game2048.Move(Dir);
    }
    #endregion
}
