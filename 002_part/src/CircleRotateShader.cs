/*
 * Each frame it builds a texture-space rotation about the UV centre and passes it to the material
 * as _TMatrix.
 */
using UnityEngine;

public class CircleRotateShader : MonoBehaviour
{
	public float rotPerSec = 1f;
	public int rotDir = 0;

	public virtual void Update ()
	{
		// Keeps the fractional part of elapsed turns; with rotPerSec 1 at time 2.25 this gives
		// 0.25, which is 90°.
		float curRotate = this.rotPerSec *Time.time - Mathf.FloorToInt(this.rotPerSec *Time.time);

		if(1 == rotDir)
		{
			curRotate = 1-curRotate;
		}

		Matrix4x4 bm = Matrix4x4.TRS( new Vector3(-0.5f,-0.5f,0), Quaternion.identity, new Vector3(1f, 1f, 1f));
		Matrix4x4 tm = Matrix4x4.TRS(new Vector3(0,0,0),        Quaternion.Euler (0,0,360*curRotate), new Vector3(1, 1, 1));
		// bm moves the centre (0.5,0.5) to the origin, tm rotates, and bm.inverse moves it back.
		Matrix4x4 m = bm.inverse * tm * bm;
		
		this.renderer.material.SetMatrix ("_TMatrix", m);
	}
}
