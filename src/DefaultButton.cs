/*
 * Plays the shared button-click sound whenever the tk2dUIItem on the same object is clicked,
 * unless ClickSound is off.
 */
#region Using Statements
using UnityEngine;
#endregion

public class DefaultButton : MonoBehaviour
{
	#region Fields
	
	public bool ClickSound = true;
	
	#endregion
	
	#region Protected Fields
	
	protected tk2dUIItem uiItem;
	
	#endregion
	
	#region Methods
	
	protected void Awake()
	{
		uiItem = GetComponent<tk2dUIItem>();
	}
	
	protected void OnEnable()
	{
		// Relies on Awake having found a tk2dUIItem on this GameObject.
		uiItem.OnClick += OnClick;
	}
	
	protected void OnDisable()
	{
		uiItem.OnClick -= OnClick;
	}
	
	protected void OnClick()
	{
		if (ClickSound)
		{
			AudioManager.Instance.Play(AudioManager.Instance.ButtonClick);
		}
	}
	
	#endregion
}
