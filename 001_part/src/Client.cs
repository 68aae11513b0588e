/*
 * Startup opens the peer, Connect begins an attempt to the server, and UpdateNet then drains
 * queued packets, setting isConnected from connection events before it decides whether to send.
 * Each UpdateNet call sends at most once, so the send rate follows how often it is called. Startup
 * clears isConnected, so after a restart the client waits for a fresh acceptance before sending.
 */
using RakNet;

/// <summary>
/// One client of the network test: a peer that connects to the server at global.remoteIPAddress and,
/// while connected, sends global.randomData2 to it on every UpdateNet.
/// </summary>
public class Client
{
    public RakPeerInterface peer;
    bool isConnected = false;

    public Client()
    {
        peer = RakPeerInterface.GetInstance();
    }

    public virtual void Startup()
    {
        // Port 0: any free local port, so many clients can run on one machine.
        SocketDescriptor socketDescriptor = new SocketDescriptor();
        socketDescriptor.port = 0;
        // One connection slot and one socket descriptor; a failed start is only logged and the
        // code goes on.
        StartupResult result = peer.Startup(1, socketDescriptor, 1);
        if (result != StartupResult.RAKNET_STARTED)
        {
            global.Log("Client startup failed: " + result);
        }
        isConnected = false;
    }

    public virtual void Connect()
    {
        // No password: an empty string with length 0.
        ConnectionAttemptResult car = peer.Connect(global.remoteIPAddress, Constants.SERVER_PORT, "", 0);
        if (car != ConnectionAttemptResult.CONNECTION_ATTEMPT_STARTED)
        {
            global.Log("Client connect call failed: " + car);
        }
    }

    public virtual void UpdateNet()
    {
        // Drains every queued packet in this call; each one, handled or not, is deallocated at the
        // end of its pass.
        for (Packet p = peer.Receive(); p != null; p = peer.Receive())
        {
            // The first byte is the message ID; IDs not listed here fall through untouched.
            switch ((DefaultMessageIDTypes)p.data[0])
            {
                case DefaultMessageIDTypes.ID_CONNECTION_REQUEST_ACCEPTED:
                    global.Log("ID_CONNECTION_REQUEST_ACCEPTED from " + p.systemAddress);
                    isConnected = true;
                    break;
                case DefaultMessageIDTypes.ID_CONNECTION_ATTEMPT_FAILED:
                    global.Log("Client Error: ID_CONNECTION_ATTEMPT_FAILED");
                    isConnected = false;
                    break;
                case DefaultMessageIDTypes.ID_NO_FREE_INCOMING_CONNECTIONS:
                    global.Log("Client Error: ID_NO_FREE_INCOMING_CONNECTIONS");
                    isConnected = false;
                    break;
                case DefaultMessageIDTypes.ID_DISCONNECTION_NOTIFICATION:
                    global.Log("Client: ID_DISCONNECTION_NOTIFICATION");
                    isConnected = false;
                    break;
                case DefaultMessageIDTypes.ID_CONNECTION_LOST:
                    global.Log("Client Error: ID_CONNECTION_LOST");
                    isConnected = false;
                    break;
            }
            peer.DeallocatePacket(p);
        }

        if (isConnected)
        {
            // With UNASSIGNED_SYSTEM_ADDRESS and broadcast true, the payload goes to every
            // connected system, here the one server, on ordering channel 0.
            peer.Send(global.randomData2, Constants.RANDOM_DATA_SIZE_2, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, RakNet.RakNet.UNASSIGNED_SYSTEM_ADDRESS, true);
        }
    }
}
