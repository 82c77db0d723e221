/*
 * Chooses a sprite for a score value from a small set that covers 5, 10, 15 and 20 or a normal set
 * that covers only 5 and 10.
 */
using UnityEngine;

public class SmallScoreNumber : MonoBehaviour
{
	#region Fields
	
	public tk2dBaseSprite BaseSprite;
	
	public bool UseSmall
	{
		get
		{
			return useSmall;
		}
		set
		{
			useSmall = value;
			// Reassigning the current value re-picks the sprite for the new size.
			ScoreValue = scoreValue;
		}
	}
	
	public int ScoreValue
	{
		get
		{
			return scoreValue;
		}
		set
		{
			scoreValue = value;
			
			string spriteName = string.Empty;
			if (UseSmall)
			{
				switch (scoreValue)
				{
					case 5:
						spriteName = "InGameSmallNumbers_Small5";
						break;
					case 10:
						spriteName = "InGameSmallNumbers_Small10";
						break;
					case 15:
						spriteName = "InGameSmallNumbers_Small15";
						break;
					case 20:
						spriteName = "InGameSmallNumbers_Small20";
						break;
				}
			}
			else
			{
				switch (scoreValue)
				{
					case 5:
						spriteName = "InGameSmallNumbers_5";
						break;
					case 10:
						spriteName = "InGameSmallNumbers_10";
						break;
				}
			}
			
			// Any other value logs an error, and SetSprite is still called with the empty name.
			if (spriteName == string.Empty)
			{
				Debug.LogError("Could not create score number: " + scoreValue + " useSmall: " + UseSmall);
			}
			
			BaseSprite.SetSprite(spriteName);
		}
	}
	
	#endregion
	
	#region Methods
	
	public void Initialize(bool shouldUseSmall, int score)
	{
		// Sets the backing field directly so the sprite is picked once rather than also by the
		// UseSmall setter.
		useSmall = shouldUseSmall;
		ScoreValue = score;
	}
	
	#endregion
	
	#region Protected Fields
	
	protected bool useSmall;
	protected int scoreValue;
	
	#endregion
}
