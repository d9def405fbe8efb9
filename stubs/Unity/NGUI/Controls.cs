// Stand-in for NGUI's controls: toggles, progress bars, sliders, scroll bars, inputs and popup
// lists hold a value and run their onChange delegates when it changes, as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mIsActive;

    public bool value { get { return mIsActive; } set { Set(value); } }

    /// <summary>A change runs onChange.</summary>
    public void Set(bool state)
    {
        if (mIsActive == state) return;
        mIsActive = state;
        EventDelegate.Execute(onChange);
    }

    void OnClick() { if (enabled) value = !value; }
}

public class UIProgressBar : UIWidget
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int numberOfSteps;
    [SerializeField] float mValue = 1f;

    /// <summary>Clamped to 0..1, and to the steps when there are steps; a change runs onChange.</summary>
    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value) return;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mValue = "";

    /// <summary>As a player types: a change runs onChange.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mSelectedItem;

    /// <summary>A choice runs onChange, with current set to this list.</summary>
    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            UIPopupList previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}
