/*
 * Holds the HUD root one unit in front of the main camera, shifted by PositionOffset along the
 * camera's axes and facing the camera. SetControllerPosition also parents the root to the camera
 * so that it follows it.
 */
using UnityEngine;

[AddComponentMenu("Utilities/HudPositionController")]
[ExecuteInEditMode] //in engine
public class HudPositionController : MonoBehaviour 
{
	public Vector3 PositionOffset = Vector3.zero;
	// Use this for initialization
	void Start () 
	{
		Vector3 cameraPosition = Camera.main.transform.position;
		cameraPosition += Camera.main.transform.forward;
		this.transform.position = cameraPosition;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SetControllerPosition()
	{
		UpdateController();
		// Parenting after positioning keeps the computed offset as the local offset while the
		// camera moves.
		this.transform.parent = Camera.main.transform;
	}

	public void UpdateController()
	{
		if (Camera.main != null)
		{
			Vector3 cameraPosition = Camera.main.transform.position;
			cameraPosition += Camera.main.transform.forward;
			
			cameraPosition += PositionOffset.x * Camera.main.transform.right;
			cameraPosition += PositionOffset.y * Camera.main.transform.up;
			cameraPosition += PositionOffset.z * Camera.main.transform.forward;

			this.transform.position = cameraPosition;
			
			// Looking at a point behind itself along the camera's forward turns the root's forward
			// toward the camera.
			this.transform.LookAt(this.transform.position - Camera.main.transform.forward, Camera.main.transform.up);
		}
	}
}
