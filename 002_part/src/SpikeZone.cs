/*
 * Trigger volume that spikes a car. When a collider tagged Player enters, it takes the car root
 * two parents up and attaches a Spike configured with this zone's spikeTime and bounceRate. It
 * then tips the car to one side and plays the spike sound.
 */
using UnityEngine;

public class SpikeZone : MonoBehaviour
{
	public float bounceRate = 1.5F;
    public float spikeTime = 2.0F;
	public AudioClip m_SpikeSound;
	
    private float forceFactor = 5;

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Transform car = other.transform.parent.transform.parent;
            CarControl ctrl = (CarControl)car.gameObject.GetComponent(typeof(CarControl));

            Spike spike = car.gameObject.AddComponent<Spike>() as Spike;
            spike.spikeTime = spikeTime;
            spike.bounceRate = bounceRate;

            // pointIndex lies in [0, 2]; up to 1 picks the left wheel pair, otherwise the right
            // pair.
            float pointIndex = Random.value * 2;
            Vector3 forcePoint = new Vector3();
            if (pointIndex <= 1)
            {
                forcePoint = (ctrl.WheelFL.transform.position + ctrl.WheelRL.transform.position) * 0.5f;
            }
            else if (pointIndex <= 2)
            {
                forcePoint = (ctrl.WheelFR.transform.position + ctrl.WheelRR.transform.position) * 0.5f;

            }
            // An upward kick at one side plus an equal downward kick through the centre of mass
            // cancel in linear velocity and leave only a rolling spin.
            car.rigidbody.AddForceAtPosition(Vector3.up * forceFactor, forcePoint, ForceMode.VelocityChange);
            car.rigidbody.AddForce(-Vector3.up * forceFactor, ForceMode.VelocityChange);
			SMUtil.PlayOneTime(gameObject,m_SpikeSound,new Vector3(0.0f,0.0f,0.0f),1.0f);
        }
    }
}
