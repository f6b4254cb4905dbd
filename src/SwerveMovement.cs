/*
 * Moves a rigidbody from touch drags: a long-press gesture turns finger movement into a target
 * direction. Update eases the current direction toward that target and steps the body toward it at
 * a fixed speed. The gesture is registered in Start and removed in OnDestroy.
 */
using DigitalRubyShared;
using UnityEngine;

public class SwerveMovement : MonoBehaviour

{
    public Vector2 direction;
	public Vector2 tempDir;

    private float movementSpeed;
    private float dampedSpeed;
	private Vector2 startingPoint;
	private LongPressGestureRecognizer longPress;
	private Rigidbody rigidBody;

    float speed = 5;

    void Start()
    {		
        // Movement uses (-x, 0, -y), so the start direction heads toward -z. The target (0,-100)
        // turns this into +z.
        direction = new Vector2(1, 100);
        tempDir = new Vector2(0, -100);
        rigidBody = GetComponent<Rigidbody>();
        
        longPress = new LongPressGestureRecognizer();
        longPress.MaximumNumberOfTouchesToTrack = 10;
        longPress.StateUpdated += LongPressStateUpdated;
        longPress.ThresholdUnits = 10f;
        longPress.MinimumDurationSeconds = 0.01f;
        FingersScript.Instance.AddGesture(longPress);
    }
    private void OnDestroy()
    {
        FingersScript.Instance.RemoveGesture(longPress);
    }


    void Update()
    {
        var pos = transform.position;
        var posToBe = pos + new Vector3(-direction.x, 0, -direction.y); 
        // The step is capped at speed times deltaTime, 5 units a second; direction mainly sets the
        // heading.
        rigidBody.MovePosition(Vector3.MoveTowards(pos, posToBe, Time.deltaTime * speed));
		
        // Turns at up to 2000 units a second toward the target.
        if (direction != tempDir) direction = Vector2.MoveTowards(direction, tempDir, 2000*Time.deltaTime);
    }

    private void SetDirection(Vector2 dir)
    {
        // Negating here and again in Update means that a drag of (dx, dy) moves the body by (dx,
        // 0, dy).
        tempDir = - dir;
    }

	private void LongPressStateUpdated(GestureRecognizer gesture)
    {
        switch (gesture.State)
        {

            case GestureRecognizerState.Began:
                startingPoint = new Vector2(gesture.FocusX, gesture.FocusY);
                break;
            case GestureRecognizerState.Executing:
                Vector2 OnTouch = new Vector2(gesture.FocusX, gesture.FocusY);
                var distanceMoved = OnTouch - startingPoint;
                SetDirection(distanceMoved);
                // The anchor trails the finger at 100 units a second once it is more than 100
                // away, so a long drag keeps steering without the offset growing without limit.
                if(Vector3.Distance(startingPoint,OnTouch) > 100f)
                    startingPoint = (Vector3.MoveTowards(startingPoint, OnTouch, 100*Time.deltaTime));
                break;

        }

    } 
}
