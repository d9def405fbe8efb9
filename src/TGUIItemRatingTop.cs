/*
 * Holds one top-rating row's labels, shine effect, player UID and rating.
 */
using UnityEngine;

public class TGUIItemRatingTop : MonoBehaviour
{
    public int Raiting;
    public UILabel NameLab;
    public UILabel PosLab;
    public UILabel RatingLab;
    public GameObject Shine;
    public string UID;
}
