/*
 * Draws a tinted custom mesh sized to the parent sprite's width, rebuilding its material and
 * vertices every LateUpdate.
 */
using UnityEngine;

public class MeshCreator : MonoBehaviour {

	private float width;
	private float height;

	private Mesh mesh;
	private SpriteRenderer rend;
	public Color color;
	public Material mat;

	public Vector3[] newVertices;
	public Vector2[] newUV;
	public int[] newTriangles;

	void Awake () {
		gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>();
		mesh = new Mesh();
		GetComponent<MeshRenderer>().material = new Material(mat);
		GetComponent<MeshRenderer>().material.color = color;
		rend = GetComponentInParent<SpriteRenderer>();
	}

	void LateUpdate ()
	{
		// The old material copy is destroyed before the new one is made, so only one instance
		// exists at a time and color changes apply each frame.
		Destroy(GetComponent<MeshRenderer>().material);
		GetComponent<MeshRenderer>().material = new Material(mat);
		GetComponent<MeshRenderer>().material.color = color;
		float width = rend.bounds.extents.x;
		Vector3[] scaledV = new Vector3[newVertices.Length];
		for(int i = 0; i < newVertices.Length; i++)
		{
			// Vertices are scaled by the sprite's world half-width and divided by the parent's
			// world x scale.
			scaledV[i] = newVertices[i] * width * (1/transform.parent.lossyScale.x);
		}
		GetComponent<MeshFilter>().mesh = mesh;
		
		mesh.vertices = scaledV;
		mesh.uv = newUV;
		mesh.triangles = newTriangles;
	}
}
