/*
 * Fills one row of a score table with rank, name, score and max texts, a background style and an
 * optional "your score" marker. Height is a shared static row height.
 */
#region Using Statements
using System;
using UnityEngine;
#endregion

public class ScoreItem : MonoBehaviour
{
	#region Fields
	
	public static float Height = 0.33f;
	
	public enum Type
	{
		Solid,
		Clear,
		Highlight
	}
	
	public tk2dBaseSprite BackgroundBarSprite;
	
	public tk2dTextMesh RankTextMesh;
	public tk2dTextMesh NameTextMesh;
	public AutoSizingText NameSizingText;
	public tk2dTextMesh ScoreTextMesh;
	public AutoSizingText ScoreSizingText;
	public tk2dTextMesh MaxTextMesh;
	public AutoSizingText MaxSizingText;
	
	public tk2dTextMesh YourScoreTextMesh;
	
	public Color HighlightColor;
	
	public tk2dFontData BoldFont;
	
	#endregion
	
	#region Methods
	
	public void Initialize(Type type, bool bold, string theRank, string theName, string theScore, string theMax, bool showYourScore)
	{
		switch (type)
		{
			case Type.Clear:
				BackgroundBarSprite.color = Color.clear;
				break;
			case Type.Highlight:
				BackgroundBarSprite.color = HighlightColor;
				break;
			// Solid keeps whatever background color the sprite already has.
			case Type.Solid:
				break;
		}
		
		RankTextMesh.text = theRank;
		// Name, score and max go through AutoSizingText, while the rank is set directly on its
		// mesh.
		NameSizingText.SetText(theName);
		ScoreSizingText.SetText(theScore);
		MaxSizingText.SetText(theMax);
		
		YourScoreTextMesh.gameObject.SetActive(showYourScore);
		
		// Highlight rows are always bold; fonts are never set back, so a reused row stays bold.
		if (bold || type == Type.Highlight)
		{
			RankTextMesh.font = BoldFont;
			NameTextMesh.font = BoldFont;
			ScoreTextMesh.font = BoldFont;
			MaxTextMesh.font = BoldFont;
			YourScoreTextMesh.font = BoldFont;
		}
	}
	
	#endregion
}
