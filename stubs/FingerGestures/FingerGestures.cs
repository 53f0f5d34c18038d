// Stand-in for the FingerGestures asset (v1/v2-style static gesture events), driven by the mouse of the stand-in Input.
using UnityEngine;

public delegate void FingerGesturePositionHandler(Vector2 position);
public delegate void FingerGestureMoveHandler(Vector2 position, Vector2 delta);
public delegate void FingerGestureFingerHandler(int fingerIndex, Vector2 position);
public delegate void FingerGestureFingerTimeHandler(int fingerIndex, Vector2 position, float elapsed);
public delegate void FingerGestureTwoPointsHandler(Vector2 fingerPos1, Vector2 fingerPos2);
public delegate void FingerGestureTwoPointsDeltaHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

/// <summary>
/// Gestures recognised from the mouse, positions in Unity screen coordinates (bottom-left origin):
/// left button = one finger (tap, double tap, drag, long press, stationary), right button = two fingers
/// (drag, long press), middle button = tap of finger 2, scroll wheel = pinch. Rotation is never raised.
/// </summary>
public class FingerGestures
{
    public static event FingerGestureMoveHandler OnDragBegin;
    public static event FingerGestureMoveHandler OnDragMove;
    public static event FingerGesturePositionHandler OnDragEnd;
    public static event FingerGestureMoveHandler OnTwoFingerDragMove;

    public static event FingerGestureFingerHandler OnFingerTap;
    public static event FingerGestureFingerHandler OnFingerDoubleTap;
    public static event FingerGestureFingerHandler OnFingerLongPress;
    public static event FingerGesturePositionHandler OnLongPress;
    public static event FingerGesturePositionHandler OnTwoFingerLongPress;

    public static event FingerGestureFingerHandler OnFingerStationaryBegin;
    public static event FingerGestureFingerTimeHandler OnFingerStationary;
    public static event FingerGestureFingerTimeHandler OnFingerStationaryEnd;

    public static event FingerGestureTwoPointsHandler OnPinchBegin;
    public static event FingerGestureTwoPointsDeltaHandler OnPinchMove;
    public static event FingerGestureTwoPointsHandler OnPinchEnd;

    // A mouse has no rotation gesture: these are subscribed to but never raised.
#pragma warning disable CS0414
    public static event FingerGestureTwoPointsHandler OnRotationBegin;
    public static event FingerGestureTwoPointsDeltaHandler OnRotationMove;
    public static event FingerGestureTwoPointsDeltaHandler OnRotationEnd;
#pragma warning restore CS0414

    // Thresholds of the recognisers.
    const float MoveThreshold = 5f;       // px: beyond this a press is a drag, not a tap/stationary
    const float TapMaxDuration = 0.5f;    // s
    const float DoubleTapInterval = 0.3f; // s between the first tap's release and the second press
    const float LongPressDuration = 1f;   // s

    class Press
    {
        public bool down;
        public Vector2 start;
        public Vector2 last;
        public float startTime;
        public bool moved;       // went further than MoveThreshold from start
        public bool longPressed; // long press already raised for this press
        public bool stationary;  // stationary phase running (left button only)
    }

    static readonly Press[] presses = { new Press(), new Press(), new Press() };
    static float lastTapReleaseTime = float.NegativeInfinity;
    static bool doubleTapArmed;    // a first left tap happened; a second one may make a double tap
    static bool secondPressIsCandidate;
    static bool pinching;

    /// <summary>Called by Host.Step once a frame, after Input.BeginFrame.</summary>
    internal static void HostStep()
    {
        Vector3 m = Input.mousePosition;
        Vector2 pos = new Vector2(m.x, m.y);
        float now = Time.time;

        for (int b = 0; b < 3; b++)
            StepButton(b, pos, now);

        StepWheel(pos);
    }

