/*
 * Drives the board with random actions instead of player input. Every three seconds it may select
 * a random ring, then shifts the columns by a random amount.
 */
using System;
using UnityEngine;

public class InputControllerDemo : IInputController
{
    protected BlockManager blockManager;
    protected static readonly float tickTime = 3f;
    protected float timePassed;

    public InputControllerDemo(BlockManager manager)
    {
        blockManager = manager;
    }

    public void UpdateInput()
    {
        timePassed += Time.deltaTime;

        if (timePassed > tickTime)
        {
            timePassed = 0f;

            int doWhat = UnityEngine.Random.Range(0, 2);

            switch (doWhat)
            {
                case 0:
                    // The int overload excludes its upper bound, so rows 0 to NumRings - 2 can be
                    // picked.
                    int ringRow = UnityEngine.Random.Range(0, blockManager.NumRings - 1);
                    if (blockManager.selectionEnabled)
                    {
                        blockManager.ChangeSelection(ringRow);
                    }
                    break;
                case 1:
                    break;
            }

            // The shift covers about half the columns either way: with 8 columns it is Range(-4,
            // 4), so -4 to 3.
            int direction = UnityEngine.Random.Range(blockManager.NumColumns / -2, blockManager.NumColumns - (blockManager.NumColumns / 2));
            if (blockManager.movementEnabled)
            {
                blockManager.MoveRight(direction);
            }
        }
    }
}
