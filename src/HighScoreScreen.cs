/*
 * Fills the high-score overlay for one mode with a header row, one row per recorded score, and,
 * when a score is given, a highlighted row for it. The close button calls the optional callback
 * and then clears the overlay layer.
 */
using UnityEngine;

public class HighScoreScreen : SceneScreen 
{
	public delegate void OnDone();
	
	protected OnDone onDone;
	
	public ScoreItem ScoreItemPrefab;
	public Transform ScoreList;
	public tk2dBaseSprite GameModeSprite;
	public BackButtonClickSimulator CloseButton;
	
	public void Initialize(GameMode mode, OnDone done)
	{
		// With no score to highlight, didHighlight starts true and no extra row is added.
		Initialize(mode, null, null, done);
	}
	
	public void Initialize(GameMode mode, HighScores theScores, Score theScore, OnDone done)
	{
		// A mode other than these three leaves the sprite unchanged.
		if (mode == GameMode.Mode1)
		{
			GameModeSprite.SetSprite("GameSelectMode1");
		}
		else if (mode == GameMode.Mode2)
		{
			GameModeSprite.SetSprite("GameSelectMode2");
		}
		else if (mode == GameMode.Mode3)
		{
			GameModeSprite.SetSprite("GameSelectMode3");
		}
		
		if (theScores == null)
		{
			theScores = HighScores.GetHighScores(mode);
		}
		
		// Rows continue while the previous slot holds a score, or until the given score has been
		// shown. For example, with three filled slots and the score not among them, rows 1 to 3
		// list the entries and row 4 becomes the unranked highlight row.
		bool didHighlight = theScore == null;
		for (int i = 0; (i < theScores.Scores.Length + 1 && (i == 0 || theScores.Scores[i - 1] != null)) || !didHighlight; ++i)
		{
			Vector3 pos = new Vector3(0f, i * -ScoreItem.Height, 0f);
			ScoreItem item = Instantiate(ScoreItemPrefab) as ScoreItem;
			item.transform.parent = ScoreList;
			item.transform.localPosition = pos;
			if (i == 0)
			{
				item.Initialize(ScoreItem.Type.Clear, true, string.Empty, "Name", "Score", "Combo", false);
			}
			else if (i >= theScores.Scores.Length + 1 || theScores.Scores[i - 1] == null)
			{
				if (!didHighlight)
				{
					item.Initialize(ScoreItem.Type.Highlight, true, string.Empty, string.Empty, theScore.Value.ToString(), string.Empty + theScore.topComboScore + "x" + theScore.topComboMultiplier, true);
					didHighlight = true;
				}
			}
			else
			{
				Score score = theScores.Scores[i - 1];
				ScoreItem.Type type;
				
				// A matching entry is highlighted in place; the other rows alternate between Clear
				// on even indices and Solid on odd ones.
				if (score == theScore)
				{
					type = ScoreItem.Type.Highlight;
					didHighlight = true;
				}
				else if (i % 2 == 0)
				{
					type = ScoreItem.Type.Clear;
				}
				else
				{
					type = ScoreItem.Type.Solid;
				}
				
				item.Initialize(type, type == ScoreItem.Type.Highlight, i.ToString(), score.Name, score.Value.ToString(), string.Empty + score.topComboScore + "x" + score.topComboMultiplier, false);
			}
		}
		
		this.onDone = done;
	}
	
	protected void OnEnable()
	{
		CloseButton.OnBackButtonPress += OnBackButtonClicked;
	}
	
	protected void OnDisable()
	{
		CloseButton.OnBackButtonPress -= OnBackButtonClicked;
	}
	
	public void OnBackButtonClicked()
	{
		// The callback runs before the overlay is cleared.
		if (onDone != null) onDone();
		SceneManager.Instance.OverlayLayer.TransitionToScreen(null, null);
	}

}
