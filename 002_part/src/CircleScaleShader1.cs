/*
 * Scales texture coordinates about the UV centre each frame, using either a sine pulse or a
 * sawtooth ramp, and sends the matrix to the material as _TMatrix.
 */
using UnityEngine;

public class CircleScaleShader1 : MonoBehaviour
{
	public float scalePerSec = 1f;
	public bool cycle = false;
	public int sawToothDir = 0;

	public virtual void Update ()
	{
		float curScale = 1f;
			
		if(cycle)
			curScale = Mathf.Abs(Mathf.Sin(Time.time * (scalePerSec*Mathf.PI)));			
		else
			curScale = scalePerSec *Time.time - Mathf.FloorToInt(scalePerSec *Time.time);

		// Also inverts the sine pulse when cycle is on, giving 1 − |sin|.
		if(1 == sawToothDir)
		{
			curScale = 1f - curScale;
		}
		Matrix4x4 bm = Matrix4x4.TRS( new Vector3(-0.5f,-0.5f,0), Quaternion.identity, new Vector3(1f, 1f, 1f));
		Matrix4x4 tm = Matrix4x4.TRS(new Vector3(0,0,0),        Quaternion.identity, new Vector3(1, 1, 1));
		Matrix4x4 temp = tm * bm;
		Matrix4x4 scaling = Matrix4x4.TRS(new Vector3(0,0,0),        Quaternion.identity, new Vector3(curScale, curScale, 1));
		// tm is identity, so this scales about (0.5,0.5); with curScale 0.5, UV (1,1) maps to
		// (0.75,0.75).
		Matrix4x4 m = bm.inverse * scaling * temp; // not a common manner
		
		renderer.material.SetMatrix ("_TMatrix", m);
	}
}
