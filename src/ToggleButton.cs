using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An on/off switch drawn as a button: a tap flips IsOn while it is interactable, and every change
/// of IsOn is told to onToggle.
/// </summary>
public class ToggleButton : MonoBehaviour
{
	[SerializeField] Button button;
	[SerializeField] bool isOn;

	public event Action<bool> onToggle;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value) { return; }
			isOn = value;
			onToggle?.Invoke(isOn);
		}
	}

	public bool Interactable
	{
		get { return button.interactable; }
		set { button.interactable = value; }
	}

	void Awake()
	{
		button.onClick.AddListener(() => IsOn = !IsOn);
	}
}
