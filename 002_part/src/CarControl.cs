using UnityEngine;

/// <summary>
/// The car's driving model. The physics of driving is engine work and stays plain here: the inputs,
/// tuning values and gimmick flags the scripts set and read. While readUserInput is on, each physics
/// step hands the car to its game main's SendInput, which writes the inputs.
/// </summary>
public class CarControl : MonoBehaviour
{
	public CarWheel WheelFL;
	public CarWheel WheelFR;
	public CarWheel WheelRL;
	public CarWheel WheelRR;

	public float steerInput;
	public float motorInput;
	public float brakeInput;
	public float handbrakeInput;
	public int gearInput = 1;			// -1 reverse, 0 neutral, 1 forward

	public bool readUserInput = true;
	public BaseGameMain m_gameMain;
	public int m_gameMode;
	public int loadedCarIndex;

	public float maxSpeed = 40;
	public float maxSpeedForAI = 40;
	public float steerMax = 1;
	public float motorPerformancePeak = 1;
	public float orgMotorPerformancePeak = 1;

	public bool driftMode;
	public bool RotaterAniStarted;
	public Vector3 m_FlipCarPosition;

	public bool jumpMode;
	public float jumpSpeedLimit;
	public float[] jumpHeight = new float[2];		// [0] pass, [1] fail
	public float[] jumpDistance = new float[2];
	public Vector3 jumpStartVelocity;

	public bool hillGravityOn;
	public Vector3 hillGravityPosition;
	public float hillGravityFactor;
	public float hillGravityEntryRadius;

	private bool m_BrakeRelease;

	public virtual void FixedUpdate()
	{
		// SendInput returns the brake-release state to pass back on the next step.
		if(readUserInput && m_gameMain != null)
			m_BrakeRelease = m_gameMain.SendInput(this, true, m_BrakeRelease);
	}

	public virtual bool isGroundHit()
	{
		WheelHit hit;
		foreach(CarWheel wheel in new CarWheel[] { WheelFL, WheelFR, WheelRL, WheelRR })
			if(wheel != null && wheel.getWheelCollider() != null && wheel.getWheelCollider().GetGroundHit(out hit))
				return true;
		return false;
	}

	public virtual bool IsGrounded2()
	{
		return isGroundHit();
	}

	public virtual void driftStart()
	{
		driftMode = true;
	}

	public virtual void setDriftMode(bool on)
	{
		driftMode = on;
	}
}
