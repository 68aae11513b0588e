/*
 * When the object is created over the network, enables or disables its NetworkRigidbody and
 * ConstrainMotion components by ownership: the owning peer disables both and every other peer
 * enables both.
 */
using UnityEngine;

public class RigidAssign : MonoBehaviour
{
    public void OnNetworkInstantiate(NetworkMessageInfo msg)
    {
        SMDebug.Log("CarObj's OnNetworkInstantiate");

        // isMine is true on the peer that owns this object's network view.
        if (networkView.isMine)
        {
            NetworkRigidbody networkRigidbody = (NetworkRigidbody)GetComponent("NetworkRigidbody");
            networkRigidbody.enabled = false;
            ConstrainMotion constrainMotion = (ConstrainMotion)GetComponent("ConstrainMotion");
            constrainMotion.enabled = false;
        }
        else
        {
            // Non-owning copies run both components.
            NetworkRigidbody networkRigidbody = (NetworkRigidbody)GetComponent("NetworkRigidbody");
            networkRigidbody.enabled = true;
            ConstrainMotion constrainMotion = (ConstrainMotion) GetComponent("ConstrainMotion");
            constrainMotion.enabled = true;
        }
    }
}
