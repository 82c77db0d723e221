/*
 * Runs a board of concentric rings of coloured blocks, held as blocks[ring][slot], where index 0
 * is the ring nearest baseHeight. Initialize builds the board from a save string or from scratch,
 * adds two RingView visuals and one collider per ring, then pushes rings in. Each Update ticks the
 * timer and then, once every block is at rest, does one of three things in order: clear vertical
 * colour runs (SolveBlocks then the ProcessRuns coroutine), drop blocks (ApplyGravity), or push a
 * new ring. Only on a frame where none of these applies does it bank the combo and check for game
 * over. Screen columns are read through ringRotationOffsets, and state is reported through static
 * GameEvents callbacks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockManager : MonoBehaviour
{
	public static string tagString = "BlockManager";

	public ScoreNumberCache ScoreNumberCacheComponent;
	
	#region Exposed To Inspector
	
	public Score score;
	public float afterTimeUpPause;
	public float targetWidth;
	public float baseHeight;
	public float topHeight;
	
	public GameObject blockPrefab;
	public float blockHeight;
	public Vector2 blockScale;
	public Color32[] colours;
	
	public float DestoryInTime;
	public float DestoryOutTime;
	public float DestoryOvershoot;
	public float TimeBetweenBlocks;
	public float IntialSolvePause;
	
	public float lerpSpeed;
	public float ringLerpSpeed;
	public float snapThreshold;
	public float HoldToMoveTimeThreshold;
	public float HoldToMoveDistanceThreshold;
	
	public RingView ringPrefab;
	public RingCollider ringColliderPrefab;
	public Color32 ringColour;
	public Color32 highlightRingColour;
	public Color32 bgCircleColour;
	
	#endregion
	
	#region Read Only Properties
	
	public GameMode Mode { get; protected set; }
	
	public int NumColumns { get { return Mode.NumColumns; } }
	public int NumRings { get { return Mode.NumRings; } }
	public int MinimumRun { get { return Mode.MinimumRun; } }
	public bool InfinteRings { get { return Mode.InfiniteRings; } }
	
	public int RingsRemaining { get; protected set; }
	public double TimeRemaining
	{
		get
		{
			return timeRemaining;
		}
		protected set
		{
			// Clamps at 0. The event fires only when the rounded-up whole second changes: for
			// example, 3.2 shows 4, and dropping to 2.9 shows 3 and fires once.
			if (value < 0)
			{
				timeRemaining = 0;
			}
			else
			{
				timeRemaining = value;
			}
			
			var lastSecondsRemaining = intSecondsRemaining;
			intSecondsRemaining = Mathf.CeilToInt((float)timeRemaining);
			
			if (intSecondsRemaining != lastSecondsRemaining && GameEvents.OnTimeTickedDown != null)
			{
				GameEvents.OnTimeTickedDown(intSecondsRemaining);
			}
		}
	}
	
	#endregion
	
	#region Persisted Game State
	protected int intSecondsRemaining;
	protected double timeRemaining;
		
	protected BlockModel[][] blocks;
	protected int[] ringRotationOffsets;
	protected float currentMovementOffset = 0.0f;
	protected int currentMovementStart;
	
	protected int currentRing;
	protected int comboCount;
	protected int accumulatingScore;
	#endregion
	
	#region InternaState
	protected bool countingDown;
	protected bool gameOver;
	protected bool gameDeleted;
	protected bool paused;
	protected int seedOffset;
	#endregion
	
	#region Init
	protected IInputController inController;
	
	public void Initialize(GameMode mode, bool tryToLoadFromSave, IInputController inputController)
    {
		// Must be called before Update, which uses Mode, blocks and inController.
		ScoreNumberCacheComponent.Initialize(mode.NumRings > 5);
		
		this.Mode = mode;
		
		this.inController = inputController;
		// Splits the space between the base and top margins evenly: targetWidth 10, baseHeight 2,
		// topHeight 1 and 7 rings give blockHeight 1.
		blockHeight = (targetWidth - baseHeight - topHeight) / mode.NumRings;
		
		blocks = new BlockModel[NumRings][];
		for (int i = 0; i < NumRings; i++)
		{
			blocks[i] = new BlockModel[NumColumns];
			for (int j = 0; j < NumColumns; j++)
			{
				blocks[i][j] = null;
			}
		}		
		
		bool loaded = false;
		if (tryToLoadFromSave)
		{			
			string key;
			GameSaveData data = GameSaveData.GetGameSaveData(mode, out key);
			if (data != null)
			{
				try
				{
					// The save holds one character per slot, ring by ring, then slot by slot. '1'
					// to '3' become colours 0 to 2, and any other character leaves the slot empty.
					// A string that is too short throws and falls into the catch.
					int blockDataIndex = 0;
					for (int i = 0; i < blocks.Length; i++)
					{
						for (int j = 0; j < blocks[i].Length; j++)
						{
							char chBlockType = data.Blocks[blockDataIndex];
							switch(chBlockType)
							{
							case '1':
								blocks[i][j] = createNewBlock(0);
								break;
							case '2':
								blocks[i][j] = createNewBlock(1);
								break;
							case '3':
								blocks[i][j] = createNewBlock(2);
								break;
							}
							blockDataIndex++;
						}
					}
					
					ringRotationOffsets = data.ringRotationOffsets;
					
					score = data.Score;
					currentRing = data.CurrentRing;
					comboCount = data.ComboCount;
					accumulatingScore = data.AccumulatingScore;
					RingsRemaining = data.RingsRemaining;
					TimeRemaining = data.TimeRemaining;
					
					loaded = true;
				}
				catch (Exception)
				{
					// Blocks made before the failure go, so the fresh game starts on an empty board.
					foreach (BlockModel[] ringBlocks in blocks)
					{
						for (int j = 0; j < ringBlocks.Length; j++)
						{
							if (ringBlocks[j] != null) Destroy(ringBlocks[j].gameObject);
							ringBlocks[j] = null;
						}
					}
				}
			}
			
			// A save that is missing or can't be read is removed, so the next start doesn't try it
			// again.
			if (!loaded)
			{
				PlayerPrefs.DeleteKey(key);
			}
		}
		
		if (!loaded)
		{
			if (InfinteRings)
			{
				RingsRemaining = int.MaxValue;
			}
			else
			{
				RingsRemaining = mode.TotalRings;
			}
			
			if (!mode.InfiniteTime)
			{
				TimeRemaining = mode.TimeLimit;
			}
			
			score = new Score();
			score.Name = "Player";
			score.Date = DateTime.Now;
			score.Value = 0;
			
			// Starts with the middle ring selected, for example ring 3 of 7.
			currentRing = NumRings / 2;
			
			ringRotationOffsets = new int[NumRings];
		}
		
		RingView ring;
		ring = Instantiate(ringPrefab) as RingView;
		// The selection ring's band is read live through these lambdas, so it follows currentRing
		// without being rebuilt.
		ring.startHeight = () => currentRing * blockHeight + baseHeight;
		ring.endHeight = () => (currentRing + 1) * blockHeight + baseHeight;
		// Splits the ring into a highlighted arc for the dragged blocks and a plain arc for the
		// rest. With 8 columns, start 2 and an offset of 2.4 (rounded to 2), the highlight runs
		// from 2 to 5 and the plain arc from 5 to 10. Any offset of more than NumColumns-1 either
		// way highlights the whole ring.
		ring.slots = (out float startSlot, out float endSlot, out float highlightStartSlot, out float highlightEndSlot) => {
			if (currentMovementOffset == 0)
			{
				startSlot = 0;
				endSlot = NumColumns;
				highlightStartSlot = 0;
				highlightEndSlot = 0;
				return;
			}
			else if (currentMovementOffset > NumColumns - 1 || currentMovementOffset < -NumColumns + 1)
			{
				startSlot = 0;
				endSlot = 0;
				highlightStartSlot = 0;
				highlightEndSlot = NumColumns;
				return;
			}
			
			int offsetRounded = Mathf.RoundToInt(currentMovementOffset);
			
			if (offsetRounded >= 0)
			{
				highlightStartSlot = currentMovementStart;
				highlightEndSlot = currentMovementStart + offsetRounded + 1;
				startSlot = highlightEndSlot;
				endSlot = startSlot + (NumColumns - offsetRounded - 1);
			}
			else
			{
				highlightStartSlot = currentMovementStart + offsetRounded;
				highlightEndSlot = currentMovementStart + 1;
				startSlot = highlightEndSlot;
				endSlot = startSlot + (NumColumns + offsetRounded - 1);
			}
		};
		ring.colour = () => ringColour;
		ring.highlightColour = () => highlightRingColour;
		ring.transform.parent = transform;
		ring.gameObject.layer = 10;
		ring.Initialize(this);
		
		ring = Instantiate(ringPrefab) as RingView;
		// Background disc spanning from 0 out to the full board height, never highlighted.
		ring.startHeight = () => 0;
		ring.endHeight = () => NumRings * blockHeight + baseHeight + topHeight;
		ring.slots = (out float startSlot, out float endSlot, out float highlightStartSlot, out float highlightEndSlot) => {
			startSlot = 0;
			endSlot = NumColumns;
			highlightStartSlot = 0;
			highlightEndSlot = 0;
			return;
		};
		ring.colour = () => bgCircleColour;
		ring.highlightColour = () => new Color32(255,255,255,255);
		ring.transform.parent = transform;
		ring.gameObject.layer = 11;
		ring.Initialize(this);
					
		for (int i = 0; i < NumRings; i++)
		{
			RingCollider ringCollider = Instantiate(ringColliderPrefab) as RingCollider;
			ringCollider.Configure(this, i, i * blockHeight + baseHeight, (i + 1) * blockHeight + baseHeight);
			ringCollider.transform.parent = transform;
		}
		
		// On an empty board each call finds the top ring empty and shifts in a new ring, up to
		// RingsRemaining. A loaded board with a filled top ring gets no new rings.
		for (int i = 0; i < NumRings; i++)
		{
			PushNewRingIfPossible();
		}
		
		if (loaded)
		{
			MoveBlockPositions();
		}
		
		if (!mode.InfiniteTime && timeRemaining > 0)
		{
			// The countdown coroutine is started from the next Update through this flag.
			needsToShowCountdown = true;
		}
    }
	
	[ContextMenu("Save Game")] 
	public void SaveGame()
	{
		SaveGame(true);
	}
	
	public void SaveGame(bool writeImmediately)
	{
		// Does nothing for modes that can't be saved, or after DeleteGame.
		if (Mode.Saveable && !gameDeleted)
		{
			GameSaveData data = new GameSaveData();
			data.Mode = Mode;
			
			var blocksString = new System.Text.StringBuilder(blocks[0].Length * blocks.Length);
			for (int i = 0; i < blocks.Length; i++)
			{
				for (int j = 0; j < blocks[i].Length; j++)
				{
					if (blocks[i][j] == null || blocks[i][j].Destroyed)
					{
						blocksString.Append('0');
					}
					else
					{
						// Writes colour index + 1 as digits and '0' for empty or destroyed slots,
						// the format that Initialize reads back.
						blocksString.Append(blocks[i][j].GetColour() + 1);
					}
				}
			}
			data.Blocks = blocksString.ToString();
			data.ringRotationOffsets = ringRotationOffsets;
			
			data.Score = score;
			data.CurrentRing = currentRing;
			data.ComboCount = comboCount;
			data.AccumulatingScore = accumulatingScore;
			data.RingsRemaining = RingsRemaining;
			data.TimeRemaining = timeRemaining;
			
			GameSaveData.SaveGameData(data);
			// With false, the data goes to PlayerPrefs but is not flushed to disk here.
			if (writeImmediately)
			{
				PlayerPrefs.Save();
			}
		}
	}
	
	public void DeleteGame()
	{
		GameSaveData.DeleteSaveGameData(Mode);
		gameDeleted = true;
	}
	
	/// <summary>
	/// Fires ticks 3, 2, 1 and 0 one second apart. While countingDown is set, the timer, movement,
	/// selection and IsSleeping are all held.
	/// </summary>
	protected IEnumerator StartCountdown()
	{
		countingDown = true;
		
		for (int i = 3; i >= 0; i--)
		{
			if (GameEvents.OnCowndownTick != null)
			{
				GameEvents.OnCowndownTick.Invoke(i);
			}
			yield return new WaitForSeconds(1);
		}
		
		countingDown = false;
    }
	#endregion
	
	#region UnityMethods
	protected bool needsToShowCountdown;
	
	void OnDestroy()
	{
		StopAllCoroutines();
	}
	
	void Update()
	{
		if (needsToShowCountdown)
		{
			needsToShowCountdown = false;
			
			this.StartCoroutine(StartCountdown());
		}
		
		// The clock runs only with a time limit, a live game, no countdown and no pause. It also
		// stops while movement would be allowed but a blocker collider is up.
		if (!Mode.InfiniteTime && !gameOver && !countingDown && 
		    !(movementEnabled 
				&& (SceneManager.Instance.OverlayLayer.BackSideBlocker.collider.enabled 
					|| SceneManager.Instance.Blocker.collider.enabled)) 
		    && !paused)
		{
			TimeRemaining -= Time.deltaTime;
		}
		
		bool isFreeMove = IsSleeping(true);
		bool isMoved = false;
		
		if (isFreeMove)
		{
			// Only one kind of board change runs per frame. Each later step waits until the blocks
			// moved by an earlier step are at rest again.
			ArrayList runs = SolveBlocks();
			if (runs.Count > 0)
			{
				StartCoroutine(ProcessRuns(runs));
				isMoved = true;
				
				isFreeMove = false;
			}
		}
		
		if (isFreeMove)
		{
			bool didGravity = ApplyGravity();
			if (didGravity)
			{
				isMoved = true;
				
				isFreeMove = false;
			}
		}
		
		if (isFreeMove)
		{
			bool didPushNewRing = PushNewRingIfPossible();
			if (didPushNewRing)
			{
				isMoved = true;
				
				isFreeMove = false;
			}
		}
		
		if (isMoved)
		{
			MoveBlockPositions();
		}
		
		if (isFreeMove)
		{
			// Reached only when the board is settled, so the combo is banked once the whole chain
			// of clears has ended.
			comboCompleted();
			
			if (!Mode.InfiniteTime && timeRemaining <= 0 && !gameOver)
			{
				SetGameOver(GameOverReason.OutOfTime);
			}
		
			if (!gameOver && !MovesRemaing())
			{
				SetGameOver(GameOverReason.NoRemainingMoves);
			}
		}
		
		if (!gameOver)
		{
			// Input stops once the game is over.
			inController.UpdateInput();
			MoveBlockPositions();
		}
	}
	
	protected void OnApplicationPause(bool paused)
	{
		this.paused = paused;
		if (paused) 
		{
			SaveGame(true);
		}
	}
	
	protected void OnApplicationQuit()
	{
		// Quitting goes through the pause path so the game is saved.
		OnApplicationPause(true);
	}
	#endregion
	
	#region MovementCode
	public bool movementEnabled
	{
		get
		{
			// Uses IsSleeping(false) so that a drag already in progress doesn't block its own
			// movement.
			return (Mode.InfiniteTime || TimeRemaining > 0) && !gameOver && !countingDown && IsSleeping(false);
		}
	}
	
	public bool selectionEnabled
	{
		get
		{
			return !gameOver && !countingDown;
		}
	}
	#endregion
	
	#region GameOverCode
	protected bool MovesRemaing()
	{
		bool moveInBottomRow = false;
		for (int i = 0; i < NumColumns; i++)
		{
			// A run needs blocks at least MinimumRun rings high. With no block in ring
			// MinimumRun-1, no run can form and the result is false.
			if (blocks[Mode.MinimumRun - 1][i] != null)
			{
				moveInBottomRow = true;
			}
		}
		
		if (!moveInBottomRow)
		{
			return false;
		}
		
		bool moveAboveBottomRow = false;
		if (blocks.Length > Mode.MinimumRun)
		{
			for (int i = 0; i < NumColumns; i++)
			{
				if (blocks[Mode.MinimumRun][i] != null)
				{
					moveAboveBottomRow = true;
				}
			}
		}
		
		if (moveAboveBottomRow)
		{
			return true;
		}
			
		return true;
	}

	public void SetGameOver(GameOverReason reason)
	{
		// The flag is set first, so Update stops input and the game-over checks from the next
		// frame.
		gameOver = true;
		if (GameEvents.OnGameOver != null)
		{
			GameEvents.OnGameOver.Invoke(reason);
		}
		StartCoroutine(DoGameOver(reason));
	}
	
	protected delegate void VoidEvent();
	protected IEnumerator DoGameOver(GameOverReason reason)
	{
		VoidEvent showScreen = () => {
			SceneManager manager = SceneManager.Instance;
			GameOverCompleteScreen screen = Instantiate(SceneManager.Instance.GameOverCompleteScreenPrefab) as GameOverCompleteScreen;
			screen.Initialize(this.Mode, this, reason, this.score);
			manager.OverlayLayer.TransitionToScreen(screen, null);
		};
		
		// For these two reasons the screen appears after afterTimeUpPause. For any other reason it
		// appears at once.
		if (reason == GameOverReason.OutOfTime)
		{
			if (GameEvents.OnTimeUp != null)
			{
				GameEvents.OnTimeUp.Invoke();
			}
			
			yield return new WaitForSeconds(afterTimeUpPause);
		}
		else if (reason == GameOverReason.NoRemainingMoves)
		{
			if (GameEvents.OnNoMovesLeft != null)
			{
				GameEvents.OnNoMovesLeft.Invoke();
			}
			
			yield return new WaitForSeconds(afterTimeUpPause);
		}
		
		showScreen();
	}
	#endregion
	
	#region RingRotationAndBlockPositioning
	public void MoveBlockPositions()
	{
		for (int i = 0; i < NumRings; i++)
			for (int j = 0; j < NumColumns; j++)
			{
				BlockModel block = blocks[i][j];
				if (block != null)
				{
					// During a drag, the selected ring's blocks sit at a fractional position that
					// includes the live offset; the other rings sit on whole slots.
					if (currentMovementOffset != 0 && i == currentRing)
					{
						block.MovePosition(j + ringRotationOffsets[i] + currentMovementOffset, i, false);
					}
					else
					{
						block.MovePosition(j + ringRotationOffsets[i], i, true);
					}
				}
			}
	}
	
	public void SetCurrentMovementRotation(float beginRadians, float endRadians)
	{
		// Turns the drag angle into slots. With 8 columns, dragging from π to 3π/2 is a quarter
		// turn, so the offset is 2 and the start slot is 4.
		float deltaRadians = endRadians - beginRadians;
		float offsetPercentage = deltaRadians / (Mathf.PI * 2);
		currentMovementOffset = offsetPercentage * NumColumns;
		
		float movementStartPercentage = beginRadians / (Mathf.PI * 2);
		currentMovementStart = (int)(movementStartPercentage * NumColumns);
	}
	
	public void ApplyCurrentMovementRotation()
	{
		// Rounds to the nearest whole slot: 2.4 becomes 2 and 2.6 becomes 3. Offsets are not
		// wrapped here; GetColumn wraps them.
		int slots = Mathf.RoundToInt(currentMovementOffset);
		ringRotationOffsets[currentRing] += slots;
		currentMovementOffset = 0;
	}
	
	public void CancelCurrentMovementRotation()
	{
		currentMovementOffset = 0;
	}
	
	public void MoveLeft(int amount)
	{
		ringRotationOffsets[currentRing] += amount;
	}
	
	public void MoveRight(int amount)
	{
		MoveLeft(amount * -1);
	}
	#endregion
	
	#region SelectionCode
	public void ChangeSelection(int ringIndex)
	{
		currentRing = ringIndex;
		
		if (GameEvents.OnSelectedRing != null)
		{
			GameEvents.OnSelectedRing.Invoke(currentRing);
		}
	}

	public void ChangeSelectionDown()
	{
		// Stays between 0 and NumRings-1. The event fires even when the selection didn't change.
		if (currentRing > 0)
		{
			currentRing--;
		}
		
		if (GameEvents.OnSelectedRing != null)
		{
			GameEvents.OnSelectedRing.Invoke(currentRing);
		}
	}

	public void ChangeSelectionUp()
	{
		if (currentRing <= NumRings - 2)
		{
			currentRing++;
		}
		
		if (GameEvents.OnSelectedRing != null)
		{
			GameEvents.OnSelectedRing.Invoke(currentRing);
		}
	}
	#endregion
	
	#region Ring creation and removal
	public void RemoveBlockView(BlockModel block)
	{
		for (int i = 0; i < blocks.Length; i++)
		{
			for (int j = 0; j < blocks[i].Length; j++)
			{
				// Clears every slot that refers to this block.
				if (blocks[i][j] == block)
				{
					blocks[i][j] = null;
				}
			}
		}
	}
	
	protected bool PushNewRingIfPossible()
	{
		bool pushedRing = false;
		
		bool topRingEmpty = true;
		BlockModel[] topRing = blocks[blocks.Length - 1];
		for (int i = 0; i < topRing.Length; i++)
		{
			if (topRing[i] != null)
			{
				topRingEmpty = false;
				break;
			}
		}
		
		// A ring is pushed only when the outermost ring is empty, because shifting discards that
		// ring.
		if (topRingEmpty && RingsRemaining > 0)
		{
			PushNewRing();
			pushedRing = true;
		}
		
		return pushedRing;
	}
	
	protected void PushNewRing()
	{
		// Moves every ring and its rotation one step outward, then fills ring 0 with new blocks.
		// Ring 0 keeps the rotation it had before.
		for (int i = blocks.Length - 1; i >0; i--)
		{
			blocks[i] = blocks[i - 1];
			ringRotationOffsets[i] = ringRotationOffsets[i - 1];
		}
		
		blocks[0] = createNewBlocks();
		
		if (!InfinteRings)
		{
			RingsRemaining--;
		}
		
		if (GameEvents.OnRingAdded != null)
		{
			GameEvents.OnRingAdded.Invoke(InfinteRings, RingsRemaining);
		}
	}
	
	protected BlockModel[] createNewBlocks()
	{
		if (Mode.UseSeed)
		{
			// Reseeding with Mode.Seed plus a counter that goes up by one per ring makes each
			// seeded ring come out the same every time.
			UnityEngine.Random.seed = Mode.Seed + seedOffset;
		}
		
		BlockModel[] newRing = new BlockModel[NumColumns];
		
		for (int i = 0; i < newRing.Length; i++)
		{
			// FillHoles adds one extra value meaning empty. With 3 colours, Range(0, 4) can return
			// 3, which leaves a hole.
			int max = Mode.FillHoles ? colours.Length + 1 : colours.Length;
			int colourIndex = UnityEngine.Random.Range(0, max);
			if (colourIndex == colours.Length)
			{
				newRing[i] = null;
			}
			else
			{
				newRing[i] = createNewBlock(colourIndex);
			}
		}
		
		if (Mode.UseSeed)
		{
			seedOffset++;
		}
		
		return newRing;
	}
	
	protected BlockModel createNewBlock(int colourIndex)
	{
		GameObject block = Instantiate(blockPrefab) as GameObject;
		block.transform.parent = gameObject.transform;
		block.transform.localPosition = Vector3.zero;
		block.transform.localRotation = Quaternion.identity;
		block.transform.localScale = Vector3.one;
		
		BlockModel view = block.GetComponent<BlockModel>();
		view.Initialize(this, colourIndex);
		return view;
	}
	#endregion
	
	#region SolvingCode
	protected bool IsSleeping(bool testMovement = true)
	{
		// The board counts as at rest only with no countdown, no live drag offset (when
		// testMovement is true) and no block still moving.
		bool sleeping = !countingDown;
		
		if (sleeping && testMovement)
		{
			sleeping = currentMovementOffset == 0;
		}
		
		if (sleeping)
		{
			for (int i = 0; i < NumRings; i++)
			{
				if (!sleeping)
				{
					break;
				}
				
				for (int j = 0; j < NumColumns; j++)
				{
					BlockModel block = blocks[i][j];
					if (block != null && !block.IsSleeping())
					{
						sleeping = false;
						break;
					}
				}
			}
		}
		
		return sleeping;
	}

	protected ArrayList SolveBlocks()
	{
		ArrayList runs = new ArrayList();
		
		for (int i = 0; i < NumColumns; i++)
		{
			runs.AddRange(SolveColumn(i));
		}
		
		return runs;
	}
	
	protected ArrayList SolveColumn(int columnIndex)
	{
		ArrayList runs = new ArrayList();
		
		ColumnEntree[] column = GetColumn(columnIndex);
		
		ArrayList currentRun = new ArrayList();
		// Scans from ring 0 outward, collecting adjacent blocks of the same colour. With
		// MinimumRun 3, the colours A A A B give one run of the three A's.
		for (int i = 0; i < column.Length; i++)
		{
			BlockModel lastBlock = currentRun.Count > 0 ? (BlockModel)currentRun[currentRun.Count - 1] : null;
			BlockModel block = column[i].block;
			
			if (lastBlock == null)
			{
				if (block != null)
				{
					currentRun.Add(block);
				}
			}
			else if (block == null || lastBlock.GetColour() != block.GetColour())
			{
				if (currentRun.Count >= MinimumRun)
				{
					// The run is copied because currentRun is cleared and reused.
					ArrayList newRun = new ArrayList(currentRun.Count);
					newRun.AddRange(currentRun);
					runs.Add(newRun);
				}
				currentRun.Clear();
				
				if (block != null)
				{
					currentRun.Add(block);
				}
			}
			else
			{
				currentRun.Add(block);
			}
		}
		
		if (currentRun.Count >= MinimumRun)
		{
			ArrayList newRun = new ArrayList(currentRun.Count);
			newRun.AddRange(currentRun);
			runs.Add(newRun);
		}
		
		return runs;
	}
	
	protected IEnumerator ProcessRuns(ArrayList runs)
	{
		foreach (ArrayList run in runs)
		{			
			comboCount++;
			
			int blockNum = 0;
			
			float delay = IntialSolvePause;
			foreach(BlockModel block in run)
			{
				blockNum++;
				
				// The n-th block of each run is scored with n, so the count starts again for every
				// run.
				int scoreForBlock = Score.ScoreForBlock(blockNum, this);
				
				accumulatingScore += scoreForBlock;
				
				block.Destory(scoreForBlock, delay);
				delay += TimeBetweenBlocks;
			}
			
			if (GameEvents.OnComboUpdated != null)
			{
				GameEvents.OnComboUpdated.Invoke(accumulatingScore, comboCount);
			}
			
			// The wait covers the last block's start plus its out time. With pause 0.2, gap 0.1
			// and out 0.3, a run of 3 starts at 0.2, 0.3 and 0.4, and the wait is 0.7.
			delay -= TimeBetweenBlocks;
			delay += DestoryOutTime;
			yield return new WaitForSeconds(delay);
		}
	}

	protected void comboCompleted()
	{
		if (accumulatingScore != 0)
		{
			// ApplyScore gets the combo count and the total from that chain of clears. What it
			// returns goes out as the event's second argument.
			int newScore = score.ApplyScore(comboCount, accumulatingScore);
			
			if (GameEvents.OnScoreChanged != null)
			{
				GameEvents.OnScoreChanged.Invoke(score.Value, newScore);
			}
			
			comboCount = 0;
			accumulatingScore = 0;
		}
	}
	
	protected bool ApplyGravity()
	{
		bool didGravity = false;
		
		for (int i = 0; i < NumColumns; i++)
		{
			ColumnEntree[] column = GetColumn(i);
			// For each empty entry, pulls down the nearest block outward of it, so a column closes
			// its gaps in one pass.
			for (int j = 0; j < column.Length; j++)
			{
				if (column[j].block == null)
				{
					for (int k = j + 1; k < column.Length; k++)
					{
						if (column[k].block != null)
						{
							didGravity = true;
							column[k].block.MovePosition(column[j].originalSlot + ringRotationOffsets[j], k, false);
							// The grid is written through originalSlot because each ring's stored
							// slot for this screen column depends on that ring's rotation.
							blocks[j][column[j].originalSlot] = column[k].block;
							blocks[k][column[k].originalSlot] = null;
							column[j].block = column[k].block;
							column[k].block = null;
							break;
						}
					}
				}
			}
		}
		
		
		return didGravity;
	}
	
	protected struct ColumnEntree
	{
		public int originalSlot;
		public BlockModel block;
	}
	
	protected ColumnEntree[] GetColumn(int columnIndex)
	{
		ColumnEntree[] column = new ColumnEntree[blocks.Length];
		
		for (int i = 0; i < blocks.Length; i++)
		{
			BlockModel[] ring = blocks[i];
			int offset = ringRotationOffsets[i];
			// Wraps the unbounded offset back into the slot range. With 8 columns, offset 10 and
			// column 1, -9 becomes -1 and then 7.
			int lookup = columnIndex - offset;
			while(lookup < 0)
			{
				lookup += NumColumns;
			}
			while(lookup >= NumColumns)
			{
				lookup -= NumColumns;
			}
			
			ColumnEntree entree;
			entree.block = ring[lookup];
			entree.originalSlot = lookup;
			column[i] = entree;
		}
		
		return column;
	}
	#endregion
	
	#region Miscellaneous
	/// <summary>
	/// Sends the current state out again so listeners can refresh; the score event passes 0 as its
	/// second value.
	/// </summary>
	public void SendStateToListeners()
	{
		if (GameEvents.OnRingAdded != null)
		{
			GameEvents.OnRingAdded.Invoke(InfinteRings, RingsRemaining);
		}
		
		if (GameEvents.OnComboUpdated != null)
		{
			GameEvents.OnComboUpdated.Invoke(accumulatingScore, comboCount);
		}
		
		if (GameEvents.OnScoreChanged != null)
		{
			GameEvents.OnScoreChanged.Invoke(score.Value, 0);
		}
		
		if (GameEvents.OnTimeTickedDown != null)
		{
			GameEvents.OnTimeTickedDown(intSecondsRemaining);
		}
	}
	#endregion
}
