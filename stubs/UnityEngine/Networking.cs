// Plain stand-in for the Unity engine: UNet's high-level API in host mode inside one process (no sockets).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Network
    {
        // The legacy networking API: only Network.InitializeServer makes it true, and UNet's host does not.
        public static bool isServer { get { return false; } }
    }
}

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }

    public static class MsgType
    {
        public const short Rpc = 2;
        public const short Command = 5;
        internal const short InternalHighest = 31;
    }

    public static class NetworkCRC
    {
        internal static readonly Dictionary<string, int> scripts = new Dictionary<string, int>();
        public static void RegisterBehaviour(string name, int channel) { scripts[name] = channel; }
    }

    public struct NetworkInstanceId
    {
        readonly uint m_Value;
        internal NetworkInstanceId(uint value) { m_Value = value; }
        internal uint Value { get { return m_Value; } }
        internal bool IsEmpty() { return m_Value == 0; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId && ((NetworkInstanceId)obj).m_Value == m_Value; }
        public override int GetHashCode() { return (int)m_Value; }
        public override string ToString() { return m_Value.ToString(); }
    }

    public class NetworkWriter
    {
        readonly MemoryStream m_Stream = new MemoryStream();
        readonly BinaryWriter m_Writer;

        public NetworkWriter() { m_Writer = new BinaryWriter(m_Stream, new UTF8Encoding(false)); }

        internal byte[] ToArray() { return m_Stream.ToArray(); }

        internal void StartMessage(short msgType) { m_Stream.SetLength(0); Write((ushort)0); Write(msgType); }
        internal void FinishMessage()
        {
            long end = m_Stream.Position;
            m_Stream.Position = 0;
            m_Writer.Write((ushort)(end - 4));
            m_Stream.Position = end;
        }

        public void WritePackedUInt32(uint value)
        {
            if (value <= 240) { Write((byte)value); return; }
            if (value <= 2287) { Write((byte)((value - 240) / 256 + 241)); Write((byte)((value - 240) % 256)); return; }
            if (value <= 67823) { Write((byte)249); Write((byte)((value - 2288) / 256)); Write((byte)((value - 2288) % 256)); return; }
            if (value <= 16777215) { Write((byte)250); Write((byte)value); Write((byte)(value >> 8)); Write((byte)(value >> 16)); return; }
            Write((byte)251); m_Writer.Write(value);
        }

        internal void Write(byte value) { m_Writer.Write(value); }
        public void Write(short value) { m_Writer.Write(value); }
        public void Write(ushort value) { m_Writer.Write(value); }
        public void Write(float value) { m_Writer.Write(value); }
        public void Write(bool value) { m_Writer.Write((byte)(value ? 1 : 0)); }
        public void Write(string value)
        {
            if (value == null) { Write((ushort)0); return; }
            var bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length >= 32768) throw new IndexOutOfRangeException("Serialize(string) too long: " + bytes.Length);
            Write((ushort)bytes.Length);
            m_Writer.Write(bytes);
        }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        internal void Write(NetworkIdentity value) { WritePackedUInt32(value == null ? 0 : value.netId.Value); }
        public void Write(GameObject value)
        {
            if (value == null) { WritePackedUInt32(0); return; }
            var id = value.GetComponent<NetworkIdentity>();
            if (id == null) Debug.LogWarning("NetworkWriter " + value + " has no NetworkIdentity");
            Write(id);
        }
    }

    public class NetworkReader
    {
        readonly MemoryStream m_Stream;
        readonly BinaryReader m_Reader;

        internal NetworkReader(byte[] buffer) { m_Stream = new MemoryStream(buffer, false); m_Reader = new BinaryReader(m_Stream, Encoding.UTF8); }

        internal int Position { get { return (int)m_Stream.Position; } }
        internal int Length { get { return (int)m_Stream.Length; } }

        public uint ReadPackedUInt32()
        {
            byte a0 = ReadByte();
            if (a0 < 241) return a0;
            byte a1 = ReadByte();
            if (a0 <= 248) return (uint)(240 + 256 * (a0 - 241) + a1);
            byte a2 = ReadByte();
            if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
            byte a3 = ReadByte();
            if (a0 == 250) return a1 + ((uint)a2 << 8) + ((uint)a3 << 16);
            byte a4 = ReadByte();
            if (a0 == 251) return a1 + ((uint)a2 << 8) + ((uint)a3 << 16) + ((uint)a4 << 24);
            throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + a0);
        }

        internal byte ReadByte() { return m_Reader.ReadByte(); }
        internal short ReadInt16() { return m_Reader.ReadInt16(); }
        public ushort ReadUInt16() { return m_Reader.ReadUInt16(); }
        public float ReadSingle() { return m_Reader.ReadSingle(); }
        public bool ReadBoolean() { return ReadByte() == 1; }
        byte[] ReadBytes(int count)
        {
            var bytes = m_Reader.ReadBytes(count);
            if (bytes.Length != count) throw new EndOfStreamException("NetworkReader: read past the end of the message");
            return bytes;
        }
        public string ReadString()
        {
            int count = ReadUInt16();
            return count == 0 ? "" : Encoding.UTF8.GetString(ReadBytes(count));
        }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        internal NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        /// <summary>
        /// Looks only in the server's object table, so when no server is running every non-zero id
        /// gives null and a warning; UNet's reader looks in the client scene when the server is not
        /// active.
        /// </summary>
        internal NetworkIdentity ReadNetworkIdentity()
        {
            var netId = ReadNetworkId();
            if (netId.IsEmpty()) return null;
            var id = NetworkServer.FindIdentity(netId);
            if (id == null) Debug.LogWarning("ReadNetworkIdentity netId:" + netId + " go: null");
            return id;
        }
        public GameObject ReadGameObject()
        {
            var id = ReadNetworkIdentity();
            return id == null ? null : id.gameObject;
        }
    }

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) { }
        public virtual void Serialize(NetworkWriter writer) { }
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        internal short msgType;
        internal NetworkConnection conn;
        internal NetworkReader reader;
        internal NetworkMessage() { }

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public class NetworkConnection
    {
        public string address;
        public int connectionId;
        internal bool isConnected;
        internal NetworkClient client;          // the client this connection belongs to (client side only)
        internal NetworkConnection peer;        // the other end in this process
        internal readonly Dictionary<short, GameObject> players = new Dictionary<short, GameObject>();

        internal NetworkConnection(string address, int connectionId) { this.address = address; this.connectionId = connectionId; }

        internal bool Send(short msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            writer.StartMessage(msgType);
            msg.Serialize(writer);
            writer.FinishMessage();
            return SendBytes(writer.ToArray());
        }

        // Delivers at once to the other end: the message header is read back, then its handler runs.
        internal bool SendBytes(byte[] bytes)
        {
            if (!isConnected || peer == null) { Debug.LogError("NetworkConnection " + connectionId + " (" + address + ") is not connected"); return false; }
            var reader = new NetworkReader(bytes);
            reader.ReadUInt16();
            var msg = new NetworkMessage { msgType = reader.ReadInt16(), reader = reader, conn = peer };
            if (peer.client != null) peer.client.Receive(msg);
            else NetworkServer.Receive(msg);
            return true;
        }

        public override string ToString() { return "hostId: 0 connectionId: " + connectionId + " isReady: " + isConnected; }
    }

    public class NetworkClient
    {
        static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();
        static bool s_IsActive;
        readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal NetworkConnection connection;

        internal NetworkClient() { s_Clients.Add(this); }

        public static bool active { get { return s_IsActive; } }
        public Dictionary<short, NetworkMessageDelegate> handlers { get { return m_Handlers; } }
        internal bool isConnected { get { return connection != null && connection.isConnected; } }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { NetworkServer.Register(m_Handlers, msgType, handler); }

        // A connection attempt to a remote host: this machine's network has none, so it stays unconnected.
        internal void Connect(string address, int port)
        {
            s_IsActive = true;
            connection = new NetworkConnection(address, -1) { client = this };
        }

        internal void Receive(NetworkMessage msg)
        {
            if (msg.msgType == MsgType.Rpc) { NetworkServer.HandleCall(msg.reader, true, null); return; }
            NetworkMessageDelegate handler;
            if (m_Handlers.TryGetValue(msg.msgType, out handler)) handler(msg);
            else Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
        }

        internal static void ShutdownAll() { foreach (var c in s_Clients.ToArray()) c.Shutdown(); }

        internal void Shutdown()
        {
            if (connection != null) connection.isConnected = false;
            if (NetworkServer.localClient == this) NetworkServer.RemoveLocalClient();
            s_Clients.Remove(this);
            if (s_Clients.Count == 0) s_IsActive = false;
        }
    }

    public static class NetworkServer
    {
        static bool s_Active, s_LocalClientActive;
        static uint s_NextNetworkId = 1;
        static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        static readonly ReadOnlyCollection<NetworkConnection> s_ReadOnlyConnections = s_Connections.AsReadOnly();
        internal static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
        internal static NetworkClient localClient;
        internal static NetworkConnection localConnection;   // the server's end of the host's own client

        public static bool active { get { return s_Active; } }
        public static bool localClientActive { get { return s_LocalClientActive; } }
        public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ReadOnlyConnections; } }

        internal static bool Listen()
        {
            if (s_Active) { Debug.LogError("StartServer listen failed: the server is already running."); return false; }
            s_Active = true;
            return true;
        }

        internal static NetworkClient ConnectLocalClient()
        {
            var client = new NetworkClient();
            client.Connect("localServer", 0);
            localConnection = new NetworkConnection("localClient", 0) { isConnected = true };
            client.connection = new NetworkConnection("localServer", 0) { isConnected = true, client = client, peer = localConnection };
            localConnection.peer = client.connection;
            s_Connections.Insert(0, localConnection);
            localClient = client;
            s_LocalClientActive = true;
            return client;
        }

        internal static void RemoveLocalClient()
        {
            s_Connections.Remove(localConnection);
            if (localConnection != null) localConnection.isConnected = false;
            localConnection = null;
            localClient = null;
            s_LocalClientActive = false;
        }

        // The server stops: its connections close and every spawned object is back to unspawned.
        internal static void Shutdown()
        {
            if (localClient != null) localClient.Shutdown();
            foreach (var c in s_Connections) c.isConnected = false;
            s_Connections.Clear();
            foreach (var id in new List<NetworkIdentity>(objects.Values)) if (!ReferenceEquals(id, null)) id.ResetState();
            objects.Clear();
            handlers.Clear();
            s_Active = false;
        }

        // Everything back to a fresh process (the registered Command/Rpc delegates stay: static constructors run once).
        internal static void Reset()
        {
            Shutdown();
            NetworkClient.ShutdownAll();
            NetworkManager.ResetStatics();
            s_NextNetworkId = 1;
        }

        internal static void Register(Dictionary<short, NetworkMessageDelegate> table, short msgType, NetworkMessageDelegate handler)
        {
            if (handler == null) { Debug.LogError("RegisterHandler id:" + msgType + " handler is null"); return; }
            if (msgType <= MsgType.InternalHighest) { Debug.LogError("RegisterHandler: Cannot replace system message handler " + msgType); return; }
            table[msgType] = handler;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { Register(handlers, msgType, handler); }

        internal static void Receive(NetworkMessage msg)
        {
            if (msg.msgType == MsgType.Command) { HandleCall(msg.reader, false, msg.conn); return; }
            NetworkMessageDelegate handler;
            if (handlers.TryGetValue(msg.msgType, out handler)) handler(msg);
            else Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool result = true;
            foreach (var conn in s_Connections.ToArray()) result &= conn.Send(msgType, msg);
            return result;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            var conn = s_Connections.Find(c => c.connectionId == connectionId);
            if (conn != null) conn.Send(msgType, msg);
            else Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
        }

        // To every client that sees the object; in this process that is the host's own client.
        internal static void SendBytesToReady(byte[] bytes)
        {
            if (localConnection != null) localConnection.SendBytes(bytes);
        }

        // A Command (on the server, from conn) or an Rpc (on the client): hash and netId, then the arguments.
        internal static void HandleCall(NetworkReader reader, bool rpc, NetworkConnection conn)
        {
            int hash = (int)reader.ReadPackedUInt32();
            var netId = reader.ReadNetworkId();
            var id = FindIdentity(netId);
            if (id == null)
            {
                if (rpc) Debug.LogWarning("Could not find target object with netId:" + netId + " for RPC call " + hash);
                else Debug.LogWarning("Instance not found when handling Command message [netId=" + netId + "]");
                return;
            }
            if (!rpc && !conn.players.ContainsValue(id.gameObject) && id.clientAuthorityOwner != conn)
            {
                Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
                return;
            }
            NetworkBehaviour.Invoke(id, hash, rpc, reader);
        }

        internal static NetworkIdentity FindIdentity(NetworkInstanceId netId)
        {
            NetworkIdentity id;
            return objects.TryGetValue(netId.Value, out id) && id != null ? id : null;
        }

        static NetworkIdentity Identity(GameObject obj)
        {
            var id = obj.GetComponent<NetworkIdentity>();
            return id != null ? id : obj.AddComponent<NetworkIdentity>();
        }

        /// <summary>
        /// Spawning here only assigns a netId and records the object: no OnStartServer or
        /// OnStartClient callbacks run and no spawn message reaches any client, as they do in UNet,
        /// and the hasAuthority set below is the value UNet's OnStartServer would set.
        /// </summary>
        internal static bool Spawn(GameObject obj)
        {
            if (obj == null) { Debug.LogError("SpawnObject object is null"); return false; }
            if (!s_Active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return false; }
            var id = Identity(obj);
            if (id.isServer) return true;
            id.isServer = true;
            id.hasAuthority = !id.localPlayerAuthority;
            id.m_NetId = new NetworkInstanceId(s_NextNetworkId++);
            objects[id.m_NetId.Value] = id;
            return true;
        }

        public static bool SpawnWithClientAuthority(GameObject obj, GameObject player)
        {
            var uv = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (uv == null) { Debug.LogError("SpawnWithClientAuthority player object has no NetworkIdentity"); return false; }
            if (uv.connectionToClient == null) { Debug.LogError("SpawnWithClientAuthority player object is not a player."); return false; }
            return SpawnWithClientAuthority(obj, uv.connectionToClient);
        }

        internal static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            if (!Spawn(obj)) return false;
            var id = obj.GetComponent<NetworkIdentity>();
            if (conn == null) { Debug.LogError("AssignClientAuthority for " + obj + " owner cannot be null. Use RemoveClientAuthority() instead."); return false; }
            if (id.clientAuthorityOwner != null) { Debug.LogError("AssignClientAuthority for " + obj + " already has an owner. Use RemoveClientAuthority() first."); return false; }
            id.clientAuthorityOwner = conn;
            id.hasAuthority = conn == localConnection;
            return true;
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (conn == null || player == null) { Debug.LogError("AddPlayer: connection and player must not be null"); return false; }
            if (playerControllerId < 0 || playerControllerId > 32) { Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " is out of range"); return false; }
            GameObject current;
            if (conn.players.TryGetValue(playerControllerId, out current) && current != null) { Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use."); return false; }
            var id = Identity(player);
            conn.players[playerControllerId] = player;
            id.connectionToClient = conn;
            if (!Spawn(player)) return false;
            // The local player's flags are set directly, and OnStartLocalPlayer, which UNet calls
            // on the player's behaviours, is not called here.
            if (conn == localConnection)
            {
                id.isLocalPlayer = true;
                id.hasAuthority = true;
                id.connectionToServer = localClient.connection;
            }
            return true;
        }

        internal static void Forget(NetworkIdentity id)
        {
            NetworkIdentity known;
            if (!id.m_NetId.IsEmpty() && objects.TryGetValue(id.m_NetId.Value, out known) && ReferenceEquals(known, id)) objects.Remove(id.m_NetId.Value);
            var conn = id.connectionToClient;
            if (conn == null) return;
            foreach (var pair in new List<KeyValuePair<short, GameObject>>(conn.players))
                if (ReferenceEquals(pair.Value, id.gameObject)) conn.players.Remove(pair.Key);
        }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        internal bool localPlayerAuthority;
        [NonSerialized] internal NetworkInstanceId m_NetId;
        [NonSerialized] internal bool isServer, isLocalPlayer, hasAuthority;
        [NonSerialized] internal NetworkConnection connectionToClient, connectionToServer, clientAuthorityOwner;

        public NetworkInstanceId netId { get { return m_NetId; } }

        internal void ResetState()
        {
            m_NetId = new NetworkInstanceId(0);
            isServer = isLocalPlayer = hasAuthority = false;
            connectionToClient = connectionToServer = clientAuthorityOwner = null;
        }

        internal override void OnDestroyedInternal() { base.OnDestroyedInternal(); NetworkServer.Forget(this); }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        class Invoker { internal Type type; internal CmdDelegate func; internal bool rpc; }
        static readonly Dictionary<int, Invoker> s_Invokers = new Dictionary<int, Invoker>();

        [NonSerialized] NetworkIdentity m_Identity;
        [NonSerialized] uint m_SyncVarDirtyBits;
        [NonSerialized] bool m_SyncVarGuard;

        internal NetworkIdentity identity
        {
            get
            {
                if (m_Identity == null) m_Identity = GetComponent<NetworkIdentity>();
                if (m_Identity == null) m_Identity = gameObject.AddComponent<NetworkIdentity>();
                return m_Identity;
            }
        }

        /// <summary>
        /// In UNet, isServer is true only for an object spawned on an active server, but here it is
        /// true for every behaviour while the server runs, spawned or not. Likewise, isClient
        /// follows NetworkClient.active rather than whether the object was spawned on a client. As
        /// a result, the spawn check in SendRPCInternal passes for an unspawned object.
        /// </summary>
        public bool isServer { get { return NetworkServer.active; } }
        public bool isClient { get { return NetworkClient.active; } }
        public bool isLocalPlayer { get { return identity.isLocalPlayer; } }
        public bool hasAuthority { get { return identity.hasAuthority; } }
        internal NetworkConnection connectionToServer { get { return identity.connectionToServer; } }

        protected internal uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }
        protected internal bool syncVarHookGuard { get { return m_SyncVarGuard; } set { m_SyncVarGuard = value; } }
        internal void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }
        internal void ClearAllDirtyBits() { m_SyncVarDirtyBits = 0; }

        /// <summary>
        /// A change here only marks dirty bits; this stub never serializes or sends them, while
        /// UNet sends dirty SyncVars to its clients on its updates.
        /// </summary>
        protected internal void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            bool changed = value == null ? fieldValue != null : !value.Equals(fieldValue);
            if (!changed) return;
            fieldValue = value;
            SetDirtyBit(dirtyBit);
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            if (!initialState) writer.WritePackedUInt32(0);
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (!initialState) reader.ReadPackedUInt32();
        }

        protected internal static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { Register(invokeClass, cmdHash, func, false); }
        protected internal static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { Register(invokeClass, cmdHash, func, true); }

        static void Register(Type invokeClass, int hash, CmdDelegate func, bool rpc)
        {
            if (!s_Invokers.ContainsKey(hash)) s_Invokers[hash] = new Invoker { type = invokeClass, func = func, rpc = rpc };
        }

        // Runs the delegate registered for the hash on the object's behaviour of the registered class.
        internal static bool Invoke(NetworkIdentity id, int hash, bool rpc, NetworkReader reader)
        {
            Invoker inv;
            string kind = rpc ? "ClientRpc" : "command";
            if (s_Invokers.TryGetValue(hash, out inv) && inv.rpc == rpc)
                foreach (var nb in id.gameObject.GetComponents<NetworkBehaviour>())
                    if (inv.type.IsInstanceOfType(nb)) { inv.func(nb, reader); return true; }
            Debug.LogError("Found no receiver for incoming " + kind + " [" + hash + "] on " + id.gameObject + ", the server and client should have the same NetworkBehaviour instances [netId=" + id.netId + "].");
            return false;
        }

        /// <summary>
        /// channelId and cmdName are ignored, and the command always goes through the host's own
        /// client and runs before this returns. UNet sends it on the given channel through the
        /// client scene's ready connection, so a client made by StartClient cannot send commands
        /// here.
        /// </summary>
        protected internal void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority) { Debug.LogWarning("Trying to send command for object without authority."); return; }
            var client = NetworkServer.localClient;
            if (client == null || !client.isConnected) { Debug.LogError("Send command attempted with no client running [client=" + connectionToServer + "]."); return; }
            writer.FinishMessage();
            client.connection.SendBytes(writer.ToArray());
        }

        /// <summary>
        /// channelId and rpcName are ignored, and the Rpc reaches only the host's own client,
        /// running at once instead of on the given channel.
        /// </summary>
        protected internal void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer) { Debug.LogWarning("ClientRpc call on un-spawned object"); return; }
            writer.FinishMessage();
            NetworkServer.SendBytesToReady(writer.ToArray());
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        static readonly List<Transform> s_StartPositions = new List<Transform>();
        static int s_StartPositionIndex;

        [NonSerialized] public NetworkClient client;
        [NonSerialized] internal bool isNetworkActive;
        internal GameObject m_PlayerPrefab;
        internal string m_NetworkAddress = "localhost";
        internal int networkPort = 7777;

        public GameObject playerPrefab { get { return m_PlayerPrefab; } internal set { m_PlayerPrefab = value; } }
        public string networkAddress { get { return m_NetworkAddress; } set { m_NetworkAddress = value; } }

        /// <summary>
        /// Each manager created outside an asset takes over singleton even when one already exists;
        /// UNet's default keeps the first manager and destroys the new one.
        /// </summary>
        internal override void OnCreatedInternal()
        {
            base.OnCreatedInternal();
            if (!transform.root.gameObject.asset) singleton = this;
        }

        internal override void OnDestroyedInternal()
        {
            base.OnDestroyedInternal();
            if (isNetworkActive) StopHost();
            else if (client != null) StopClient();
            if (singleton == this) singleton = null;
        }

        internal static void ResetStatics() { singleton = null; s_StartPositions.Clear(); s_StartPositionIndex = 0; }
        internal static void RegisterStartPosition(Transform start) { s_StartPositions.Add(start); }
        internal static void UnRegisterStartPosition(Transform start) { s_StartPositions.Remove(start); }

        /// <summary>
        /// This always goes round-robin over the registered positions; UNet's manager picks a
        /// random one unless its spawn method is set to round-robin.
        /// </summary>
        public Transform GetStartPosition()
        {
            s_StartPositions.RemoveAll(t => t == null);
            if (s_StartPositions.Count == 0) return null;
            if (s_StartPositionIndex >= s_StartPositions.Count) s_StartPositionIndex = 0;
            return s_StartPositions[s_StartPositionIndex++];
        }

        // Server plus a client of its own in this process; the local player is added as UNet does once it connects.
        public virtual NetworkClient StartHost()
        {
            // None of UNet's virtual callbacks such as OnStartHost, OnStartServer or
            // OnClientConnect run here, and the player is added whenever a prefab is set, with no
            // auto-create option.
            if (!NetworkServer.Listen()) return null;
            isNetworkActive = true;
            client = NetworkServer.ConnectLocalClient();
            if (m_PlayerPrefab == null) Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
            else OnServerAddPlayer(NetworkServer.localConnection, 0);
            return client;
        }

        internal void StopHost()
        {
            NetworkServer.Shutdown();
            isNetworkActive = false;
            StopClient();
        }

        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            client.Connect(m_NetworkAddress, networkPort);
            return client;
        }

        public void StopClient()
        {
            if (client != null) client.Shutdown();
            client = null;
        }

        public bool IsClientConnected() { return client != null && client.isConnected; }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            var start = GetStartPosition();
            var player = start != null ? Instantiate(m_PlayerPrefab, start.position, start.rotation) : Instantiate(m_PlayerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }
    }

    internal class NetworkStartPosition : MonoBehaviour
    {
        internal override void OnCreatedInternal()
        {
            base.OnCreatedInternal();
            if (!transform.root.gameObject.asset) NetworkManager.RegisterStartPosition(transform);
        }

        internal override void OnDestroyedInternal() { base.OnDestroyedInternal(); NetworkManager.UnRegisterStartPosition(transform); }
    }

    // Broadcast discovery on the local network. This machine has no other player, so a client hears nothing.
    public class NetworkDiscovery : MonoBehaviour
    {
        internal string broadcastData = "HELLO";
        [NonSerialized] internal bool initialized, running, isServer, isClient;

        public bool Initialize()
        {
            if (broadcastData.Length >= 1024) { Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024"); return false; }
            initialized = true;
            return true;
        }

        public bool StartAsClient()
        {
            if (running) { Debug.LogWarning("NetworkDiscovery StartAsClient already started"); return false; }
            if (!initialized) { Debug.LogError("NetworkDiscovery StartAsClient, NetworkDiscovery is not initialized"); return false; }
            running = isClient = true;
            return true;
        }

        /// <summary>
        /// This only sets flags; unlike UNet, which starts a broadcast through its transport,
        /// nothing is ever sent.
        /// </summary>
        public bool StartAsServer()
        {
            if (running) { Debug.LogWarning("NetworkDiscovery StartAsServer already started"); return false; }
            if (!initialized) { Debug.LogError("NetworkDiscovery StartAsServer, NetworkDiscovery is not initialized"); return false; }
            running = isServer = true;
            return true;
        }

        public void StopBroadcast()
        {
            if (!initialized) { Debug.LogError("NetworkDiscovery StopBroadcast not initialized"); return; }
            if (!running) { Debug.LogWarning("NetworkDiscovery StopBroadcast not started"); return; }
            running = isServer = isClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }
}
