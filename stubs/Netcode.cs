/*
 * Stand-in for Unity Netcode for GameObjects. This one process is the host: it is the server, spawning a
 * network object runs OnNetworkSpawn on its behaviours, and an RPC runs as a plain call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
        public virtual void OnDestroy() { }
    }

    public class NetworkObject : MonoBehaviour
    {
        /// <summary>
        /// Netcode would also register the object and send it to clients; here only OnNetworkSpawn
        /// runs.
        /// </summary>
        public void Spawn(bool destroyWithScene = false)
        {
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                behaviour.OnNetworkSpawn();
            }
        }

        public void Despawn(bool destroy = true)
        {
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                behaviour.OnNetworkDespawn();
            }
            if (destroy)
            {
                Destroy(gameObject);
            }
        }
    }

    public class NetworkPrefab
    {
        public GameObject Prefab { get; set; }
    }

    public class NetworkPrefabs
    {
        public List<NetworkPrefab> Prefabs { get; } = new();
    }

    public class NetworkConfig
    {
        public NetworkPrefabs Prefabs { get; } = new();
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public NetworkConfig NetworkConfig { get; } = new();
        /// <summary>
        /// Always true here; in Netcode it becomes true only after StartServer or StartHost.
        /// </summary>
        public bool IsServer { get; } = true;

        private void Awake() => Singleton = this;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }
}
