/*
 * Turns the particle renderer's mesh toward the camera before each render by rewriting the
 * vertices of a private copy.
 */
using UnityEngine;

[RequireComponent (typeof(ParticleSystemRenderer))]
public class WFX_ParticleMeshBillboard : MonoBehaviour {
	private Mesh mesh;
	
	private Vector3[] vertices;
    private Vector3[] rvertices;
    
    void Awake () {
		// Works on a copy so that rewriting its vertices leaves the shared mesh asset unchanged.
		mesh = Instantiate(GetComponent<ParticleSystemRenderer>().mesh);
        GetComponent<ParticleSystemRenderer>().mesh = mesh;
        
        vertices = new Vector3[mesh.vertices.Length];
        for (int i = 0; i < vertices.Length; ++i)
            vertices[i] = mesh.vertices[i];
        rvertices = new Vector3[vertices.Length];
    }
    
	void OnWillRenderObject () {
		if (mesh == null || Camera.current == null)
			return;

		Quaternion rotation = Quaternion.LookRotation(Camera.current.transform.forward, Camera.current.transform.up);
        Quaternion invRotation = Quaternion.Inverse(transform.rotation);
        // Rotates each vertex to the camera's orientation, then by the inverse of the object's
        // rotation, so the object's own rotation cancels out.
        for (int i = 0; i < rvertices.Length; ++i) {
            rvertices[i] = rotation * vertices[i];
            rvertices[i] = invRotation * rvertices[i];
        }
        mesh.vertices = rvertices;
	}
}
