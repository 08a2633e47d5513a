/*
 * Keeps the list of clients at the table. Player-info messages are parsed from JSON and added at
 * most once per player ID, and only with a seat index of zero or more, after which
 * onNewUserConnect is raised. Joining a room adds the local player and asks GameManager to create
 * it, while other code removes players or looks them up by ID.
 */
using UnityEngine;
using tag.network.appwarp;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PlayerManager : MonoBehaviour
{
    public delegate void OnNewUserConnect(Client client);
    public static event OnNewUserConnect onNewUserConnect;

    public void RaiseOnNewUserConnect(Client client)
    {
        // With no subscribers the event is null, and this check keeps the raise from throwing.
        if (onNewUserConnect != null)
        {
            onNewUserConnect(client);
        }
    }
    
    [SerializeField]
    public Client ownPlayer;
    [SerializeField]
    public List<Client> allPlayersList;

    public float no;

    public static PlayerManager Instance;

	void Start ()
	{
	    Instance = this;

	    allPlayersList = new List<Client>() {};
    }

    #region Event Registration
    void OnEnable()
    {
        NetworkManager.onUserInfo += OnUserInfo;
        NetworkManager.onRoomJoined += OnRoomJoined;
    }

    void OnDisable()
    {
        NetworkManager.onUserInfo -= OnUserInfo;
        NetworkManager.onRoomJoined -= OnRoomJoined;
    }
    #endregion

    #region Multiplayer
    void OnUserInfo(string userInfo)
    {
        var client = JsonConvert.DeserializeObject<Client>(userInfo);
        
        // Example: seat -1 is ignored; seat 2 with an ID already in the list is ignored; seat 2
        // with a new ID is added and announced.
        if (client.seatIndex >= 0 && !IsPlayerGenerated(client))
        {
            allPlayersList.Add(client);
            RaiseOnNewUserConnect(client);
        }
	}
    bool IsPlayerGenerated(Client client)
    {
        for (int i = 0; i < allPlayersList.Count; i++)
        {
            if (allPlayersList[i].playerID.Equals(client.playerID))
            {
                return true;
            }
        }
        return false;
    }
    void OnRoomJoined(Room room)
    {
        if (room != null)
        {
            // The local player is listed without raising onNewUserConnect; GameManager creates it
            // directly instead.
            allPlayersList.Add(ownPlayer);

            GameManager.Instance.CreateOwnPlayer(ownPlayer);
        }
    }
    #endregion

    public void RemovePlayerByID(string playerID)
    {
        for (int i = 0; i < allPlayersList.Count; i++)
        {
            if (allPlayersList[i].playerID.Equals(playerID))
            {
                // Removes only the first match, and the break ends the loop as soon as the list
                // has shrunk.
                allPlayersList.Remove(allPlayersList[i]);
                break;
            }
        }
    }

    public Client GetAssociatedClient(string playerID)
    {
        for (int i = 0; i < allPlayersList.Count; i++)
        {
            if (allPlayersList[i].playerID.Equals(playerID))
            {
                return allPlayersList[i];
            }
        }
        // Returned when no client in the list has that ID.
        return null;
    }
}
