/*
 * Gives a car that enters the fountain trigger a sudden kick.
 */
using UnityEngine;

[System.Serializable]
public class FountainTrigger : MonoBehaviour {

    public float m_FountainPower;

    public FountainTrigger()
    {
        m_FountainPower = 0.1f;
    }
	public void OnTriggerEnter (Collider col) {
        if (col.gameObject.tag == "Player")
        {
            // The car's body sits two levels above the collider. The upward change at the contact
            // point and the equal downward change at its centre cancel linearly, leaving a
            // rotation that tips the car.
            Transform car = col.transform.parent.transform.parent;
            Vector3 p = col.ClosestPointOnBounds(transform.position);
            car.rigidbody.AddForceAtPosition(Vector3.up * m_FountainPower, p, ForceMode.VelocityChange);
            car.rigidbody.AddForce((-Vector3.up )* m_FountainPower, ForceMode.VelocityChange);
        }
	}
}
