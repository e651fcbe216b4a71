// Stand-in for Photon Unity Networking (PUN), the client side the scripts call. The Photon Cloud
// cannot be had here, so the room lives in this process, on this machine, and the local client
// is its master client. RPCs to the local client run at once; RPCs and callbacks from the room
// wait in the message queue, which runs once a frame while isMessageQueueRunning is set. Remote
// players are only names in the room: a test adds them and sends RPCs as them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}
}

public enum PhotonTargets
{
	All, Others, MasterClient, AllBuffered, OthersBuffered
}

public class PhotonPlayer
{
	public string name;
	public int ID;

	public PhotonPlayer(int id, string name)
	{
		ID = id;
		this.name = name;
	}

	public override string ToString()
	{
		return name;
	}
}

public class PhotonMessageInfo
{
	public PhotonPlayer sender;
}

// Written in order by SendNext and read back in the same order by ReceiveNext.
public class PhotonStream
{
	public bool isWriting;
	private List<object> data;
	private int next;

	public PhotonStream(bool write, object[] incoming)
	{
		isWriting = write;
		data = new List<object>(incoming ?? new object[0]);
	}

	public void SendNext(object obj)
	{
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		return data[next++];
	}
}

public class RoomOptions
{
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonView : Photon.MonoBehaviour
{
	public Component observed;
	public PhotonPlayer ownerPlayer;

	// Views of the scene, which no player instantiated, belong to the master client.
	public PhotonPlayer owner
	{
		get { return ownerPlayer ?? PhotonNetwork.masterClient ?? PhotonNetwork.player; }
	}

	public bool isMine
	{
		get { return owner == PhotonNetwork.player; }
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered)
			PhotonNetwork.buffered.Add(new KeyValuePair<PhotonView, string>(this, methodName));
		bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered ||
			(target == PhotonTargets.MasterClient && (PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom));
		if (local)
			Execute(PhotonNetwork.player, methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == PhotonNetwork.player)
			Execute(PhotonNetwork.player, methodName, parameters);
		else
			PhotonNetwork.sentToOthers.Add(methodName + " to " + targetPlayer);
	}

	// Runs the method marked [RPC] with that name on this object's components.
	internal void Execute(PhotonPlayer sender, string methodName, object[] parameters)
	{
		if (this == null)
			return;
		foreach (Component c in gameObject.GetComponents<Component>())
		{
			for (Type t = c.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName || m.GetCustomAttribute<RPC>() == null)
						continue;
					ParameterInfo[] p = m.GetParameters();
					List<object> args = new List<object>(parameters);
					if (p.Length == args.Count + 1 && p[p.Length - 1].ParameterType == typeof(PhotonMessageInfo))
					{
						PhotonMessageInfo info = new PhotonMessageInfo();
						info.sender = sender;
						args.Add(info);
					}
					try
					{
						m.Invoke(c, args.ToArray());
					}
					catch (TargetInvocationException e)
					{
						Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in RPC " + methodName);
					}
					catch (ArgumentException)
					{
						Debug.LogError("RPC " + methodName + " was called with the wrong parameters");
					}
					return;
				}
		}
		Debug.LogError("PhotonView on " + gameObject.name + " has no method \"" + methodName + "\" marked with the [RPC] attribute");
	}
}

public static class PhotonNetwork
{
	private static PhotonPlayer local = new PhotonPlayer(1, "");
	private static List<PhotonPlayer> players = new List<PhotonPlayer>();
	private static Queue<Action> queue = new Queue<Action>();
	private static float serializeTimer;
	internal static List<KeyValuePair<PhotonView, string>> buffered = new List<KeyValuePair<PhotonView, string>>();

	public static bool isMessageQueueRunning = true;
	public static int sendRateOnSerialize = 10;
	// RPCs addressed to remote players only, which nothing here runs; Disconnect clears them.
	public static List<string> sentToOthers = new List<string>();

	static PhotonNetwork()
	{
		Engine.beforeUpdate += Dispatch;
	}

	public static bool connected { get; private set; }

	public static bool inRoom
	{
		get { return players.Count > 0; }
	}

	public static PhotonPlayer player
	{
		get { return local; }
	}

	public static string playerName
	{
		get { return local.name; }
		set { local.name = value; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return inRoom ? players.ToArray() : new PhotonPlayer[] { local }; }
	}

	public static PhotonPlayer masterClient
	{
		get { return inRoom ? players[0] : null; }
	}

	public static bool isMasterClient
	{
		get { return masterClient == local; }
	}

	public static void ConnectUsingSettings(string gameVersion)
	{
		connected = true;
	}

	public static void JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || inRoom)
			return;
		players.Add(local);
		queue.Enqueue(() => Engine.Broadcast("OnJoinedRoom"));
	}

	public static void LeaveRoom()
	{
		if (!inRoom)
			return;
		players.Clear();
		buffered.Clear();
		queue.Enqueue(() => Engine.Broadcast("OnLeftRoom"));
	}

	public static void Disconnect()
	{
		players.Clear();
		buffered.Clear();
		queue.Clear();
		sentToOthers.Clear();
		if (connected)
			queue.Enqueue(() => Engine.Broadcast("OnDisconnectedFromPhoton"));
		connected = false;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		UnityEngine.Object prefab = Resources.Load(prefabName);
		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources");
			return null;
		}
		if (((GameObject)prefab).GetComponent<PhotonView>() == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: the prefab \"" + prefabName + "\" has no PhotonView");
			return null;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		go.GetComponent<PhotonView>().ownerPlayer = local;
		return go;
	}

	public static void Destroy(GameObject go)
	{
		RemoveRPCs(go.GetComponent<PhotonView>());
		UnityEngine.Object.Destroy(go);
	}

	public static void RemoveRPCs(PhotonView view)
	{
		buffered.RemoveAll(rpc => rpc.Key == view);
	}

	// Test side: a remote player joins the room.
	public static PhotonPlayer AddRemotePlayer(string name)
	{
		PhotonPlayer remote = new PhotonPlayer(players.Count + 1, name);
		players.Add(remote);
		queue.Enqueue(() => Engine.Broadcast("OnPhotonPlayerConnected", remote));
		return remote;
	}

	// Test side: an RPC that a remote player sent to this client arrives with the message queue.
	public static void ReceiveRPC(PhotonPlayer sender, PhotonView view, string methodName, params object[] parameters)
	{
		queue.Enqueue(() => view.Execute(sender, methodName, parameters));
	}

	private static void Dispatch()
	{
		while (isMessageQueueRunning && queue.Count > 0)
			queue.Dequeue()();
		if (!inRoom)
			return;
		serializeTimer += Time.deltaTime;
		if (serializeTimer < 1f / sendRateOnSerialize)
			return;
		serializeTimer = 0;
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)))
		{
			if (!view.enabled || !view.isMine || view.observed == null)
				continue;
			PhotonStream stream = new PhotonStream(true, null);
			PhotonMessageInfo info = new PhotonMessageInfo();
			info.sender = local;
			Engine.Send(view.observed, "OnPhotonSerializeView", new object[] { stream, info });
		}
	}
}
