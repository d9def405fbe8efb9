// Stand-in for NGUI's controls: toggles, progress bars, sliders, scroll bars, inputs and popup
// lists hold a value and run their onChange delegates when it changes, as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mIsActive;

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    public bool value { get { return mIsActive; } set { Set(value); } }
    public bool isChecked { get { return value; } set { this.value = value; } }

    /// <summary>A change runs onChange; switching one of a group on switches the others off.</summary>
    public void Set(bool state)
    {
        list.RemoveAll(t => t == null);
        if (!state && group != 0 && !optionCanBeNone && mIsActive)
        {
            bool another = false;
            foreach (UIToggle t in list)
                if (t != this && t.group == group && t.mIsActive) another = true;
            if (!another) return;
        }
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (UIToggle t in list.ToArray())
                if (t != this && t.group == group && t.mIsActive) t.Set(false);
        mIsActive = state;
        UIToggle previous = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = previous;
    }

    void OnClick() { if (enabled) value = !value; }
}

public class UIProgressBar : UIWidget
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int numberOfSteps;
    public UIWidget foregroundWidget;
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
            UIProgressBar previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}

public class UISlider : UIProgressBar
{
    public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIScrollBar : UISlider
{
    public float barSize = 1f;
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public UILabel label;
    public string defaultText = "";
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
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
            if (label != null) label.text = value;
            UIInput previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }

    public void Submit()
    {
        current = this;
        EventDelegate.Execute(onSubmit);
        current = null;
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
