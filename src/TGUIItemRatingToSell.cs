using UnityEngine;

/// <summary>
/// Row for selling creatures for rating; the slider chooses how many of the owned count to use.
/// </summary>
public class TGUIItemRatingToSell : MonoBehaviour
{
    public GameObject ButCreate;
    public UILabel CountLab;
    public GameObject HideableObj;
    public int ID;
    public I2.Loc.Localize NameLab;
    public UILabel RatingOneLab;
    public UILabel RatingTotalLab;
    public UILabel RatingTotalOnButtonLab;
    public UISlider SliderAmount;
    public UILabel MinAmountLab;
    public UILabel MaxAmountLab;
    public int UseAmount;

    public void SetContent()
    {
        // A count of 0 means the player owns none, so the slider and its labels are hidden and
        // UseAmount becomes 0.
        int ownedCount = GE.Player.GetRankCreations(ID);

        // если особь отсутствует, то блокируем слайдер, выключаем лейблы, блокируем активацию
        if (ownedCount == 0)
        {
            UseAmount = 0;
            MaxAmountLab.gameObject.SetActive(false);
            MinAmountLab.gameObject.SetActive(false);
            SliderAmount.gameObject.SetActive(false);
        }
        // если же особь есть 
        else
        {
            // то активируем
            UseAmount = ownedCount;

            // включаем лейблы
            MaxAmountLab.gameObject.SetActive(true);
            MinAmountLab.gameObject.SetActive(true);
            SliderAmount.gameObject.SetActive(true);
            
            // выставляем максимум на чипе

            MaxAmountLab.text = ownedCount.ToString();

            // перестраиваем событие от слайдера на себя
            SliderAmount.onChange.Clear();
            SliderAmount.numberOfSteps = ownedCount;
            // Starts at the maximum, so all owned creatures are selected at first.
            SliderAmount.value = 1;

            EventDelegate.Add(SliderAmount.onChange, Refresh);
        }

        Refresh();
    }

    void Refresh()
    {
        int ownedCount = GE.Player.GetRankCreations(ID);
        if (ownedCount > 0)
        {
            // The value is rounded up and clamped, so at least one is always used; 5 owned at 0.3
            // gives ceil 1.5, which is 2.
            UseAmount = Mathf.CeilToInt(ownedCount * SliderAmount.value);
            UseAmount = Mathf.Clamp(UseAmount, 1, ownedCount);    
        }

        CountLab.text = UseAmount.ToString();

        if (UseAmount > 0)
        {
            HideableObj.SetActive(true);
            ButCreate.SetActive(false);
            int rating = GE.Formulas.CreaturesRating(ID);
            // With a rating of 4 and 3 used, the label reads "+4 x 3 = +12".
            int fullRating = UseAmount * rating;
            RatingTotalLab.text = "+" + rating + " x " + UseAmount + " = +" + fullRating;
            RatingTotalOnButtonLab.text = "+" + fullRating;
        }
        else
        {
            HideableObj.SetActive(false);
            ButCreate.SetActive(true);
        }
    }
}
