/*
 * Pulses a texture scale with a sine wave each frame and sends the combined matrix to the material
 * as _MainTex.
 */
using UnityEngine;

public class CircleScaleShader : MonoBehaviour
{
	public float scalePerSec = 1f;
		
	public virtual void Update()
	{
		// |sin(πt·scalePerSec)| repeats every 1/scalePerSec seconds; with scalePerSec 1 it peaks
		// at t = 0.5 and is zero at whole seconds.
		float curScale = Mathf.Abs(Mathf.Sin(Time.time * (scalePerSec*Mathf.PI)));

		Matrix4x4 bm = Matrix4x4.TRS( new Vector3(-0.5f,-0.5f,0), Quaternion.identity, new Vector3(1f, 1f, 1f));
		Matrix4x4 topleft = Matrix4x4.TRS( new Vector3(1f, 1f, 1f), Quaternion.identity, new Vector3(0.1f, 0.1f, 1f));
		Matrix4x4 temp = topleft * bm;
		Matrix4x4 scaling = Matrix4x4.TRS(new Vector3(1,1,1),        Quaternion.identity, new Vector3(15*curScale, 15*curScale, 1));
		Matrix4x4 center = Matrix4x4.TRS( new Vector3(0.5f,0.5f,0), Quaternion.identity, new Vector3(1f, 1f, 1f));
		// Matrices apply right to left: centre shift, 0.1 scale with offset, pulse scale up to
		// 15×, then recentre.
		Matrix4x4 final = center * scaling * temp;

		renderer.material.SetMatrix ("_MainTex", final);
	}
}
