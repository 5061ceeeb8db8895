/*
 * Callback signatures taking a VellenoMessage and the VellenoConnection it concerns.
 */
namespace TortaVex
{
  public delegate void ReceiveMessage(VellenoMessage msg, VellenoConnection conn);
  public delegate void ProcessHighLevelMessageHandler(VellenoMessage msg, VellenoConnection conn);
}
