/*
 * Slows a car for a limited time after it hits spikes. The component removes itself after
 * spikeTime seconds, and until then it damps the car's Rigidbody velocity on every physics step.
 */
using UnityEngine;

public class Spike : MonoBehaviour
{
	public float spikeV = 0;
    public float spikeTime = 2.0F;
    public float bounceRate = 1.5F;
    private float startTime;
    private float deltaTime;
    private float time;
    private bool isVelocitySave = false;
    private Vector3 savedVelocity;
    private Rigidbody myRigidbody;
    private int bounceCount = 5;
    private CarControl car;
    private CarGameLogic player;
    private bool onetime = true;

    public void Start ()
    {
        // A delayed Destroy on this removes only this component, not the car.
        Destroy(this, spikeTime);
        startTime = 0;
        bounceCount = 3;
        car = (CarControl)GetComponent(typeof(CarControl));
        player = (CarGameLogic)car.gameObject.GetComponent(typeof(CarGameLogic));
        onetime = true;
	}
    public void FixedUpdate()
    {
        startTime += Time.deltaTime;
        if (startTime < spikeTime)
        {
            // Removes 0.75 times the step length of the current velocity; with a 0.02 s physics
            // step that is 1.5% per step.
            car.rigidbody.AddForce(-car.rigidbody.velocity * 0.75f * Time.deltaTime, ForceMode.VelocityChange);
        }
        // The SetDecoTime(4, 1) call happens on the first physics step only.
        if (onetime == true)
        {
            if (player != null)
            {
                player.SetDecoTime(4, 1);
            }
            onetime = false;
        }
    }
}
