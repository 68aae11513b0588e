using System.Collections;

/// <summary>
/// Data shared by the network test screen and its peers: the on-screen log, the test payloads and the server's address.
/// </summary>
public class global
{
    // Every line the screen shows in its log.
    public static ArrayList stringArray = new ArrayList();
    // Payloads: the server sends randomData1, the clients send randomData2 (ServerClientTest2.Start fills them).
    public static byte[] randomData1 = new byte[Constants.RANDOM_DATA_SIZE_1];
    public static byte[] randomData2 = new byte[Constants.RANDOM_DATA_SIZE_2];
    // Address the clients connect to (set from the RemoteIP field).
    public static string remoteIPAddress = "";

    // A line for the screen's log, also written to the game's log.
    public static void Log(string text)
    {
        stringArray.Add(text);
        SMDebug.Log(text);
    }
}
