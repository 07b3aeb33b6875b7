// Stand-in for NGUI's UIInput (NGUI replacement for running the game outside Unity); the host types into it through its value.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : UIWidgetContainer
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	public static UIInput current;
	public static UIInput selection;

	[System.NonSerialized]
	public UILabel label;

	public InputType inputType = InputType.Standard;
	public int characterLimit = 0;
	public string savedAs;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";
	string mDefaultText = "";
	bool mDefaultTextSet = false;

	public string value
	{
		get { return mValue; }
		set
		{
			InitDefaultText();
			if (value == null)
			{
				value = "";
			}
			value = Validate(value);
			if (mValue != value)
			{
				mValue = value;
				SaveToPlayerPrefs(mValue);
				UpdateLabel();
				ExecuteOnChange();
			}
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value)
			{
				if (selection == this)
				{
					selection = null;
					UICamera.selectedObject = null;
				}
			}
			else
			{
				selection = this;
				UICamera.selectedObject = gameObject;
			}
		}
	}

	void InitDefaultText()
	{
		if (!mDefaultTextSet && label != null)
		{
			mDefaultTextSet = true;
			mDefaultText = label.text;
		}
	}

	void Start()
	{
		InitDefaultText();
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs))
		{
			value = PlayerPrefs.GetString(savedAs);
		}
		else
		{
			UpdateLabel();
		}
	}

	string Validate(string val)
	{
		// The stub's validation only truncates to characterLimit: with a limit of 4, "abcdef"
		// becomes "abcd". NGUI's UIInput also filters characters through a validation setting,
		// which this stub lacks, so any character is accepted here.
		if (characterLimit > 0 && val.Length > characterLimit)
		{
			val = val.Substring(0, characterLimit);
		}
		return val;
	}

	void SaveToPlayerPrefs(string val)
	{
		if (!string.IsNullOrEmpty(savedAs))
		{
			if (string.IsNullOrEmpty(val))
			{
				PlayerPrefs.DeleteKey(savedAs);
			}
			else
			{
				PlayerPrefs.SetString(savedAs, val);
			}
		}
	}

	public void UpdateLabel()
	{
		if (label == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(mValue))
		{
			label.text = isSelected ? "" : mDefaultText;
		}
		else if (inputType == InputType.Password)
		{
			label.text = new string('*', mValue.Length);
		}
		else
		{
			label.text = mValue;
		}
	}

	protected void ExecuteOnChange()
	{
		if (current == null && EventDelegate.IsValid(onChange))
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}
}
