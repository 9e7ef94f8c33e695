/*
 * Represents one placed map piece with a position, its prototype, a rotation in quarter turns, the
 * spawned object and links to the nodes it leads to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapNode
{
    #region Properties

    public Vector3 Position;
    public PrefabPrototype NodePrefab;
    private int _rotation;
    public int Rotation 
    { 
		get
		{
			return _rotation;
		}
		set
		{
			// The value is kept modulo 4, e.g. 5 stores 1, so it can index the prototype's four
			// identifiers.
			_rotation = value % 4; 
		} 
	}
    public Guid nodeIdentifier
	{
		get { return NodePrefab.nodeIdentifier[Rotation]; }
	}
	public GameObject RelatedNode;
	public List<MapNode> NodeExits = new List<MapNode> ();

    #endregion Properies
}
