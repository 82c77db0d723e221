/*
 * Turns mouse, touch and queued automation input into selection and rotation calls on a
 * BlockManager, once per UpdateInput call. One gesture at a time is tracked in _currentTouch;
 * mouse and touch starts are ignored while it is set, and it is cleared when the gesture ends.
 * Queued selection steps are applied first, then each enabled source in turn. Drags feed
 * UpdateMovement, which turns screen points into angles around the manager. A gesture ends in
 * FinishMovement, CancelMovement or ProcessSelectionTap. Automation commands are queued from
 * outside and drained in full on the next update.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class InputController : IInputController
{
	//member variables
	protected BlockManager _manager;
	
	/// <summary>
	/// The single gesture in progress, or null when there is none; read and written by mouse, touch
	/// and automation handling alike.
	/// </summary>
	protected GameTouch _currentTouch;
    /// <summary>
    /// Net pending selection steps: positive means steps up and negative means steps down, so
    /// ChangeSelectionOut(2) then ChangeSelectionIn(3) leaves -1, one step down.
    /// </summary>
    protected int queuedSelectionChange = 0;

    public bool acceptMouse = false;
    public bool acceptTouch = false;
    public bool acceptAutomation = false;

    /// <summary>
    /// Holds AutomationCommand objects in arrival order until UpdateAutomation drains them.
    /// </summary>
    protected Queue automationCommandQueue;

	public InputController( BlockManager manager, bool acceptMouse, bool acceptTouch, bool acceptAutomation )
	{
		_manager = manager;
        this.acceptMouse = acceptMouse;
        this.acceptTouch = acceptTouch;
        this.acceptAutomation = acceptAutomation;

        automationCommandQueue = new Queue();
	}
	
	public void UpdateInput()
	{
        // Queued steps run before any source can start a gesture this frame, so they see
        // _currentTouch as last frame left it.
        UpdateQueuedActions();

        if( acceptTouch )
        {
            UpdateTouches( );
        }

        if( acceptMouse )
        {
            UpdateMouse( );
        }

        if( acceptAutomation )
        {
            UpdateAutomation();
        }
	}

    protected void UpdateQueuedActions()
    {
        // Steps are applied only when no gesture is active and selection is enabled; otherwise
        // they are dropped, because the counter is reset below either way.
        if (queuedSelectionChange != 0 && _currentTouch == null && _manager.selectionEnabled)
        {
            if (queuedSelectionChange > 0)
            {
                for (int i = 0; i < queuedSelectionChange; i++)
                    _manager.ChangeSelectionUp();
            }
            else
            {
                // Counts down from 0 to the negative total, so -3 calls ChangeSelectionDown three
                // times.
                for (int i = 0; i > queuedSelectionChange; i--)
                    _manager.ChangeSelectionDown();
            }
        }

        queuedSelectionChange = 0;
    }

    protected void UpdateMouse()
    {
        //handle mouse content first
        if (_currentTouch != null && _currentTouch.isMouse)
        {
            // An existing mouse gesture is updated and possibly ended before a new press is
            // considered, so a release frees _currentTouch first.
            _currentTouch.lastPosition = _currentTouch.currentPosition;
            _currentTouch.currentPosition = Input.mousePosition;

            UpdateMovement(_currentTouch);

            if (Input.GetMouseButtonUp(0))
            {
                FinishMovement(_currentTouch);
                _currentTouch = null;
            }
        }

        // A press starts a gesture only if ValidTouchStart passes and nothing is tracked. It
        // selects the ring under the cursor at once and goes straight to Move, while touch waits
        // to classify.
        if (Input.GetMouseButtonDown(0) && ValidTouchStart(Input.mousePosition) && _currentTouch == null)
        {
            ProcessSelectionTap(_manager, Input.mousePosition);
            //start a new mouse touch
            GameTouch newTouch = new GameTouch();

            newTouch.isMouse = true;
            newTouch.beginPosition = Input.mousePosition;
            newTouch.currentPosition = newTouch.beginPosition;
            newTouch.lastPosition = newTouch.beginPosition;
            newTouch.beginTime = Time.realtimeSinceStartup;
            newTouch.type = GameTouchType.Move;

            _currentTouch = newTouch;
        }
    }

	protected void UpdateTouches()
	{
        //handle touches
		foreach (Touch currentTouch in Input.touches) 
		{
			switch (currentTouch.phase) 
			{
                case TouchPhase.Began: //finger is first touching screen
					// A touch starts as Unknown; UpdateGameTouch later promotes it to Move by
					// distance or hold time.
					if( ValidTouchStart( currentTouch.position ) &&_currentTouch == null)
					{
						GameTouch newTouch = new GameTouch();
				
						newTouch.isMouse = false;
						newTouch.fingerId = currentTouch.fingerId;
						newTouch.beginPosition = currentTouch.position;
						newTouch.currentPosition = currentTouch.position;
						newTouch.lastPosition = currentTouch.position;
						newTouch.beginTime = Time.realtimeSinceStartup;
                        newTouch.type = GameTouchType.Unknown;

						_currentTouch = newTouch;

                        // Multi-tap touches select on contact; a single tap selects only when it
                        // ends without having become a move.
                        if (currentTouch.tapCount > 1)
                        {
                            ProcessSelectionTap(_manager, currentTouch.position);
                        }
					}	
					break;
                case TouchPhase.Canceled:
                    // Only the tracked finger matters; a system cancel discards a drag through
                    // CancelMovement instead of applying it.
                    if (_currentTouch != null && !_currentTouch.isMouse && _currentTouch.fingerId == currentTouch.fingerId)//system cancel
                    {
                        switch (_currentTouch.type)
                        {
                            case GameTouchType.Move:
                                CancelMovement(_currentTouch);
                                break;
                            default:
                                break;
                        }
                       
						_currentTouch = null;
					}
                    break;
                case TouchPhase.Ended:
					if (_currentTouch != null && !_currentTouch.isMouse && _currentTouch.fingerId == currentTouch.fingerId)
					{
						// The final position is folded in first, so a touch that crosses a
						// threshold on its last frame still ends as a move.
						UpdateGameTouch(_currentTouch, currentTouch);
						
						switch (_currentTouch.type)
						{
							case GameTouchType.Move:
								FinishMovement(_currentTouch);
								break;
							case GameTouchType.Unknown:
							case GameTouchType.Select:
							default:
                                // Non-move touches select at the point where they began, not where
                                // they lifted.
                                ProcessSelectionTap(_manager, _currentTouch.beginPosition);
								break;
						}
						
						_currentTouch = null;
					}
                    break;
                default:
                    // Moved and Stationary phases land here; Stationary still counts, because hold
                    // time alone can promote the touch to Move.
                    if (_currentTouch != null && !_currentTouch.isMouse && _currentTouch.fingerId == currentTouch.fingerId)
                    {
                        UpdateGameTouch(_currentTouch, currentTouch);
                    }
                    break;
			}
		}
	}

	protected void UpdateGameTouch(GameTouch gameTouch, Touch touch)
	{
		//determine if we need to switch between tap-selection mode and drag-to-move mode.
		gameTouch.lastPosition = gameTouch.currentPosition;
		gameTouch.currentPosition = touch.position;
		
		// Both screen points are projected through the main camera, so the distance is in world
		// units.
		float touchMoveDistance = Vector2.Distance( Camera.main.ScreenToWorldPoint(gameTouch.beginPosition), Camera.main.ScreenToWorldPoint(touch.position) ); //Get distance touch has moved

        // Nothing here sets the type back, so once a touch becomes Move it stays Move until it
        // ends.
        if (touchMoveDistance > _manager.HoldToMoveDistanceThreshold // Are we far enough away?
            || (Time.realtimeSinceStartup - gameTouch.beginTime) > _manager.HoldToMoveTimeThreshold) { // Or have we held down for long enough?
			//change to move if the finger has moved a required amount in a given direction or if it has stayed down a required time
			gameTouch.type = GameTouchType.Move;
		}

        switch (gameTouch.type)
        {
            case GameTouchType.Move:
                UpdateMovement(gameTouch);
                break;
            case GameTouchType.Unknown:
            case GameTouchType.Select:
            default:
                break;
        }
    }

    protected void UpdateAutomation()
    {
        // Every queued command runs in the same frame, so a TouchStart, TouchMove and TouchEnd
        // enqueued together complete in one update.
        while (automationCommandQueue.Count > 0)
        {
            AutomationCommand command = automationCommandQueue.Dequeue() as AutomationCommand;
            switch (command.type)
            {
                case AutomationCommandType.Tap:
                    ProcessSelectionTap(_manager, command.position);
                    break;
                // Automation gestures act like mouse gestures with finger 0 and begin in Move.
                // They replace any tracked gesture without the ValidTouchStart check.
                case AutomationCommandType.TouchStart:
                    ProcessSelectionTap(_manager, command.position);
                    GameTouch newTouch = new GameTouch();

                    newTouch.isMouse = true;
                    newTouch.fingerId = 0;
                    newTouch.beginPosition = command.position;
                    newTouch.currentPosition = newTouch.beginPosition;
                    newTouch.lastPosition = newTouch.beginPosition;
                    newTouch.beginTime = Time.realtimeSinceStartup;
                    newTouch.type = GameTouchType.Move;

                    _currentTouch = newTouch;
                    break;
                case AutomationCommandType.TouchMove:
                    // TouchMove and TouchEnd act on _currentTouch, so a TouchStart must come
                    // before them.
                    _currentTouch.lastPosition = _currentTouch.currentPosition;
                    _currentTouch.currentPosition = command.position;
                    UpdateMovement(_currentTouch);
                    break;
                case AutomationCommandType.TouchEnd:
                    FinishMovement(_currentTouch);
                    _currentTouch = null;
                    break;
                default:
                    break;
            }
        }
    }

    public bool ValidTouchStart( Vector2 touchPosition )
	{
        Ray ray = Camera.main.ScreenPointToRay( touchPosition );
		
		// Layers 14 and 15 are cleared from an all-layers mask, so the ray tests every other
		// layer.
		int mask = (1 << 14) | (1 << 15);
		mask = ~mask;//invert so we get all the other stuff
		
		RaycastHit hit;
		bool bHit = Physics.Raycast(ray, out hit, 100f, mask);
		// A start is valid only when the ray hits nothing on those layers within 100 units.
		return !bHit;
	}

	protected void UpdateMovement(GameTouch gameTouch)
	{
        if (_manager.movementEnabled)
        {
            // The polar .y is the angle in [0, 2π) around the manager's position; only the angles
            // are used here.
            Vector2 beginPolar = PolarCoordinates.CartesianToPolar(Camera.main.ScreenToWorldPoint(gameTouch.beginPosition), _manager.transform.position);
            Vector2 currentPolar = PolarCoordinates.CartesianToPolar(Camera.main.ScreenToWorldPoint(gameTouch.currentPosition), _manager.transform.position);
            Vector2 lastPolar = PolarCoordinates.CartesianToPolar(Camera.main.ScreenToWorldPoint(gameTouch.lastPosition), _manager.transform.position);

            float newAngleTouch = beginPolar.y;
            float newAngleCurrentTouch = currentPolar.y;
            float newAngleLastTouch = lastPolar.y;

            // The offset keeps the angle continuous across full turns; the begin angle never gets
            // it.
            newAngleCurrentTouch += gameTouch.offsetRadians;
            newAngleLastTouch += gameTouch.offsetRadians;

            float angleNoOffsetLastToCurrent = Mathf.Abs(newAngleCurrentTouch - newAngleLastTouch);
            float angleLastMinusOffsetCurrent = Mathf.Abs((newAngleCurrentTouch + (2 * Mathf.PI)) - newAngleLastTouch);
            float angleLastPlusOffsetCurrent = Mathf.Abs((newAngleCurrentTouch - (2 * Mathf.PI)) - newAngleLastTouch);

            // If adding or subtracting a full turn brings current closer to last, the drag has
            // crossed the 0/2π seam. Example: last 6.2 and current 0.1 give a direct gap of 6.1,
            // but 0.1 + 2π - 6.2 ≈ 0.18, so the offset grows by 2π and current becomes about 6.38.
            if (angleLastMinusOffsetCurrent < angleNoOffsetLastToCurrent)
            {
                // Unwrapping stops at the edges, keeping the unwrapped current angle between -6π
                // and 6π.
                if ((newAngleCurrentTouch + (2 * Mathf.PI)) < (6 * Mathf.PI))
                {
                    gameTouch.offsetRadians += 2 * Mathf.PI;
                    newAngleCurrentTouch += 2 * Mathf.PI;
                }
            }
            else if (angleLastPlusOffsetCurrent < angleNoOffsetLastToCurrent)
            {
                if ((newAngleCurrentTouch - (2 * Mathf.PI)) > -(6 * Mathf.PI))
                {
                    gameTouch.offsetRadians -= 2 * Mathf.PI;
                    newAngleCurrentTouch -= 2 * Mathf.PI;
                }
            }

            // The manager gets the raw begin angle and the unwrapped current angle, both in
            // radians.
            _manager.SetCurrentMovementRotation(newAngleTouch, newAngleCurrentTouch);
        }
        else
        {
            // While movement is disabled the start point follows the pointer, so a drag continues
            // from its present spot once movement is enabled again instead of jumping.
            gameTouch.resetBeginPosition();
        }
	}
	
	protected void FinishMovement(GameTouch gameTouch)
	{
		_manager.ApplyCurrentMovementRotation();
	}
	
	protected void CancelMovement(GameTouch gameTouch)
	{
		_manager.CancelCurrentMovementRotation();
	}

    protected void ProcessSelectionTap(BlockManager _manager, Vector2 screenPosition)
    { 
        //Dont do it if it's not enabled
        if (_manager.selectionEnabled)
		{
			Ray ray = Camera.main.ScreenPointToRay( screenPosition );
			
			// Unlike ValidTouchStart, this ray tests only the GameCollider layer.
			int mask = 1 << LayerMask.NameToLayer("GameCollider"); //game collider mask
			
			RaycastHit hit;
			bool bHit = Physics.Raycast(ray, out hit, 100f, mask);	//only things that are our game colliders
			if( bHit && hit.collider != null )
			{
				// Hits without a RingCollider are ignored; a hit ring selects its row.
				RingCollider ringCollider = hit.collider.GetComponent( typeof(RingCollider) ) as RingCollider;
				if (ringCollider != null)
				{
                    _manager.ChangeSelection(ringCollider.RowIndex);
				}
			}
		}
    }

    public void ChangeSelectionIn( int amount)
    {
        // In subtracts and Out adds, so calls in one frame cancel out and UpdateQueuedActions
        // applies only the net.
        queuedSelectionChange -= amount;
    }

    public void ChangeSelectionOut( int amount)
    {
        queuedSelectionChange += amount;
    }

    public void AcceptAutomationCommand(AutomationCommand command)
    {
        // Commands run on the next UpdateInput, and only if acceptAutomation is set.
        automationCommandQueue.Enqueue(command);
    }

    #region double-nested
	/// <summary>
	/// Per-gesture state: lastPosition is the previous update's currentPosition, and offsetRadians
	/// holds the whole turns added by UpdateMovement's unwrapping.
	/// </summary>
	protected class GameTouch
	{
        public bool isMouse;
        public Vector2 beginPosition;
		public int fingerId;
		public float beginTime;
        public GameTouchType type;
		
        public Vector2 currentPosition;
        public Vector2 lastPosition;
		public float offsetRadians;

		/// <summary>
		/// Makes the current point the new origin for angle and distance checks; offsetRadians is
		/// left unchanged.
		/// </summary>
		public void resetBeginPosition()
		{
			beginPosition = currentPosition;
			lastPosition = currentPosition;
		}
	}

    public class AutomationCommand
    {
        public AutomationCommand()
        {
        }

        public AutomationCommandType type;
        public Vector2 worldPosition;
        /// <summary>
        /// Converted from world to screen through the main camera on every read, so it follows
        /// camera moves made between enqueueing and processing; the z depth is dropped.
        /// </summary>
        public Vector2 position { get { return Camera.main.WorldToScreenPoint(worldPosition); } }
    }
    #endregion
    #region enums
    protected enum GameTouchType
    {
        /// <summary>
        /// A touch not yet classified; it is treated as a tap when it ends.
        /// </summary>
        Unknown,
        Select,
        Move
    }

    public enum AutomationCommandType
    {
        Tap,
        TouchStart,
        TouchMove,
        TouchEnd
    }
    #endregion
}
