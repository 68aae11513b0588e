/*
 * A Unity test screen that runs two RakNet experiments from OnGUI buttons. The Main buttons choose
 * server or client mode in MainLoop; Update then pumps the Server and the Client array each frame
 * for 300 seconds and logs peer statistics at times, and Quit shuts them down. The RPC buttons run
 * an RPC4 flow step by step on the peers in rakPeer1 and rakPeer2: start the server peer, connect
 * the client peer, attach plugins, register CFunc on the server's plugin, then call it. Every
 * message is appended to global.stringArray, which OnGUI shows as a scrolling log.
 */
using UnityEngine;
using RakNet;
using System;
using System.Runtime.InteropServices;
using IxroTo.Debug;

public class ServerClientTest2 : MonoBehaviour
{
    /// <summary>
    /// Set by the Main buttons in OnGUI just before MainLoop reads it.
    /// </summary>
    public bool isServer = false;
    /// <summary>
    /// Matches the native RPC4 callback shape: a BitStream pointer with the call's arguments and a
    /// Packet pointer for the caller.
    /// </summary>
    delegate void CFuncDelegate(IntPtr bitStreamPtr, IntPtr packetPtr);
    /// <summary>
    /// CFunc is static and carries this attribute so it can be marshalled as a native function
    /// pointer that RPC4 calls back into.
    /// </summary>
    [MonoPInvokeCallback(typeof(CFuncDelegate))]
    static public void CFunc(IntPtr bitStreamPtr, IntPtr packetPtr)
    {
        global.stringArray.Add("CFunc() is called!");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        
        // The false flag keeps the wrapper from taking ownership of the native packet it points
        // at.
        RakNet.Packet packet = new RakNet.Packet(packetPtr, false);
        // An unassigned sender address marks a call made on the local peer rather than one that
        // came over the network.
        if (packet.systemAddress == RakNet.RakNet.UNASSIGNED_SYSTEM_ADDRESS)
        {
            SMDebug.Log("Localhost call: ");
        }
        else
        {
            SMDebug.Log("Remote call: \n");
        }
        RakString rs = new RakString();
        RakNet.BitStream bitStream = new RakNet.BitStream(bitStreamPtr, false);
        // Reads the string the caller wrote with WriteCompressed; a failed read is only logged by
        // RakAssert, and rs is still added to the log.
        bool b = bitStream.ReadCompressed(rs);
        RakAssert(b, "Not read");
        global.stringArray.Add(rs.C_String());
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);

    }
    /// <summary>
    /// Frees whatever RPC4 peers and plugins are still held when the component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        RPC4_Destroy();
    }
    /// <summary>
    /// Shared by RPC4test and the button-driven RPC4 steps: rakPeer1 is the side on SERVER_PORT,
    /// and rakPeer2 is the side on port 1235.
    /// </summary>
    private RakPeerInterface rakPeer1;
    private RakPeerInterface rakPeer2;
    /// <summary>
    /// Only logs msg when val is false; it never throws, so callers keep going after a failed
    /// check.
    /// </summary>
    public static void RakAssert(bool val,string msg)
    {
        if (!val)
        {
            SMDebug.Log(msg);
        }
    }
    /// <summary>
    /// Runs the whole RPC4 round trip with both peers in this process, then tears everything down.
    /// Update calls it while doRPC4test is set, and clearing that flag at the end makes it run
    /// once.
    /// </summary>
    public void RPC4test()
    {
        global.stringArray.Add("Demonstration of the RPC4 plugin.\n");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        global.stringArray.Add("Difficulty: Beginner\n\n");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);

        // Reuses a peer left by the button flow instead of getting a second instance.
        if (rakPeer1 == null)
        {
            rakPeer1 = RakNet.RakPeerInterface.GetInstance();

        }
        if (rakPeer2 == null)
        {
            rakPeer2 = RakNet.RakPeerInterface.GetInstance();
        }

        SocketDescriptor sd1 = new SocketDescriptor();
        sd1.port = Constants.SERVER_PORT;

        SocketDescriptor sd2 = new SocketDescriptor();
        // Peer 2 binds a port other than peer 1's so both can start in one process.
        sd2.port = 1235;

        // Each peer allows up to 8 connections over its one socket descriptor; the results are not
        // checked here.
        rakPeer1.Startup(8, sd1, 1);
        rakPeer2.Startup(8, sd2, 1);

        // To make this test easier, make it so peer 1
        // will allow new connections
        rakPeer1.SetMaximumIncomingConnections(8);

        // Connect peer2 to peer 1
        ConnectionAttemptResult car;
        // The empty string and 0 are the password and its length, so no connection password is
        // sent.
        car = rakPeer2.Connect("127.0.0.1", Constants.SERVER_PORT, "", 0);
        string carStr = string.Empty;
        // Turns the result into its name for the log; any value not listed shows as "Not
        // Defined!".
        switch (car)
        {
            case ConnectionAttemptResult.CONNECTION_ATTEMPT_STARTED:
                carStr = "CONNECTION_ATTEMPT_STARTED";
                break;
            case ConnectionAttemptResult.INVALID_PARAMETER:
                carStr = "INVALID_PARAMETER";
                break;
            case ConnectionAttemptResult.CANNOT_RESOLVE_DOMAIN_NAME:
                carStr = "CANNOT_RESOLVE_DOMAIN_NAME";
                break;
            case ConnectionAttemptResult.ALREADY_CONNECTED_TO_ENDPOINT:
                carStr = "ALREADY_CONNECTED_TO_ENDPOINT";
                break;
            case ConnectionAttemptResult.CONNECTION_ATTEMPT_ALREADY_IN_PROGRESS:
                carStr = "CONNECTION_ATTEMPT_ALREADY_IN_PROGRESS";
                break;
            case ConnectionAttemptResult.SECURITY_INITIALIZATION_FAILED:
                carStr = "SECURITY_INITIALIZATION_FAILED";
                break;
            default:
                carStr = "Not Defined!";
                break;
        }
        global.stringArray.Add("Connect() result:" + carStr);
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);

        // Each peer gets its own RPC4 instance, and both are destroyed at the end of this method.
        RakNet.RPC4 RpcObject1 = RakNet.RPC4.GetInstance();
        RakNet.RPC4 RpcObject2 = RakNet.RPC4.GetInstance();

        // Attach the plugin to the actual network stream
        rakPeer1.AttachPlugin(RpcObject1);
        rakPeer2.AttachPlugin(RpcObject2);

        
        // The delegate is turned into a native pointer so RPC4 can invoke CFunc by name; the field keeps it alive
        // while the pointer is registered.
        CFuncCB = new CFuncDelegate(CFunc);
        IntPtr cbPtr = Marshal.GetFunctionPointerForDelegate(CFuncCB);

        // Mark a function a available to tall
        if (RpcObject1.RegisterFunction("CFunc", new SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void(cbPtr, false)) == false)
        {
            SMDebug.LogWarning("Failed to registerFunction CFunc");
        }


        // Call CFunc remotely
        BitStream bs = new BitStream();
        bs.WriteCompressed("testData");
        // Channel 0 is the ordering channel. Index 0 on peer 2 is its only connection, which is
        // peer 1. The call goes out right after Connect, so the replies below are read without
        // waiting.
        RpcObject2.Call("CFunc", bs, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, rakPeer2.GetSystemAddressFromIndex(0), false);


        // Message order
        // Can happen in any order, but somewhat consistent
        //
        // Peer1:   ID_NEW_INCOMING_CONNECTION
        // Peer1:   ID_RPC_REMOTE_ERROR
        // Peer2:   ID_CONNECTION_REQUEST_ACCEPTED
        // Peer2:   ID_RPC_REMOTE_ERROR

        Packet p = rakPeer1.Receive();
        // Each expected packet is checked and freed in turn; a null or a mismatch is only logged,
        // and the next Receive still runs.
        RakAssert(p != null && p.data[0] == (byte)DefaultMessageIDTypes.ID_NEW_INCOMING_CONNECTION, "ID_NEW_INCOMING_CONNECTION!!");
        rakPeer1.DeallocatePacket(p);

        p = rakPeer1.Receive();
        RakAssert( p != null && p.data[0] == (byte)MessageID.ID_RPC_REMOTE_ERROR, "ID_RPC_REMOTE_ERROR");
        RakAssert( p != null && p.data[1] == (byte)RPCErrorCodes.RPC_ERROR_FUNCTION_NOT_REGISTERED, "RPC_ERROR_FUNCTION_NOT_REGISTERED");
        rakPeer1.DeallocatePacket(p);

        p = rakPeer2.Receive();
        RakAssert(p != null && p.data[0] == (byte)DefaultMessageIDTypes.ID_CONNECTION_REQUEST_ACCEPTED, "need [ID_CONNECTION_REQUEST_ACCEPTED]");
        rakPeer2.DeallocatePacket(p);

        p = rakPeer2.Receive();
        RakAssert(p != null && p.data[0] == (byte)MessageID.ID_RPC_REMOTE_ERROR, "ID_RPC_REMOTE_ERROR");
        RakAssert(p != null && p.data[1] == (byte)RPCErrorCodes.RPC_ERROR_FUNCTION_NOT_REGISTERED, "RPC_ERROR_FUNCTION_NOT_REGISTERED");
        rakPeer2.DeallocatePacket(p);


        // Cleanup
        p = rakPeer1.Receive();
        while (p != null)
        {
            rakPeer1.DeallocatePacket(p);
            p = rakPeer1.Receive();
        }

        p = rakPeer2.Receive();
        while (p != null)
        {
            rakPeer2.DeallocatePacket(p);
            p = rakPeer2.Receive();
        }

        // Shutdown waits up to 100 ms. The peers are destroyed before the plugins attached to
        // them, and the fields are nulled so RPC4_Destroy in OnDestroy skips them.
        rakPeer1.Shutdown(100);
        rakPeer2.Shutdown(100);
        RakNet.RakPeerInterface.DestroyInstance(rakPeer1);
        RakNet.RakPeerInterface.DestroyInstance(rakPeer2);
        rakPeer1 = null;
        rakPeer2 = null;
        RakNet.RPC4.DestroyInstance(RpcObject1);
        RakNet.RPC4.DestroyInstance(RpcObject2);
        doRPC4test = false;
    }
	void Awake () 
	{
        // Creates the server and NUM_CLIENTS client objects up front; MainLoop starts only the
        // ones the chosen mode needs.
        clients = new Client[Constants.NUM_CLIENTS];
        server = new Server();
        for (int i = 0; i < Constants.NUM_CLIENTS; i++)
            clients[i] = new Client();
	}
    
	void Start () 
	{
        global.stringArray.Add("Connects many clients to a single server.");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count-1]);
        global.stringArray.Add("Difficulty: Intermediate");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        global.stringArray.Add("Run as (S)erver or (C)lient or (B)oth?");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);

        // Each buffer gets 133 in its first byte and then a counting sequence: for size 50,
        // indices 1 to 49 hold 0 to 48; for size 100, indices 1 to 99 hold 0 to 98.
        global.randomData1[0] = 133;
        for (uint i = 0; i < Constants.RANDOM_DATA_SIZE_1 - 1; i++)
            global.randomData1[i + 1] = (byte)i;

        global.randomData2[0] = 133;
        for (uint i = 0; i < Constants.RANDOM_DATA_SIZE_2 - 1; i++)
            global.randomData2[i + 1] = (byte)i;
	}
	
    /// <summary>
    /// Runs once per Main button press. It sets mode from isServer (0 server, 1 client, while the
    /// checks also accept 2 for both), starts the matching peers, and arms Update for the next 300
    /// seconds.
    /// </summary>
    void MainLoop()
    {
        if (isServer)
        {
            mode = 0;
            global.stringArray.Add("Server Mode!!!!");
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        }
        else
        {
            mode = 1;
            global.remoteIPAddress = remoteIP;
            global.stringArray.Add("Client Mode!!!!");
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        }

        if (mode==1 || mode==2 )
        {
            // An empty RemoteIP field falls back to defaultRemoteIP, and the field itself is reset
            // to that value.
            if (remoteIP.Length == 0)
            {
                remoteIP = defaultRemoteIP;
                global.remoteIPAddress = remoteIP;
            }
            else
            {
                global.remoteIPAddress = remoteIP;
            }
            global.stringArray.Add("Using :" + global.remoteIPAddress);
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        }

        if (mode == 0 || mode == 2 )
        {
            server.Startup();
            global.stringArray.Add("Started server");
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        }

        if (mode == 1 || mode == 2 )
        {
            global.stringArray.Add("Starting clients...");
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
            // All clients are started before any of them connects.
            for (uint i = 0; i < Constants.NUM_CLIENTS; i++)
            {
                clients[i].Startup();
            }
            global.stringArray.Add("Started clients");
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);

            global.stringArray.Add("Connecting clients...");
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
            for (uint i = 0; i < Constants.NUM_CLIENTS; i++)
            {
                clients[i].Connect();
            }
            global.stringArray.Add("Done.");
            SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        }
        // endTime is in milliseconds, like currentTime in Update: at Time.time = 10 it is (10 +
        // 300) * 1000 = 310000, so peers are pumped for 300 seconds.
        endTime = (Time.time + 300.0f) * 1000;
        doMainLoop = true;
    }
    /// <summary>
    /// Shuts down the peers of the current mode without waiting and stops Update from pumping them.
    /// </summary>
    void Quit()
    {
        if (mode == 0 || mode == 2)
        {
            server.peer.Shutdown(0);
        }
        if (mode == 1 || mode == 2)
        {
            for (uint i = 0; i < Constants.NUM_CLIENTS; i++)
            {
                clients[i].peer.Shutdown(0);
            }
        }

        doMainLoop = false;
        global.stringArray.Add("Test completed");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
    }
    void Update()
    {
        if (doRPC4test)
        {
            RPC4test();
        }

        if (!doMainLoop)
            return;

        //millisecond/s
        float currentTime = Time.time * 1000;
        // Once currentTime reaches endTime nothing is pumped any more, though doMainLoop stays
        // set.
        if (currentTime < endTime)
        {
            if (mode == 0 || mode == 2 )
            {
                server.UpdateNet();
            }

            if (mode == 1  || mode == 2)
            {
                for (uint i = 0; i < Constants.NUM_CLIENTS; i++)
                {
                    clients[i].UpdateNet();
                }
            }

            // Statistics are logged only on frames whose time, rounded to milliseconds, is a
            // multiple of 100: Time.time 1.2 gives 1200 and logs, while 1.234 gives 1234 and does
            // not.
            if ((Mathf.RoundToInt(Time.time * 1000) % 100) == 0)
            {
                if (mode == 0 || mode == 2 )
                {
                    SMDebug.Log("Logging server statistics to ServerStats.txt");
                    for (int i = 0; i < Constants.NUM_CLIENTS; i++)
                    {
                        // Server statistics are read for connection indexes 0 to NUM_CLIENTS - 1.
                        RakNetStatistics rns = server.peer.GetStatistics(server.peer.GetSystemAddressFromIndex(i));
                        // StatisticsToString writes into text by reference at verbosity level 3,
                        // and that text is then logged.
                        RakNet.RakNet.StatisticsToString(rns, ref text, 3);
                        SMDebug.Log("==== System " +(i + 1) + " ====" );
                        SMDebug.Log(text);
                    }
                }

                if (mode == 1 || mode == 2 )
                {
                    SMDebug.Log("Logging client statistics to ClientStats.txt");
                    for (int i = 0; i < Constants.NUM_CLIENTS; i++)
                    {
                        // Each client reads index 0, its first connection.
                        RakNetStatistics rns = clients[i].peer.GetStatistics(clients[i].peer.GetSystemAddressFromIndex(0));
                        RakNet.RakNet.StatisticsToString(rns, ref text, 3);
                        SMDebug.Log("==== Client " + (i + 1) + " ====");
                        SMDebug.Log(text);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Binds to Constants.SERVER_PORT, which RPC4Client_ConnectToServer dials.
    /// </summary>
    void RPC4Server_Start()
    {
        global.stringArray.Add("RPC4 Server start.....\n");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        if (rakPeer1 == null)
        {
            rakPeer1 = RakNet.RakPeerInterface.GetInstance();
        }

        SocketDescriptor sd1 = new SocketDescriptor();
        sd1.port = Constants.SERVER_PORT;

        // Same 8-connection setup as peer 1 in RPC4test; SetMaximumIncomingConnections is what
        // lets the client peer's connection be accepted.
        rakPeer1.Startup(8, sd1, 1);
        rakPeer1.SetMaximumIncomingConnections(8);
    }

    /// <summary>
    /// rpc1 is only created by RPC4_AttachPlugin, so that button must be pressed first. The
    /// delegate goes into CFuncCB so it lives as long as its pointer stays registered.
    /// </summary>
    void RPC4Server_RegisterFunc()
    {
        global.stringArray.Add("Register Function 'CFunc'!");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        CFuncCB = new CFuncDelegate(CFunc);
        IntPtr cbPtr = Marshal.GetFunctionPointerForDelegate(CFuncCB);

        // Mark a function a available to tall
        if (rpc1.RegisterFunction("CFunc", new SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void(cbPtr, false)) == false)
        {
            SMDebug.LogWarning("Failed to registerFunction CFunc");
        }
        else
        {
            SMDebug.Log("Succeeded to registerFunction CFunc");
        }
    }
    /// <summary>
    /// Used when the RemoteIP field is left empty.
    /// </summary>
    static string defaultRemoteIP = "127.0.0.1";
    string remoteIP = "127.0.0.1";
    
    /// <summary>
    /// Host that RPC4Client_ConnectToServer dials; edited through the RPC IP field.
    /// </summary>
    string RPCremoteIP = "127.0.0.1";
    /// <summary>
    /// Starts rakPeer2 on port 1235 and begins connecting to RPCremoteIP on SERVER_PORT. Connect
    /// only starts the attempt, so the connection completes during later network updates.
    /// </summary>
    void RPC4Client_ConnectToServer()
    {
        global.stringArray.Add("RPC4 Client start.....\n");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
        if (rakPeer2 == null)
        {
            rakPeer2 = RakNet.RakPeerInterface.GetInstance();
        }

       

        SocketDescriptor sd2 = new SocketDescriptor();
        sd2.port = 1235;

        rakPeer2.Startup(8, sd2, 1);
        ConnectionAttemptResult car;
        car = rakPeer2.Connect(RPCremoteIP, Constants.SERVER_PORT, "", 0);
        string carStr = string.Empty;
        switch (car)
        {
            case ConnectionAttemptResult.CONNECTION_ATTEMPT_STARTED:
                carStr = "CONNECTION_ATTEMPT_STARTED";
                break;
            case ConnectionAttemptResult.INVALID_PARAMETER:
                carStr = "INVALID_PARAMETER";
                break;
            case ConnectionAttemptResult.CANNOT_RESOLVE_DOMAIN_NAME:
                carStr = "CANNOT_RESOLVE_DOMAIN_NAME";
                break;
            case ConnectionAttemptResult.ALREADY_CONNECTED_TO_ENDPOINT:
                carStr = "ALREADY_CONNECTED_TO_ENDPOINT";
                break;
            case ConnectionAttemptResult.CONNECTION_ATTEMPT_ALREADY_IN_PROGRESS:
                carStr = "CONNECTION_ATTEMPT_ALREADY_IN_PROGRESS";
                break;
            case ConnectionAttemptResult.SECURITY_INITIALIZATION_FAILED:
                carStr = "SECURITY_INITIALIZATION_FAILED";
                break;
            default:
                carStr = "Not Defined!";
                break;
        }
        global.stringArray.Add("Connect() result:" + carStr + ":" + RPCremoteIP);
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);
    }
    /// <summary>
    /// Needs rakPeer2 and rpc2 from the connect and attach steps. rakPeer1 is checked for null
    /// because this machine may be only the client.
    /// </summary>
    void RPC4Client_CallFunc()
    {
        global.stringArray.Add("Call 'CFunc'!"  );
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);

        

        // Call CFunc remotely
        BitStream bs = new BitStream();
        bs.WriteCompressed("testData");
        // Index 0 on rakPeer2 is its first connection, the server it dialed; channel 0 is the
        // ordering channel.
        rpc2.Call("CFunc", bs, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, rakPeer2.GetSystemAddressFromIndex(0), false);


        // Message order
        // Can happen in any order, but somewhat consistent
        //
        // Peer1:   ID_NEW_INCOMING_CONNECTION
        // Peer1:   ID_RPC_REMOTE_ERROR
        // Peer2:   ID_CONNECTION_REQUEST_ACCEPTED
        // Peer2:   ID_RPC_REMOTE_ERROR

     
        Packet p = rakPeer1 != null ? rakPeer1.Receive() : null;
        
        // Up to two packets per peer are taken and freed without checking their type; an empty
        // queue is only logged.
        if (p != null)
        {
            rakPeer1.DeallocatePacket(p);
        }
        else
        {
            SMDebug.Log("rakPeer1 received packet is null");

        }
        p = rakPeer1 != null ? rakPeer1.Receive() : null;
        
        if (p != null)
        {
            rakPeer1.DeallocatePacket(p);
        }
        else
        {
            SMDebug.Log("rakPeer1 received packet is null");
        }


        p = rakPeer2.Receive();
        if (p != null)
        {
            rakPeer2.DeallocatePacket(p);
        }
        else
        {
            SMDebug.Log("rakPeer2 received packet is null");
        }
        p = rakPeer2.Receive();
        if (p != null)
        {
            rakPeer2.DeallocatePacket(p);
        }
        else
        {
            SMDebug.Log("rakPeer2 received packet is null");
        }

        // Cleanup
        p = rakPeer1 != null ? rakPeer1.Receive() : null;
        // The remaining packets are freed, logging the first byte of each, which is its message
        // ID.
        while (p != null)
        {
            SMDebug.Log("RakPeer1:" + p.data[0]);
            rakPeer1.DeallocatePacket(p);
            p = rakPeer1.Receive();
        }
        p = rakPeer2.Receive();
        while (p != null)
        {
            SMDebug.Log("RakPeer2:" + p.data[0]);
            rakPeer2.DeallocatePacket(p);
            p = rakPeer2.Receive();
        }
    }

    /// <summary>
    /// The client peer must already exist, from Connect RPC4Server, before its plugin is attached;
    /// the server peer's is attached when Start RPC4server ran on this machine.
    /// </summary>
    void RPC4_AttachPlugin()
    {
        global.stringArray.Add("RPC4_AttachPlugin!");
        SMDebug.Log((string)global.stringArray[global.stringArray.Count - 1]);

        // RPC1 is attached to the first sample, rakPeer1.
        rpc1 = RakNet.RPC4.GetInstance();


        // RPC2 is attached to the second sample, rakPeer2.
        rpc2 = RakNet.RPC4.GetInstance();

        // Attach the plugin to the actual network stream
        if (rakPeer1 != null)
        {
            // rakPeer1 exists only where Start RPC4server was pressed, so its plugin is attached
            // only then, while rpc1 is created either way.
            rakPeer1.AttachPlugin(rpc1);
        }
        rakPeer2.AttachPlugin(rpc2);
    }
    /// <summary>
    /// Created in RPC4_AttachPlugin and freed in RPC4_Destroy.
    /// </summary>
    RPC4 rpc1;
    RPC4 rpc2;
    /// <summary>
    /// Reassigned by each registration, in RPC4test or RPC4Server_RegisterFunc.
    /// </summary>
    CFuncDelegate CFuncCB;
    /// <summary>
    /// Shuts down both peers before destroying either, then frees the plugins. Each step is
    /// null-guarded and nulls its field, so the Destroy button and OnDestroy can both run without
    /// freeing anything twice.
    /// </summary>
    void RPC4_Destroy()
    {
        if (rakPeer1 != null)
        {
            rakPeer1.Shutdown(100);
        }
        if (rakPeer2 != null)
        {
            rakPeer2.Shutdown(100);
        }

        if (rakPeer1 != null)
        {
            RakNet.RakPeerInterface.DestroyInstance(rakPeer1);
            rakPeer1 = null;
        }
        if (rakPeer2 != null)
        {
            RakNet.RakPeerInterface.DestroyInstance(rakPeer2);
            rakPeer2 = null;
        }
        if (rpc1 != null)
        {
            RakNet.RPC4.DestroyInstance(rpc1);
            rpc1 = null;
        }
        if (rpc2 != null)
        {
            RakNet.RPC4.DestroyInstance(rpc2);
            rpc2 = null;
        }
    }
    Vector2 scrollPosition;
    /// <summary>
    /// Unity calls this on every GUI event, so each button runs its step once per click, and the
    /// text fields write edits straight back to remoteIP and RPCremoteIP.
    /// </summary>
    void OnGUI()
    {
        // The box is inset 25 px from each screen edge and the layout area 50 px, so the controls
        // sit inside the frame.
        GUI.Box(new Rect(25, 25, Screen.width - 50, Screen.height - 50), string.Empty);
        GUILayout.BeginArea(new Rect(50, 50, Screen.width - 100, Screen.height - 100));
        GUILayout.BeginHorizontal();
        GUILayout.Label("RemoteIP: ");
        remoteIP = GUILayout.TextField(remoteIP);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("To start server");
        if (GUILayout.Button("Main(server)"))
        {
            isServer = true;
            MainLoop();
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("To start client");
        if (GUILayout.Button("Main(client)"))
        {
            isServer = false;
            MainLoop();
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("RPC --------------------------------------------------------");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("RPC IP: ");
        RPCremoteIP = GUILayout.TextField(RPCremoteIP);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Start RPC4server"))
        {
            RPC4Server_Start();
        }
        if (GUILayout.Button("Connect RPC4Server"))
        {
            RPC4Client_ConnectToServer();
        }
        if (GUILayout.Button("Attach RPC4 plugin"))
        {
            RPC4_AttachPlugin();
           
        }
        if (GUILayout.Button("Register CFunc in Server"))
        {
            RPC4Server_RegisterFunc();
        }
        if (GUILayout.Button("Call RPC "))
        {
            RPC4Client_CallFunc();
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("Destroy RPC "))
        {
            RPC4_Destroy();
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("RPC ========================================================");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Quit"))
        {
            Quit();
        }
        GUILayout.EndHorizontal();
        GUILayout.Label("Log --------------------------------");
        
        // The log view is 300 px tall and lists every entry of global.stringArray in order, each
        // label 512 px wide.
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Height(300));

        foreach (string line in global.stringArray)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(line,GUILayout.Width(512));
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    string text;
    Client[] clients;
    Server server;
    /// <summary>
    /// 0 for server, 1 for client, 2 for both, as tested in MainLoop, Update and Quit.
    /// </summary>
    int mode;
    /// <summary>
    /// Set by MainLoop and cleared by Quit; while it is false, Update skips the main test.
    /// </summary>
    bool doMainLoop = false;
    bool doRPC4test = false;
    /// <summary>
    /// Time in milliseconds at which Update stops pumping peers.
    /// </summary>
    float endTime;
   
}
