/*
 * Places one HUD element in world space whenever UpdateElement runs, which Hud.UpdateHud does for
 * each element under the HUD and which also works in edit mode. An element either snaps to a
 * viewport anchor just past the main camera's near plane or pins to the renderer bounds of
 * ParentObject.
 */
using UnityEngine;

[ExecuteInEditMode] //in engine
[AddComponentMenu("Utilities/HudElementController")]
public class HudElementController : MonoBehaviour 
{
	public Transform ParentObject;
	public bool IsHeightRelative;
	public bool IsWidthRelative;

	public bool IsScreenAligned;
	public enum BorderPart
	{
		LeftBottom,
		LeftMiddle,
		LeftTop,
		TopMiddle,
		RightTop,
		RightMiddle,
		RightBottom,
		BottomMiddle
	}
	public BorderPart AlignPosition;

	public Vector3 ObjectRelativeOffset = Vector3.zero;
	public Vector3 ScreenPositionOffset = Vector3.zero;
	public float WidthScale = 1.0f;
	public float HeightScale = 1.0f;
	public float Zdistance = 0.8f;
	public float ZdistanceOffset = 0.0f;
	public bool Updated = false;

	void Start () 
	{

	}
	
	void Update () 
	{
	}
	void LateUpdate () 
	{

	}

	public void UpdateElement()
	{
		// For example, a near plane of 0.3 and an offset of 0.05 put the element 0.35 units ahead;
		// screen alignment wins over pinning.
		Zdistance = Camera.main.nearClipPlane + ZdistanceOffset;
		if (IsScreenAligned) { this.transform.position = AlignToScreen();}
		else if (ParentObject != null) 
		{ this.transform.position = PinToObject();}
	}

	private Vector3 AlignToScreen()
	{
		Vector3 position = Vector3.zero;
		switch(AlignPosition)
		{
		case BorderPart.LeftBottom:
			position = new Vector3(0.0f, 0.0f, Zdistance);
			break;
		case BorderPart.LeftMiddle:
			position = new Vector3(0.0f, 0.5f, Zdistance);
			break;
		case BorderPart.LeftTop:
			position = new Vector3(0.0f, 1.0f, Zdistance);
			break;
		case BorderPart.TopMiddle:
			position = new Vector3(0.5f, 1.0f, Zdistance);
			break;
		case BorderPart.RightTop:
			position = new Vector3(1.0f, 1.0f, Zdistance);
			break;
		case BorderPart.RightMiddle:
			position = new Vector3(1.0f, 0.5f, Zdistance);
			break;
		case BorderPart.RightBottom:
			position = new Vector3(1.0f, 0.0f, Zdistance);
			break;
		case BorderPart.BottomMiddle:
			position = new Vector3(0.5f, 0.0f, Zdistance);
			break;
		}

		// The offset is in viewport units: x = 0.1 shifts the element a tenth of the screen width,
		// and z adds depth.
		return Camera.main.ViewportToWorldPoint(position + (ScreenPositionOffset));
	}

	private Vector3 PinToObject()
	{
		Vector3 pinnedPosition = Vector3.zero;
		// Without a renderer, the base stays at the world origin and only the offset applies.
		if (ParentObject.renderer != null)
		{
			Bounds objectBounds = ParentObject.renderer.bounds;
			float objectWidth = objectBounds.size.x;
			float objectHeight = objectBounds.size.y;
			pinnedPosition = ParentObject.position;

			// For example, a width of 2 and a WidthScale of 0.5 move the element one unit along
			// the parent's right.
			if (IsWidthRelative) { pinnedPosition += ParentObject.transform.right * objectWidth * WidthScale; }
			if (IsHeightRelative) { pinnedPosition += ParentObject.transform.up * objectHeight * HeightScale; }
		}

		// The offset is turned by this element's own rotation and scale, not the parent's.
		return (pinnedPosition + this.transform.localToWorldMatrix.MultiplyVector(ObjectRelativeOffset));
	}
}