    static void StepButton(int b, Vector2 pos, float now)
    {
        Press p = presses[b];

        if (!p.down && Input.GetMouseButtonDown(b))
        {
            p.down = true;
            p.start = pos;
            p.last = pos;
            p.startTime = now;
            p.moved = false;
            p.longPressed = false;
            p.stationary = false;
            if (b == 0)
            {
                secondPressIsCandidate = doubleTapArmed && now - lastTapReleaseTime <= DoubleTapInterval;
                p.stationary = true;
                OnFingerStationaryBegin?.Invoke(0, pos);
            }
        }
        else if (p.down)
        {
            bool releasing = Input.GetMouseButtonUp(b) || !Input.GetMouseButton(b);
            Vector2 frameDelta = new Vector2(pos.x - p.last.x, pos.y - p.last.y);
            if (!p.moved && Distance(pos, p.start) > MoveThreshold)
            {
                p.moved = true;
                Vector2 total = new Vector2(pos.x - p.start.x, pos.y - p.start.y);
                if (b == 0)
                {
                    if (p.stationary)
                    {
                        p.stationary = false;
                        OnFingerStationaryEnd?.Invoke(0, pos, now - p.startTime);
                    }
                    OnDragBegin?.Invoke(p.start, total);
                    OnDragMove?.Invoke(pos, total);
                }
                else if (b == 1)
                {
                    OnTwoFingerDragMove?.Invoke(pos, total);
                }
            }
            else if (p.moved)
            {
                if (frameDelta.x != 0f || frameDelta.y != 0f)
                {
                    if (b == 0) OnDragMove?.Invoke(pos, frameDelta);
                    else if (b == 1) OnTwoFingerDragMove?.Invoke(pos, frameDelta);
                }
            }
            else if (!releasing)
            {
                // Held still.
                if (b == 0 && p.stationary)
                    OnFingerStationary?.Invoke(0, pos, now - p.startTime);
                if (!p.longPressed && now - p.startTime >= LongPressDuration)
                {
                    p.longPressed = true;
                    if (b == 0)
                    {
                        OnLongPress?.Invoke(pos);
                        OnFingerLongPress?.Invoke(0, pos);
                    }
                    else if (b == 1)
                    {
                        OnTwoFingerLongPress?.Invoke(pos);
                    }
                }
            }
            p.last = pos;
        }

        if (p.down && (Input.GetMouseButtonUp(b) || !Input.GetMouseButton(b)))
            Release(b, p, pos, now);
    }

    static void Release(int b, Press p, Vector2 pos, float now)
    {
        p.down = false;
        if (b == 0)
        {
            if (p.stationary)
            {
                p.stationary = false;
                OnFingerStationaryEnd?.Invoke(0, pos, now - p.startTime);
            }
            if (p.moved)
                OnDragEnd?.Invoke(pos);
        }

        bool tap = !p.moved && !p.longPressed && now - p.startTime < TapMaxDuration;
        if (!tap)
        {
            if (b == 0) { doubleTapArmed = false; secondPressIsCandidate = false; }
            return;
        }

        OnFingerTap?.Invoke(b, pos);
        if (b == 0)
        {
            if (secondPressIsCandidate)
            {
                OnFingerDoubleTap?.Invoke(0, pos);
                doubleTapArmed = false;
            }
            else
            {
                doubleTapArmed = true;
            }
            secondPressIsCandidate = false;
            lastTapReleaseTime = now;
        }
    }

    static void StepWheel(Vector2 pos)
    {
        float wheel = Input.scrollDelta;
        if (wheel != 0f)
        {
            if (!pinching)
            {
                pinching = true;
                OnPinchBegin?.Invoke(pos, pos);
            }
            // Both finger positions are the single mouse point, and delta is the raw wheel value,
            // whereas FingerGestures reports two real finger positions and the change in the
            // distance between them.
            OnPinchMove?.Invoke(pos, pos, wheel);
        }
        else if (pinching)
        {
            pinching = false;
            OnPinchEnd?.Invoke(pos, pos);
        }
    }

    static float Distance(Vector2 a, Vector2 b)
    {
        float dx = a.x - b.x, dy = a.y - b.y;
        return (float)System.Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>Called by Host.Reset: drops every subscriber and the gesture state.</summary>
    internal static void HostReset()
    {
        OnDragBegin = null; OnDragMove = null; OnDragEnd = null; OnTwoFingerDragMove = null;
        OnFingerTap = null; OnFingerDoubleTap = null; OnFingerLongPress = null;
        OnLongPress = null; OnTwoFingerLongPress = null;
        OnFingerStationaryBegin = null; OnFingerStationary = null; OnFingerStationaryEnd = null;
        OnPinchBegin = null; OnPinchMove = null; OnPinchEnd = null;
        OnRotationBegin = null; OnRotationMove = null; OnRotationEnd = null;
        for (int b = 0; b < presses.Length; b++) presses[b] = new Press();
        lastTapReleaseTime = float.NegativeInfinity;
        doubleTapArmed = false;
        secondPressIsCandidate = false;
        pinching = false;
    }
}
