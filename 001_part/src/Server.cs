/*
 * Holds the constants for the network test and a server wrapper around one RakNet peer. Startup
 * must run before UpdateNet. Each UpdateNet call empties the peer's packet queue, logs connection
 * changes, and then broadcasts the first random buffer.
 */
using UnityEngine;
using RakNet;

public struct TerrainPathCell
{
    public float heightAtCell;
    public Vector2 position;
    public bool isAdded;
}
/// <summary>
/// SERVER_PORT is also the port the RPC4 peers in ServerClientTest2 bind to or dial.
/// </summary>
internal static class Constants
{
    // Port Range
    public const int SERVER_PORT = 1234;
    // Random data
    public const int RANDOM_DATA_SIZE_1 = 50;
    /// <summary>
    /// These are the byte lengths of global.randomData1 and randomData2 as filled in
    /// ServerClientTest2.Start; only the first is ever sent.
    /// </summary>
    public const int RANDOM_DATA_SIZE_2 = 100;

    // Number of Clients
    public const int NUM_CLIENTS = 5;

}

/// <summary>
/// The server of the network test: a peer on Constants.SERVER_PORT that takes Constants.NUM_CLIENTS
/// clients, logs them as they come and go, and sends global.randomData1 to all of them on every UpdateNet.
/// </summary>
public class Server
{
    /// <summary>
    /// Created in the constructor; Startup must run before UpdateNet uses it.
    /// </summary>
    public RakPeerInterface peer;

    public Server()
    {
        peer = RakPeerInterface.GetInstance();
    }

    public virtual void Startup()
    {
        SocketDescriptor socketDescriptor = new SocketDescriptor();
        socketDescriptor.port = Constants.SERVER_PORT;
        // Reserves NUM_CLIENTS connection slots on one socket bound to SERVER_PORT; a failed
        // result is only logged, and incoming connections are still enabled after it.
        StartupResult result = peer.Startup(Constants.NUM_CLIENTS, socketDescriptor, 1);
        if (result != StartupResult.RAKNET_STARTED)
        {
            global.Log("Server startup failed: " + result);
        }
        peer.SetMaximumIncomingConnections(Constants.NUM_CLIENTS);
    }

    public virtual void UpdateNet()
    {
        // Receive returns null once the queue is empty, so this loop handles every packet waiting
        // at this call.
        for (Packet p = peer.Receive(); p != null; p = peer.Receive())
        {
            // The first byte is the message ID; IDs not listed fall through and are still freed
            // below.
            switch ((DefaultMessageIDTypes)p.data[0])
            {
                case DefaultMessageIDTypes.ID_NEW_INCOMING_CONNECTION:
                    global.Log("ID_NEW_INCOMING_CONNECTION from " + p.systemAddress + ", connections = " + peer.NumberOfConnections());
                    break;
                case DefaultMessageIDTypes.ID_DISCONNECTION_NOTIFICATION:
                    global.Log("ID_DISCONNECTION_NOTIFICATION from " + p.systemAddress + ", connections = " + peer.NumberOfConnections());
                    break;
                case DefaultMessageIDTypes.ID_CONNECTION_LOST:
                    global.Log("ID_CONNECTION_LOST from " + p.systemAddress + ", connections = " + peer.NumberOfConnections());
                    break;
            }
            peer.DeallocatePacket(p);
        }

        // UNASSIGNED_SYSTEM_ADDRESS with broadcast true sends the 50-byte buffer to every
        // connected system on ordering channel 0, once per call.
        peer.Send(global.randomData1, Constants.RANDOM_DATA_SIZE_1, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, RakNet.RakNet.UNASSIGNED_SYSTEM_ADDRESS, true);
    }
}
