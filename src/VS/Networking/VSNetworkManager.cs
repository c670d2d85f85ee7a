/*
 * Starts each game instance as a LAN client and turns it into the host if no host answers in time.
 * On Start the discovery component starts a client on the manager's current networkAddress,
 * listens for broadcasts and registers client message handlers. A broadcast that arrives while the
 * client is still unconnected switches the address to the sender and restarts the client.
 * Meanwhile the manager's Start waits waitForHostTime seconds and, if still unconnected, stops
 * listening and stops the client, starts as host, registers client and server handlers and begins
 * broadcasting. Both classes publish themselves through a static instance in Awake, which the
 * other class's Start and callbacks read.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

namespace VS.Networking
{
    public class VSNetworkDiscovery : NetworkDiscovery
    {
        public static VSNetworkDiscovery instance;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // Connects to whatever networkAddress holds before any broadcast arrives; the listener
            // started next can replace that address.
            VSNetworkManager.instance.StartClient();

            instance.Initialize();
            instance.StartAsClient();

            VSNetworkManager.instance.SetupClient();
        }

        public override void OnReceivedBroadcast(string fromAdress, string data)
        {
            // Once connected, later broadcasts are ignored, so a running client is not restarted
            // by each host announcement.
            if (!VSNetworkManager.instance.IsClientConnected())
            {
                Debug.Log("Received broadcast from " + fromAdress);
                VSNetworkManager.instance.networkAddress = fromAdress;
                // The client started in Start tried the old address: it starts over with the host's.
                VSNetworkManager.instance.StopClient();
                VSNetworkManager.instance.StartClient();
                VSNetworkManager.instance.SetupClient();
            }
        }
    }


    public class VSNetworkManager : NetworkManager
    {
        public static VSNetworkManager instance;
        public VSNetworkMessenger messenger;

        public float waitForHostTime = 1f;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            StartCoroutine(TryFindHost(waitForHostTime));
        }

        IEnumerator TryFindHost(float time = 1f)
        {
            // With the default of 1, the switch to host happens one second after Start if no
            // connection exists by then.
            yield return new WaitForSeconds(time);

            if (!IsClientConnected())
            {
                VSNetworkDiscovery.instance.StopBroadcast();
                StopClient();

                base.StartHost();
                SetupClient();
                SetupServer();
                VSNetworkDiscovery.instance.StartAsServer();
                Debug.Log("Unable to locate host, so I am going to become the host!");
            }
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            // Every player object starts at the origin, and Setup runs only after
            // AddPlayerForConnection has tied it to the connection.
            var player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);

            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
            var playerScript = player.GetComponent<Player>();
            playerScript.Setup();
        }

        public void SetupClient()
        {
            // More than 20 registered handlers is taken to mean the client messages are already
            // registered, so a repeat call returns early.
            if (client.handlers.Count > 20)
            {
                Debug.Log("Client has " + client.handlers.Count + " so we dont need to register again");
                return;
            }

            if(messenger == null)
            {
                messenger = new VSNetworkMessenger();
            }

            if(messenger.messageRegister == null)
            {
                messenger.Initialize();
            }

            messenger.RegisterClientMessages();

            Debug.Log("Client messages after setup: " + client.handlers.Count);
        }

        public void SetupServer()
        {
            if (messenger == null)
            {
                messenger = new VSNetworkMessenger();
            }

            if (messenger.messageRegister == null)
            {
                messenger.Initialize();
            }

            messenger.RegisterServerMessages();
        }
    }
}
