/*
 * Base for components that show an integer after NumberPrefix in a tk2dTextMesh; subclasses decide
 * how SetNumber presents a change, and the context-menu item pushes DebugNumber through it.
 */
#region Using Statements
using UnityEngine;
#endregion

public abstract class NumberText : MonoBehaviour
{
	#region Fields
	
	public int CurrentNumber
	{
		get
		{
			return currentNumber;
		}
		protected set
		{
			// hasInited forces the first assignment to write the text even when the value equals
			// the default zero.
			if (currentNumber != value || !hasInited)
			{
				hasInited = true;
				currentNumber = value;
				TextMesh.text = NumberPrefix + currentNumber;
			}
		}
	}
	
	public tk2dTextMesh TextMesh;
	
	public string NumberPrefix;
	public int DebugNumber;
	
	#endregion
	
	#region Methods
	
	public abstract void SetNumber(int number, bool animated = true);

	[ContextMenu("Debug set number")]
	public void DebugSetNumber()
	{
		SetNumber(DebugNumber);
	}
	
	#endregion
	
	#region Protected Fields
	
	protected bool hasInited;
	protected int currentNumber;
	
	#endregion
}
