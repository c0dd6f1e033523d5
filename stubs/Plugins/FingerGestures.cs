// Stand-in for the FingerGestures input plug-in: the gesture and finger event types the scripts receive, and the FingerGestures component.
using UnityEngine;

/// <summary>
/// The component here detects no input and raises no gestures, unlike the plug-in, whose
/// recognizers send the gesture events to the scripts.
/// </summary>
public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection { None = 0, Right = 1, Left = 2, Up = 4, Down = 8, UpperLeftDiagonal = 16, UpperRightDiagonal = 32, LowerRightDiagonal = 64, LowerLeftDiagonal = 128 }

	// The nearest of the eight directions.
	public static SwipeDirection GetSwipeDirection(Vector2 dir)
	{
		if (dir.sqrMagnitude == 0f) return SwipeDirection.None;
		int sector = (int)System.Math.Round(System.Math.Atan2(dir.y, dir.x) / (System.Math.PI / 4)) & 7;
		return new[] { SwipeDirection.Right, SwipeDirection.UpperRightDiagonal, SwipeDirection.Up, SwipeDirection.UpperLeftDiagonal,
			SwipeDirection.Left, SwipeDirection.LowerLeftDiagonal, SwipeDirection.Down, SwipeDirection.LowerRightDiagonal }[sector];
	}
}

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public enum FingerMotionPhase { None, Started, Updated, Ended }

public class Gesture { public Vector2 Position; }

public class TapGesture : Gesture { }

public class DragGesture : Gesture
{
	public ContinuousGesturePhase Phase;
	public Vector2 DeltaMove;
}

public class FingerEvent { public Vector2 Position; }

public class FingerMotionEvent : FingerEvent { public FingerMotionPhase Phase; }

public class FingerUpEvent : FingerEvent { }
