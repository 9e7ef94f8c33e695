/*
 * Lazily creates one shared instance that builds a SplineInfo for a map node on first request and
 * caches it by the node's identifier. Building gathers every child transform tagged SplineMesh and
 * converts its mesh with ImportSpline.GetWaypoints, passing splinesPerMesh and the negated node
 * position as offset. It then wraps the resulting grids in one SplineInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



/**
 * Load a spline object when requested. Store it until it's no longer needed to
 * save performance.
 */
public class SplineManager {
	private static SplineManager mgr;
	private Dictionary<Guid, SplineInfo> segments = new Dictionary <Guid, SplineInfo>();

	private SplineManager() {

	}
	static int splinesPerMesh = 2;

	public static SplineManager I {
		get {
			if (mgr == null) {
				mgr = new SplineManager();
			}
			return mgr;
		}
	}

	public SplineInfo this [MapNode m] {
		get
		{
			if (segments.ContainsKey (m.nodeIdentifier)) {
				return segments [m.nodeIdentifier];
			} else {
				// We have to pre-build the object.
				List<Vector3[,]> meshes = new List<Vector3[,]>();
				var transforms = m.RelatedNode.GetComponentsInChildren<Transform> ();

				foreach (var t in transforms) {
					if (t.tag == "SplineMesh") {
						Vector3 offset = -m.RelatedNode.transform.position;
						meshes.Add(ImportSpline.GetWaypoints (t.gameObject.GetComponent<MeshFilter> ().mesh, splinesPerMesh, t, offset));
					}
				}

				var splineData = new SplineInfo (meshes);
				segments.Add (m.nodeIdentifier, splineData);
				return segments [m.nodeIdentifier];
			}
		}
	}
}
