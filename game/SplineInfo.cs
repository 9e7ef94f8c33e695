/*
 * Precomputes, for each spline row of each node grid, a polyline of sampled Bezier points and its
 * running arc length, so a position can later be found by distance along the curve. The
 * constructor fills interpolatedPoints, progresses and lengths with matching [mesh][spline]
 * indices. getPos binary-searches the running lengths and interpolates linearly between the two
 * surrounding points.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplineInfo {
	private const int resolution = 10;
	public List<Vector3[,]> splineNodes;
	public List<List<Vector3[] > > interpolatedPoints = new List<List<Vector3[] > > ();
	public List<List<float> > lengths = new List<List<float> > ();
	public List<List<float[]> >  progresses = new List<List<float[]> > ();

	public SplineInfo (List<Vector3[,]> splines) {
		splineNodes = splines;
		foreach (var splineMesh in splineNodes) {
			var progressForMesh = new List<float[]> ();
			var lengthsForMesh = new List<float> ();
			var interpolatedForMesh = new List<Vector3[] > ();
			for (int spline = 0; spline < splineMesh.GetLength(0); ++spline) {
				
				// Construct the interpolation
				List<Vector3> newPoints = new List<Vector3> ();
				newPoints.Add (splineMesh [spline, 0]);

				// Loop through the spline nodes, building a bezier curve for each segment
				for (int j = 1; j < splineMesh.GetLength(1) -  2; j += 2) {
					// Each segment uses nodes j and j+2 as its end arguments and differences with
					// nodes j-1 and j+1 for the other two; with 5 nodes per row only j = 1 runs,
					// and node 4 is appended after the loop.
					Bezier bezier = new Bezier (
						                 splineMesh [spline, j],
						                 splineMesh [spline, j] - splineMesh [spline, j - 1],
						                 splineMesh [spline, j + 1] - splineMesh [spline, j + 2],
						                 splineMesh [spline, j + 2]);
					
					// Interpolate between the splinenodes
					for (int p = 0; p < resolution; p++) {
						newPoints.Add (bezier.GetPointAtTime (p * 0.1f));
					}
				}
				newPoints.Add (splineMesh [spline, splineMesh.GetLength (1) - 1]);
				interpolatedForMesh.Add (newPoints.ToArray());

				// Construct the progress array for distance accounting
				float currentLength = 0.0f;
				var progress = new List<float> ();
				progress.Add (0.0f);
				// progress[k] is the polyline length from point 0 to point k, so it never
				// decreases and its last entry equals the total stored in lengths.
				for (int j = 1; j < newPoints.Count; j++) {
					currentLength += (newPoints [j] - newPoints [j - 1]).magnitude;
					progress.Add (currentLength);
				}

				lengthsForMesh.Add (currentLength);
				progressForMesh.Add (progress.ToArray());
			}
			progresses.Add (progressForMesh);
			interpolatedPoints.Add(interpolatedForMesh);
			lengths.Add (lengthsForMesh);
		}
	}

	/// <summary>
	/// Returns the first index in s..e whose running length is at least value, or e if there is
	/// none; for example, prg {0,1,3,6} with value 2 narrows to (2,3), then (2,2), and returns 2.
	/// </summary>
	private int getIdx(int s, int e, float  value, float[] prg) {
		if (e == s) return e;
		if (value <= prg [(s + e) / 2]) {
			return getIdx (s, (s + e) / 2, value, prg);
		}
		else {
			return getIdx ((s + e) / 2 + 1, e, value, prg);
		}
	}

	public Vector3 getPos(int splineMeshNum, int spline, float distance, out bool success) {
		success = false;
		float maxLength = lengths[splineMeshNum][spline];
		float[] progress = progresses[splineMeshNum][spline];
		Vector3[] points = interpolatedPoints[splineMeshNum][spline];
		int idx = getIdx (0, progress.Length - 1, distance, progress);

		// Stepping back picks the segment that ends at the found index; continuing the example,
		// idx 1 gives localDistance 1 over a segment of length 2, so t is 0.5.
		if (idx > 0) {
			idx--;
		}

		if (distance > maxLength) {
			return Vector3.zero;
		}

		float localDistance = distance - progress [idx];
		float localLength = (points [idx + 1] - points [idx]).magnitude;
		success = true;
		return Vector3.Lerp (points [idx], points [idx + 1], localDistance / localLength);
	}
}
