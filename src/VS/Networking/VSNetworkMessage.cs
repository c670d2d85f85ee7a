using UnityEngine;
using UnityEngine.Networking;

namespace VS.Networking
{
  public class VSNetworkMessage : MessageBase
  {
    public VSNetworkMessage() { }

    /// <summary>
    /// When includeSelf is false, the message goes to each connection one by one rather than
    /// through SendToAll, skipping the empty slots that disconnected clients leave.
    /// </summary>
    public void SendToAll(short msgType, bool includeSelf = false)
    {
      if (includeSelf)
        NetworkServer.SendToAll(msgType, this);
      else
        for (int i = 0; i < NetworkServer.connections.Count; i++)
        {
          if (NetworkServer.connections[i] == null)
            continue;
          Debug.Log("Sending " + msgType + " to " + NetworkServer.connections[i].connectionId + "(" + NetworkServer.connections[i].address + ")");
          NetworkServer.SendToClient(NetworkServer.connections[i].connectionId, msgType, this);
        }
    }
  }
}
