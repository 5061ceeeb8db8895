namespace TortaVex
{
    /// <summary>
    /// Handed to VellenoConnection.ProcessMessages by the program that owns the connections.
    /// </summary>
    public class TortaVexManager
    {
    }
}
