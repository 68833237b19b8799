/*
 * Tests whether a TCP connection to an IPv4 address and port succeeds.
 */
using System.Net;
using System.Net.Sockets;

namespace AutoUpdate
{
  public class IsConnect
  {
    public static bool CheckServerState(string Ipaddress, int i_port)
    {
      // Parsed outside the try, so a host name or malformed address throws instead of returning
      // false.
      IPAddress address = IPAddress.Parse(Ipaddress);
      try
      {
        using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
        {
          socket.Connect(new IPEndPoint(address, i_port));
          return true;
        }
      }
      catch
      {
        return false;
      }
    }
  }
}
