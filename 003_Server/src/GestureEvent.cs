/*
 * Turns touches during a running battle into actions for the first actor. Finger motion is
 * measured from where the touch started; once it passes a small threshold, its vertical sign makes
 * that actor jump or climb. After that the touch can trigger no further swipe or tap until the
 * finger lifts. Taps raycast the Player layer to catch a bird or make melee allies strike.
 */
using UnityEngine;
using System;

public class GestureEvent : MonoBehaviour {

    Vector2 startedPosition = Vector2.zero;
    /// <summary>
    /// Cleared after one swipe and set again on finger up, so each touch gives at most one swipe.
    /// </summary>
    bool canSwipe = true;
	
    void OnTap(TapGesture gesture)
    {
        if (canSwipe && Battle.CurrentPhase == Battle.Phase.Running)
            Pick(gesture.Position);
    }

    /// <summary>
    /// Actor 0 is taken as the player. In the tutorial (WillEnter 1 with at most two actors) each
    /// swipe also resumes time and marks that guide step done.
    /// </summary>
    void OnSwipeActor(FingerGestures.SwipeDirection direction)
    {
        if (direction == FingerGestures.SwipeDirection.Up)
        {
            Actor player = ActorManager.Get(0);
            if (player != null)
                player.OnJump();

            if (Global.WillEnter == 1 && ActorManager.Count <= 2)
            {
                Battle.TimeScale = 1;
                RookieGuide.Save(RookieGuide.Phase.DodgeUp, true);
            }
            
        }
        else if (direction == FingerGestures.SwipeDirection.Down)
        {
            Actor player = ActorManager.Get(0);
            if (player != null)
                player.OnClimb();

            if (Global.WillEnter == 1 && ActorManager.Count <= 2)
            {
                Battle.TimeScale = 1;
                RookieGuide.Save(RookieGuide.Phase.DodgeDown, true);
            }
        }
    }

    /// <summary>
    /// Returns Up when the library gives both upper diagonals combined and Down for both lower
    /// ones; anything else passes through.
    /// </summary>
    private FingerGestures.SwipeDirection GetSwipeDirection(ref Vector2 dir)
    {
        FingerGestures.SwipeDirection ret = FingerGestures.GetSwipeDirection(dir);
        if (ret == (FingerGestures.SwipeDirection.UpperLeftDiagonal | FingerGestures.SwipeDirection.UpperRightDiagonal))
            return FingerGestures.SwipeDirection.Up;
        else if (ret == (FingerGestures.SwipeDirection.LowerRightDiagonal | FingerGestures.SwipeDirection.LowerLeftDiagonal))
            return FingerGestures.SwipeDirection.Down;
        
        return ret;
    }

    void OnFingerMove(FingerMotionEvent e)
    {
        if (Battle.CurrentPhase != Battle.Phase.Running)
            return;

        if(e.Phase == FingerMotionPhase.Started || e.Phase == FingerMotionPhase.Ended)
        {
            // The start point is reset on both touch start and end, so each new touch is measured
            // from its own start.
            startedPosition = e.Position;
        }
        else if(e.Phase == FingerMotionPhase.Updated)
        {
            if (!canSwipe)
                return;

            // Get the vector that describes the swipe that has occurred
            Vector2 deltaOverall = e.Position - startedPosition;

            // sqrMagnitude of a vector is the sum of all the components squared. 
            // it is cheaper to compute than magnitude
            if (deltaOverall.sqrMagnitude > 5.6f /*minSwipeDistPixels*/)
            {
                // finger has moved further than the threshold distance. 
                // test for Up and Down directions
                FingerGestures.SwipeDirection direction = FingerGestures.SwipeDirection.None;
                if (deltaOverall.y > 0)
                    direction = FingerGestures.SwipeDirection.Up;
                else if (deltaOverall.y < 0)
                    direction = FingerGestures.SwipeDirection.Down;

                if (direction != FingerGestures.SwipeDirection.None)
                {
                    OnSwipeActor(direction);
                    canSwipe = false;
                }
            }
        }
    }

    void OnFingerUp(FingerUpEvent e)
    {
        canSwipe = true;
    }

    static void Pick(Vector2 pt)
    {
        Ray ray = Camera.main.ScreenPointToRay(pt);
        RaycastHit hit;

        // Only colliders on the Player layer, up to the camera's far plane, are hit.
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("Player")))
        {
            Bird bird = hit.collider.GetComponent<Bird>();
            if (bird != null && !bird.IsDead)
            {
                bird.WasArrested();
            }
            else
            {
                Actor normal = hit.collider.GetComponent<Actor>();
                // When the hit collider is not a bird and is a non-prey actor, the first actors in
                // melee use their strike skill.
                if (normal != null && !normal.ai.IsPrey)
                {
                    // At most three actors and never the last one: with 2 actors only index 0 is
                    // checked.
                    for (int i = 0; i < 3 && i < ActorManager.Count - 1; ++i)
                    {
                        normal = ActorManager.Get(i);
                        if (normal != null && normal.ai.CurrentBehavior == AI.Behavior.Melee)
                        {
                            SkStrike sk = normal.normlSkill as SkStrike;
                            if (sk != null)
                                sk.Click();
                        }
                    }
                }
            }
        }
    }
}
