using UnityEngine;

public class RigidAssign : MonoBehaviour
{
    public void OnNetworkInstantiate(NetworkMessageInfo msg)
    {
        SMDebug.Log("CarObj's OnNetworkInstantiate");

        // Smoothing and constraints run only on remote copies, not on the owner's machine. Both
        // components must be on this object, or enabling them throws.
        if (networkView.isMine)
        {
            NetworkRigidbody kkk = (NetworkRigidbody)GetComponent("NetworkRigidbody");
            kkk.enabled = false;
            ConstrainMotion mm = (ConstrainMotion)GetComponent("ConstrainMotion");
            mm.enabled = false;
        }
        else
        {
            NetworkRigidbody kkk = (NetworkRigidbody)GetComponent("NetworkRigidbody");
            kkk.enabled = true;
            ConstrainMotion mm = (ConstrainMotion) GetComponent("ConstrainMotion");
            mm.enabled = true;
        }
    }
}
