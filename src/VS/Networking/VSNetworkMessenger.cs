/*
 * Records network message handlers and registers them with the client or the server. Initialize
 * must run first, because it creates messageRegister and makes this instance the static local.
 * Client registration wires three message ids to the shop trade callback and to two reparent
 * callbacks. Server registration wires the same ids to a handler that does nothing. The reparent
 * callbacks look up components by instance id and move one under its new parent; the rebuild
 * variant also refreshes whichever inventory UI is focused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using VS.UI;
using VS.Ships;

namespace VS.Networking
{
  [Serializable]
  public class VSNetworkMessenger
  {
    public static VSNetworkMessenger local;

    /// <summary>
    /// Not serialized, so after deserialization it stays null until Initialize creates it.
    /// </summary>
    [NonSerialized]
    public List<MessageRegisterItem> messageRegister;

    #region Initial
    /// <summary>
    /// Needs Initialize to have run, and needs VSNetworkManager.instance.client and
    /// ComponentShopUI.inst to exist, since both are dereferenced here.
    /// </summary>
    public void RegisterClientMessages()
    {
      RegisterClientMessage(typeof(PurchuaseItemMessage), NetworkMessages.PurchuaseItemMessage, ComponentShopUI.inst.NetworkTradeCallback);
      RegisterClientMessage(typeof(ReparentMessage), NetworkMessages.ReparentMessage, ReparentMessageCallback);
      RegisterClientMessage(typeof(ReparentAndRebuildUIMessage), NetworkMessages.ReparentAndRebuildUIMessage, ReparentAndRebuildUIMessageCallback);
    }

    public void RegisterServerMessages()
    {
      RegisterServerMessage(typeof(PurchuaseItemMessage), NetworkMessages.PurchuaseItemMessage, DontHandle);
      RegisterServerMessage(typeof(ReparentMessage), NetworkMessages.ReparentMessage, DontHandle);
      RegisterServerMessage(typeof(ReparentAndRebuildUIMessage), NetworkMessages.ReparentAndRebuildUIMessage, DontHandle);
    }

    public void Initialize()
    {
      if (messageRegister == null)
        messageRegister = new List<MessageRegisterItem>();
      local = this;
    }

    /// <summary>
    /// Each call adds an entry to messageRegister, so registering the same id twice leaves two
    /// entries.
    /// </summary>
    public void RegisterClientMessage(Type vsNetworkMessageType, short msgTypeID, NetworkMessageDelegate callback)
    {
      messageRegister.Add(new MessageRegisterItem(msgTypeID, callback));
      VSNetworkManager.instance.client.RegisterHandler(msgTypeID, callback);
    }

    public void RegisterServerMessage(Type vsNetworkMessageType, short msgTypeID, NetworkMessageDelegate callback)
    {
      messageRegister.Add(new MessageRegisterItem(msgTypeID, callback));
      NetworkServer.RegisterHandler(msgTypeID, callback);
    }
    #endregion

    #region VSNetMessageCallbacks
    public void HandleVSNetworkMessage(NetworkMessage nmsg)
    {
      var typeMessage = nmsg.ReadMessage<VSNetworkMessage>();
    }

    public void DontHandle(NetworkMessage nmsg)
    {
      // Do nothing
    }
    #endregion

    #region Callbacks (pretty much one per network message (for now)
    /// <summary>
    /// Only clients apply this, because the server returns before reading. The new parent is
    /// attached first, and if AddChild returns false the component stays under its old parent.
    /// </summary>
    public void ReparentMessageCallback(NetworkMessage nmsg)
    {
      if (Network.isServer)
        return;
      var msg = nmsg.ReadMessage<ReparentMessage>();
      ShipComponent component = Engine.inst.componentInstances.Get(msg.componentInstanceID);
      ShipComponent newParent = Engine.inst.componentInstances.Get(msg.newParentInstanceID);
      // Read before AddChild, so the removal below targets the parent the component had when the
      // message arrived.
      ShipComponent oldParent = component.Parent;
      Debug.Log("Got Reparent Message for " + component.name + " to " + newParent.name + " which currently has: " + newParent.children.Count + " children.");

      if (!newParent.AddChild(component))
        return;

      if (oldParent != null)
        oldParent.RemoveChild(component);

      Debug.Log("reparented " + component.name + " to " + newParent.name + " which now has: " + newParent.children.Count + " children.");
    }

    public void ReparentAndRebuildUIMessageCallback(NetworkMessage nmsg)
    {
      if (Network.isServer)
        return;
      ReparentMessageCallback(nmsg);
      // The two UIs are checked independently, so each one that is focused gets rebuilt.
      if (ShipInfoUI.inst.Focused())
        ShipInfoUI.inst.RebuildInventory();
      if (ComponentShopUI.inst.Focused())
        ComponentShopUI.inst.RebuildInventory();
    }
    #endregion

    public struct MessageRegisterItem
    {
      public short id;
      public NetworkMessageDelegate msgDelegate;

      public MessageRegisterItem(short id, NetworkMessageDelegate msgDelegate)
      {
        this.id = id;
        this.msgDelegate = msgDelegate;
      }
    }
  }
}
