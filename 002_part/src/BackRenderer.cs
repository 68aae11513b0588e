/*
 * Draws a slightly enlarged copy of this object's mesh in flat black every frame to outline it.
 * With cullFront the shader culls front faces, so only the enlarged back faces show at the edges.
 * Otherwise both sides are drawn with a depth offset. Start builds the material and hides it from
 * the scene.
 */
using UnityEngine;
using System;

[Serializable]
public class BackRenderer : MonoBehaviour
{
	private Material backMaterial;
	private Mesh mesh;
	public Vector3 scaleV = new Vector3(1.02f, 1.02f, 1.02f);
	public bool cullFront = true;
	
	public virtual void Start () 
	{
		if (cullFront)
			backMaterial = new Material( "Shader \"LANLEDOR/Back scaled\" { SubShader { Pass { Material { Diffuse (0,0,0,1) } Blend Off Cull Front Fog { Mode Off } } } }" );
		else
			backMaterial = new Material("Shader \"LANLEDOR/Back scaled\" { SubShader { Pass { Material { Diffuse (0,0,0,1) } Blend Off Cull Off Offset -1,-10 Fog { Mode Off } } } }");
		
		backMaterial.hideFlags = HideFlags.HideAndDontSave;
		backMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		
		MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
		mesh = filter.mesh;
	}
	
	public virtual void LateUpdate () 
	{
		// The inverse of worldToLocalMatrix is the local-to-world matrix. The scale is applied in
		// local space first, so a scaleV of 1.02 enlarges the mesh by 2% about its pivot.
		Matrix4x4 m = transform.worldToLocalMatrix.inverse * Matrix4x4.Scale(scaleV);
		int i;
		for(i = 0; i < mesh.subMeshCount; i++)
			Graphics.DrawMesh(mesh, m, backMaterial, 0, null, i);
	}
	
	public virtual void OnDestroy () 
	{
		// Nothing else unloads the hidden material and shader, so they go with this object.
		if (backMaterial != null)
		{
			Destroy(backMaterial.shader);
			Destroy(backMaterial);
		}
	}
}
