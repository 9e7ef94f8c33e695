/*
 * Describes map piece prototypes: a size, one entrance and several exits given as
 * direction-plus-field points, the prefab to spawn, and one identifier per rotation.
 */
using UnityEngine;
using System;

[Serializable]
public class ConnectionPoint
{
    public WorldDirection Direction;
    public int Field;
}

[Serializable]
public class PrefabPrototype
{
    public int Width;
    public int Height;
	public ConnectionPoint Entrance;
	public ConnectionPoint[] Exits;
	public GameObject Prefab;
	public Guid[] nodeIdentifier { get { return nodeIdentifierTab; } }
	/// <summary>
	/// A new set of four is generated for each instance, so MapNode can index it by rotation 0 to
	/// 3.
	/// </summary>
	private Guid[] nodeIdentifierTab = new Guid[] 
		{
		Guid.NewGuid(), 
		Guid.NewGuid(), 
		Guid.NewGuid(),
		Guid.NewGuid()
	};
}
