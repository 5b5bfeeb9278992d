/*
 * Builds a fan mesh at start. Vertex 0 stays at the origin, and each further vertex is point
 * turned about Z by a further -360/numberOfPoints degrees. Each triangle joins the centre with two
 * neighbouring rim vertices.
 */
using UnityEngine; using System.Collections;



[RequireComponent (typeof (MeshFilter), typeof (MeshRenderer))]

public class Star : MonoBehaviour

{



	public Vector3 point = Vector3.up;

	public int numberOfPoints = 10;



	Mesh mesh;

	Vector3[] vertices;

	int[] triangles;



	void Start ()

	{

		GetComponent<MeshFilter>().mesh = mesh = new Mesh ();

		

		mesh.name = "Star Mesh";

		

		vertices = new Vector3[numberOfPoints + 1];

		triangles = new int[numberOfPoints * 3];

		// With the default 10 points this gives 11 vertices, 30 indices and a step of -36 degrees.
		float angle = -360.0f/numberOfPoints;

		

		for (int i = 1; i < vertices.Length; i++)

		{

			vertices[i] = Quaternion.Euler(0, 0, angle*(i-1)) * point;

			triangles[i*3-2] = i;

			

			triangles[i*3-1] = i+1;

		}

		

		// The last triangle would name vertex numberOfPoints+1, which does not exist, so it wraps
		// to 1. Each triangle's first index is left at 0, the centre.
		triangles[triangles.Length-1] = 1;

		

		mesh.vertices = vertices;

		mesh.triangles = triangles;

	}



	void Update ()

	{

	}

}
