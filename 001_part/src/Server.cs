using UnityEngine;

public struct TerrainPathCell
{
    public float heightAtCell;
    public Vector2 position;
    public bool isAdded;
}
/// <summary>
/// Shared sizes: NUM_CLIENTS fixes the client array and every loop over clients.
/// </summary>
internal static class Constants
{
    // Port Range
    public const int SERVER_PORT = 1234;
    // Random data
    public const int RANDOM_DATA_SIZE_1 = 50;
    public const int RANDOM_DATA_SIZE_2 = 100;

    // Number of Clients
    public const int NUM_CLIENTS = 5;

}
