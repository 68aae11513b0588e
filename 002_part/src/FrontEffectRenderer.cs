/*
 * While isRendered is set, each LateUpdate scrolls the texture offsets of frontMaterial over time
 * and redraws this object's own mesh, fetched from its MeshFilter in Start, slightly enlarged with
 * that material, so the effect shows as a shell over the object.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class FrontEffectRenderer : MonoBehaviour
{
	public UnityEngine.Material frontMaterial;
	public Vector3 scaleV;
	public float texMoveX;
	public float texMoveY;
	public bool isRendered;
	public float blinkPerSec;

		private UnityEngine.Mesh mesh;

	public FrontEffectRenderer()
	{
		// 1.03 on every axis draws the copy 3% larger, so it sits just outside the original
		// surface.
		scaleV = new Vector3(1.03f, 1.03f, 1.03f);
		texMoveY = 2f;
		blinkPerSec = 1f;
	}
		
	public virtual void Awake()
	{
	}
		
	public virtual void Start()
	{
		UnityEngine.MeshFilter filter = (UnityEngine.MeshFilter)GetComponent(typeof(UnityEngine.MeshFilter));
		mesh = filter.mesh;
	}

		public virtual void LateUpdate()
	{
		if (isRendered)
		{
			float blink = Mathf.Abs(Mathf.Sin(Time.time * (blinkPerSec * (float)Math.PI)));
			blink = Mathf.Abs(Mathf.Sin(Time.time * 6.2831854820251465f));
			UnityEngine.Vector2 subTexOffset = new Vector2(texMoveX, texMoveY) * Time.time;
			UnityEngine.Vector2 mainTexOffset = new Vector2(texMoveY, texMoveY) * Time.time;
			if (frontMaterial != null)
			{
				frontMaterial.SetTextureOffset("_MainTex", mainTexOffset / 2);
				frontMaterial.SetTextureOffset("_SubTex1", subTexOffset);
			}
			// The inverse of worldToLocalMatrix is the local-to-world transform; the scale is
			// applied first, in local space around the pivot.
			UnityEngine.Matrix4x4 matrix = gameObject.transform.worldToLocalMatrix.inverse * Matrix4x4.Scale(scaleV);
			int subMesh = 0;
			while (subMesh < mesh.subMeshCount)
			{
				UnityEngine.Graphics.DrawMesh(mesh, matrix, frontMaterial, 0, null, subMesh);
				subMesh++;
			}
		}
	}

		public virtual void Main()
	{
	}
}
