using UnityEngine;
using System.Collections;

[System.Serializable]
public class MaterialQueue
{
	public Material material;
	public int Queue;
}

[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class MaterialQueueController : MonoBehaviour {

	#region Varible publiques
	public MaterialQueue[] queue;
	#endregion

	/// <summary>
	/// Writes to the shared Material assets, so the render queue change also applies to other
	/// renderers using them.
	/// </summary>
	private void Start ()
	{
		foreach (MaterialQueue q in queue)
		{
			q.material.renderQueue = q.Queue;
		}
	}
	
	private void Update ()
	{
		//Sert juste à voir l'input Queue dans le editor en temps réel ;-)
	}
}
