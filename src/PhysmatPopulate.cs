/*
 * On Start, gives every child collider the same physics material and unlocks all rigidbody
 * constraints except under a ColorPlayer.
 */
using System.Linq;
using UnityEngine;

public class PhysmatPopulate : MonoBehaviour
{
	public PhysicMaterial mat;

	private void Start()
	{
		foreach (Collider collider in GetComponentsInChildren<Collider>())
		{
			collider.sharedMaterial = mat;
			if(collider is MeshCollider mc && mc.GetComponent<ColorableItem>())
			{
				// Colourable mesh colliders take their MeshFilter's mesh and become convex.
				mc.sharedMesh = mc.GetComponent<MeshFilter>().mesh;
				mc.convex = true;
			}
		}

		foreach (var x in GetComponentsInChildren<Rigidbody>().Where(x=>!x.GetComponentInChildren<ColorPlayer>()))
		{
			x.constraints = RigidbodyConstraints.None;
		}
	}
}
