/*
 * Places decal textures on each submesh of a car mesh, one material per submesh. Awake fills every
 * decal slot with one shared, fully transparent 16x16 default texture, then records each submesh's
 * UV bounding box. setDecal puts a texture into a named slot and calls updateDecal. For each
 * material, updateDecal builds a UV transform from that slot's bounding box and its offset, scale
 * and rotation entries, then sets the shader properties "_TMatrix" and "_DecalMap". While
 * testDecal is set, Update reruns updateDecal every frame.
 */
using UnityEngine;

[System.Serializable]
public class DecalRenderer : MonoBehaviour {
	public Vector2[] offsetT;
	public Vector2[] scaleT;
	public Vector3[] rotateT;
	public Texture[] m_DecalTex;
	public int leftIdx = 7, rightIdx = 3, frontIdx = 2, frontBumpIdx = 0, backIdx = 4, backWindowIdx = 1, tailIdx = 5;
	public bool testDecal;
	[System.NonSerialized]
	public static Texture2D g_DecalDefaultTex;
	/// <summary>
	/// Per-submesh UV minimum and maximum, indexed like the materials and filled by buildTexBBox.
	/// </summary>
	Vector2[] m_TexMin,m_TexMax;
	public virtual void buildTexBBox() {
		Mesh m = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		// The arrays are only created when null or empty, starting from the ±10000 sentinels, so a
		// repeated call keeps the earlier bounds and can only widen them.
		if (null == m_TexMin || m_TexMin.Length == 0) {
			m_TexMin = new Vector2[m.subMeshCount];
			for(int i=0; i<m_TexMin.Length;i++) {
				m_TexMin[i] = new Vector2(10000, 10000);
			}
		}
		if(null == m_TexMax || m_TexMax.Length == 0) {
			m_TexMax = new Vector2[m.subMeshCount];
			for(int i=0; i<m_TexMax.Length;i++) {
				m_TexMax[i] = new Vector2(-10000, -10000);
			}
		}
		for (int i = 0; i < m.subMeshCount; i++) {
			int[] idx = m.GetTriangles(i);
			for (int j = 0; j < idx.Length; j++) {
				int vi = idx[j];
				Vector2 uv = m.uv[vi];
				if (uv.x < m_TexMin[i].x)
					m_TexMin[i].x = uv.x;
				if (uv.y < m_TexMin[i].y)
					m_TexMin[i].y = uv.y;
				if (uv.x > m_TexMax[i].x)
					m_TexMax[i].x = uv.x;
				if (uv.y > m_TexMax[i].y)
					m_TexMax[i].y = uv.y;
			}
		}
	}
	public virtual void Awake() {
		// An empty inspector array gets eight slots, enough for leftIdx 7, the highest default
		// index.
		if(m_DecalTex.Length==0)
			m_DecalTex = new Texture[8];
		if(null == g_DecalDefaultTex) {
			g_DecalDefaultTex = new Texture2D(16,16,TextureFormat.ARGB32, false);
			Color[] pixelsH = new Color[16 * 16];
			for (int i = 0; i < 16*16; i++)
				pixelsH[i] = new Color(1,1,1,0);
			g_DecalDefaultTex.SetPixels(0,0,16,16,pixelsH);
			g_DecalDefaultTex.Apply();
			if(null == g_DecalDefaultTex)
				SMDebug.LogWarning("Error: Car default decal texture is NOT created!");
			else
				SMDebug.LogWarning("OK: Car default decal texture is created!");
		}
		// Every slot is reset to the default here, replacing any textures assigned in the
		// inspector.
		for (int i = 0; i < m_DecalTex.Length; i++) {
			m_DecalTex[i] = g_DecalDefaultTex;	
		}
		buildTexBBox();
	}
	public virtual void setDecal(string partName, Texture partTex) {
		bool changed = true;
		if(null == partTex)
			partTex = g_DecalDefaultTex;
		// An empty partName applies the texture to all slots. An unknown name, or an index beyond
		// the array, leaves changed false and skips the update.
		if (partName.Length == 0) {
			for (int i = 0; i < m_DecalTex.Length; i++)
				m_DecalTex[i] = partTex;
		} else if (partName == "left" && m_DecalTex.Length > leftIdx) {
			m_DecalTex[leftIdx] = partTex;
		} else if (partName == "right" && m_DecalTex.Length >  rightIdx) {
			m_DecalTex[rightIdx] = partTex;
		} else if (partName == "front" && m_DecalTex.Length >  frontIdx) {
			m_DecalTex[frontIdx] = partTex;
		} else if (partName == "frontBump" && m_DecalTex.Length >  frontBumpIdx) {
			m_DecalTex[frontBumpIdx] = partTex;
		} else if (partName == "back" && m_DecalTex.Length >  backIdx) {
			m_DecalTex[backIdx] = partTex;
		} else
			changed = false;
		if(changed)
			updateDecal();
	}
	public virtual void updateDecal() {
		if(null == m_TexMin || null == m_TexMax)
			SMDebug.LogWarning("updateDecal(): m_TexMin or m_TexMax is null!");
		else{
			// Materials, offsetT, scaleT, decal slots and both bound arrays must have equal
			// counts, otherwise nothing is applied. rotateT is exempt and is bounds-checked per
			// index below.
			if (renderer.materials.Length != offsetT.Length
				|| renderer.materials.Length != scaleT.Length
				|| renderer.materials.Length != m_DecalTex.Length
				|| renderer.materials.Length != m_TexMax.Length
				|| renderer.materials.Length != m_TexMin.Length) {
				SMDebug.LogWarning("DecalRederner.js errror : " + renderer.materials.Length.ToString() + ":"
									+ offsetT.Length.ToString() + ":"
									+ scaleT.Length.ToString() + ":"
									+ rotateT.Length.ToString() + ":"
									+ m_DecalTex.Length.ToString() + ":"
									+ m_TexMax.Length.ToString() + ":"
									+ m_TexMin.Length.ToString());
			} else {
	
				for (int i = 0; i < renderer.materials.Length; i++) {
					// A near-zero scale would collapse the decal, so it is replaced by 1 and
					// written back into scaleT.
					if (Mathf.Abs(scaleT[i].x) < 1.0E-03f)
						scaleT[i].x = 1;
					if (Mathf.Abs(scaleT[i].y) < 1.0E-03f)
						scaleT[i].y = 1;
					if (m_DecalTex.Length <= i)
						renderer.materials[i].SetTexture("_DecalMap", g_DecalDefaultTex);
					else if (null == m_DecalTex.GetValue(i) || g_DecalDefaultTex == m_DecalTex.GetValue(i))
						renderer.materials[i].SetTexture("_DecalMap", g_DecalDefaultTex);
					else {
						Matrix4x4 rotMatrix = Matrix4x4.identity;
						// Rotation is used only when the Euler vector's length exceeds 0.01.
						if (i < rotateT.Length && Vector3.Distance(rotateT[i], Vector3.zero) > 0.010f)
							rotMatrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.Euler(rotateT[i]), new Vector3(1, 1, 1));
	
						Vector2 mid = (m_TexMax[i] + m_TexMin[i]) / 2;
						Vector2 size = m_TexMax[i] - m_TexMin[i] ;
						// A flat UV extent is treated as 1 to avoid dividing by zero.
						if (size.x < 1.0E-03f)
							size.x = 1;
						if (size.y < 1.0E-03f)
							size.y = 1;
						Matrix4x4 mt = Matrix4x4.TRS(new Vector3(-mid.x, -mid.y, 0), Quaternion.identity, new Vector3(1, 1, 1)); // set model to texture center
						Matrix4x4 ms = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(scaleT[i].x / size.x, scaleT[i].y / size.y, 1));
						Matrix4x4 mo = Matrix4x4.TRS(new Vector3(offsetT[i].x, offsetT[i].y, 0), Quaternion.identity, new Vector3(1, 1, 1));
						// Read right to left, a UV point is shifted so mid is at the origin,
						// rotated, scaled by scaleT/size, moved by offsetT, and shifted back by
						// mid. Example: bounds (0.2,0.4)–(0.6,0.8) give mid (0.4,0.6) and size
						// 0.4, so scaleT 1 means a factor of 2.5. The point mid maps to
						// mid+offsetT, and the max corner maps to (0.9,1.1)+offsetT.
						Matrix4x4 matrix = mt.inverse * mo * ms * rotMatrix * mt;
						renderer.materials[i].SetMatrix("_TMatrix", matrix);
						renderer.materials[i].SetTexture("_DecalMap", (Texture)m_DecalTex.GetValue(i));
					}
				}
			}
		}
	}
	public virtual void Update () {
		if (testDecal)
			updateDecal();		
	}
	
}
