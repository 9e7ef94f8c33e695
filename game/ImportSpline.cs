using UnityEngine;


/// <summary>
/// Class to generate splines from meshes to be reimported into other meshes
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class ImportSpline : MonoBehaviour {
	public int  StartPoint        = 0;
	public int  NumberOfWaypoints = 0;
	public float YAxisOffset       = 0.0f;
	public bool  DoubleSpline      = false;
	private bool bCalculatedW      = false;

	void Start () {
		bCalculatedW = false;
	}

	public Vector3[,] GetWaypoints(int num) //Generate waypoints for the first mesh
	{
		Mesh mMesh = this.GetComponent<MeshFilter>().sharedMesh;
		if (mMesh == null)
			throw new System.Exception("Missing spline mesh");
		return GetWaypoints(mMesh, num, this.transform, Vector3.zero);
	}

	public static Vector3[,] GetWaypoints(Mesh mMesh, int num, Transform transform, Vector3 posmod) //Calculates waypoints for dynamically generated meshes
	{
		Vector3[,] waypoints;
		Vector3[] points = GetPoints(mMesh, transform, posmod);
		// The number of vertices must divide exactly into num splines of equal length.
		if (points.Length % num != 0)
			throw new System.Exception("Waypoints do not divide by num param");
		int pointsPerSpline = points.Length / num;
		waypoints = new Vector3[num, pointsPerSpline];
		for (int i = 0; i < points.Length; i++)
		{
			// Points are split in order, so spline k gets the k-th block of pointsPerSpline
			// points.
			waypoints[i / pointsPerSpline, i % pointsPerSpline] = points[i];
		}
		return waypoints;

	}

	public float getDistance(int spnum, int num)
	{
		//This function will easily get us the distance between 2 points
		//However, it is slow when we are doing stuff since it recalculates (and possibly recreates) the waypoint movement route constantly
		Vector3[,] waypoints = GetWaypoints(num);
		float dist = 0;
		// Only pairs (0,1), (2,3) and so on are summed, so the gaps between pairs are not counted.
		for (int i = 0; i < waypoints.GetLength(1) - 1; i += 2)
		{
			dist += (waypoints[spnum, i + 1] - waypoints[spnum, i]).magnitude;
		}
		return dist;
	}

	static Vector3[] GetPoints(Mesh mMesh, Transform transform, Vector3 posmod) {
		// These locals hide the instance fields, so the inspector's offset and start point are
		// never used here.
		float YAxisOffset = 0.0f;
		int StartPoint = 0;
		Vector3[] points = (Vector3[])mMesh.vertices.Clone(); //Original stored waypoints
		// Update the points to match the position/scale/rotation of object
		for (int i = 0; i < points.Length; i++)
		{
			// The point is scaled before it is rotated, and scaling uses local scale only, not any
			// parent scale.
			points[i].x *= transform.localScale.x;
			points[i].y *= transform.localScale.y;
			points[i].z *= transform.localScale.z;
			points[i] = transform.rotation * points[i];
			points[i] += transform.position + posmod;
			points[i].y += YAxisOffset;
		}
		if (StartPoint < 0 || StartPoint >= points.Length)
		{
			int old = StartPoint;
			StartPoint = 0;
			throw new System.Exception("There is no Waypoint number " + old);
		}
		// The array is rotated so that StartPoint comes first, e.g. with 5 points and a start of 2
		// the order becomes 2,3,4,0,1.
		if (StartPoint != 0)
		{
			Vector3[] tmp = (Vector3[])points.Clone();
			int len = points.Length;

			for (int i = StartPoint; i < len; i++)
				points[i - StartPoint] = tmp[i];
			for (int i = 0; i < StartPoint; i++)
				points[len - StartPoint + i] = tmp[i];
		}

		return points; //Relative positions of points on arcs
	} 

}
