/*
 * Scrolls content along local z as a finger drags vertically, and keeps a scrollbar in step.
 * OnHold moves SwipeTransform by the drag delta each frame. After release, Update starts
 * DampMovment, which repeats the last delta with a speed that falls by dampingForce per second
 * until it reaches zero.
 */
using UnityEngine;
using System.Collections;

public class MenuSwipeContent : Touchable
{
	#region Public Variables
	public float maxOffset = 2;
	public float minOffset = -2;
	public float speed = 10f;
	public Vector3 prevPosition = Vector3.zero;
	public Vector3 deltaPosition = Vector3.zero;
	public Vector3 goalPosition = Vector3.zero;
    public Transform SwipeTransform;
    public float offset=0;
    public float dampingForce=1;
    public Transform BarTransform;
    public float barMaxOffset;
    public float barMinOffset;
	#endregion
	#region Private Variables
    private bool isHold=false;
    private bool movmentStart = false;
    private float slowSpeed = 0;
	#endregion
	#region Public Functions
	#endregion
	#region Private Functions
	private IEnumerator DampMovment()
    {
        
        // With speed 10 and dampingForce 1, the glide lasts about ten seconds.
        while (slowSpeed > 0)
        {
            UpdatePosition(slowSpeed);
            slowSpeed -= dampingForce * Time.deltaTime;
            yield return 0;
        }
    }
	#endregion
	#region Virtual Functions
	// Use this for initialization
	void Start ()
	{
        
	}

    

	// Update is called once per frame
	void Update ()
	{
        // isHold is cleared at the end of every frame and set again by OnHold, so the first frame
        // without a hold after a touch counts as the release.
        if (!isHold && movmentStart)
        {
            slowSpeed = speed;
            StopCoroutine("DampMovment");
            StartCoroutine("DampMovment");
            movmentStart = false;
        }
        
        isHold = false;
	}
    
    public override void OnTouch()
    {
        
      
    }
	public override void OnTouch(Vector3 position)
    {
        
        prevPosition = position;
        isHold = true;
        movmentStart = true;
        slowSpeed = 0;
        
    }
	
	public override void OnHold(Vector3 position)
	{
		if(movmentStart)
        {
			base.OnHold(position);
			
			deltaPosition = position - prevPosition;
			
			UpdatePosition(speed);
			
			prevPosition = position;
            isHold = true;
        }
	}
	public void UpdatePosition(float multiplier)
	{
        Vector3 lPos = SwipeTransform.localPosition;
        // The lerp factor, multiplier times deltaTime, moves part of the way toward z plus the
        // drag delta, and the result is then clamped to minOffset through maxOffset.
        lPos.z = Mathf.Lerp(SwipeTransform.localPosition.z,SwipeTransform.localPosition.z + deltaPosition.y,multiplier * Time.deltaTime);
        lPos.z = Mathf.Clamp(lPos.z, minOffset, maxOffset);
        SwipeTransform.localPosition = lPos;
        float scrollRatio = (lPos.z - minOffset) / (maxOffset-minOffset);
		
		
		lPos = BarTransform.localPosition;
		
		// The bar moves opposite to the content: content at maxOffset gives a ratio of 1 and puts
		// the bar at barMinOffset.
		lPos.z = barMinOffset + (barMaxOffset-barMinOffset) * (1-scrollRatio);
		
		BarTransform.localPosition = lPos;
	}
	#endregion
}
