using UnityEngine;

/// <summary>
/// Field holder only; it has no logic of its own, so whatever sets these references owns the
/// behaviour.
/// </summary>
public class GUIItemFriendInterPlay : MonoBehaviour
{
    public UILabel m_Place;             //Label того места, которое занимала
    public UILabel m_FriendName;        //Label имени друга
    public UILabel m_Level;             //Label с уровнем
    public GameObject m_Button;             //Кнопка, которую лочим при загрузке иконки
    public UILabel m_ButtonText;
    public Collider m_ButtonCollider;
    public int m_Index;
    public GameObject m_LockObj;        //Это обьект, котоорый будет закрывать иконку, когда будет "заливка" id по мере загрузки
    public UITweener m_PlaceTween;      //Твин, меняющий позицию обьекта, отвечающий за место. 
}
