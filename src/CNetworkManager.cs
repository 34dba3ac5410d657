/*
 * Runs the Photon connection, lobby and room flow through an immediate-mode GUI. startNetwork
 * activates the object and connects; OnConnectedToMaster joins the StairJam lobby, and
 * OnJoinedLobby then polls the room list every two seconds. In OnGUI the host creates a room with
 * a random name, and other players get one join button per listed room. CGame.startGame is called
 * either from Update, once the room's player count reaches iRoomMaxCount, or from OnGUI, once
 * game.hud exists. CLevel reads bIsHost through getIsHost to decide which peer does the deciding
 * work.
 */
using UnityEngine;
using UnityEngine.UI;

public class CNetworkManager : Photon.PunBehaviour
{
    /// <summary>
    /// Used by both CreateRoom and JoinLobby, so the polled list shows rooms created in this lobby.
    /// </summary>
    const string sLOBBY_NAME = "StairJam";
    public bool bActive = false;
    public bool bPlaying = false;
    public bool bStartingGame;
    public bool bIsHost = false;
    RoomInfo[] aRoomInfos;
    string sRoomName;
    int iRoomMaxCount;
    int iNextColor;
    public CGame game;
    public System.Guid guid;
    public Text txtWaitingRooms;

    // Use this for initialization
    void Start()
    {
        // Kept inactive until startNetwork, so Update and OnGUI do not run before a connection is
        // requested.
        this.gameObject.SetActive(false);
        iNextColor = 0;
        guid = System.Guid.NewGuid();
        PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
        // The lobby is joined explicitly in OnConnectedToMaster, using the typed lobby.
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.automaticallySyncScene = true;


    }

    // Update is called once per frame
    void Update()
    {
        if (bStartingGame)
        {
            if (PhotonNetwork.room == null)
            {

            }
            else if ((PhotonNetwork.room.playerCount >= iRoomMaxCount) )
            {
                bStartingGame = false;
                bPlaying = true;
                game.startGame();

            }
        }
    }
    public override void OnJoinedLobby()
    {
        // The first poll runs after 2 seconds and then repeats every 2 seconds, by method name.
        InvokeRepeating("giveMeMyDamnRooms", 2, 2);
    }
    public void giveMeMyDamnRooms()
    {
        aRoomInfos = PhotonNetwork.GetRoomList();
        
        // The waiting label shows only while the list is empty.
        txtWaitingRooms.enabled = (aRoomInfos.Length == 0);
    }
    public override void OnReceivedRoomListUpdate()
    {
        base.OnReceivedRoomListUpdate();
    }
    public override void OnDisconnectedFromPhoton()
    {
        // Losing the Photon connection quits the application.
        Application.Quit();
    }
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
    }

    void OnGUI()
    {
        if (!PhotonNetwork.connected)
        {
            GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
        }
        else if (PhotonNetwork.room == null)
        {

            if (GUI.Button(new Rect(100, 100, 250, 100), "Start Server"))
            {
                bIsHost = true;
                iRoomMaxCount = 2;
                // Random.Range with int bounds excludes the maximum, so one of the ten names is
                // picked. The loop retries with a new name while CreateRoom returns false. The
                // room allows 4 players, although the game starts at 2.
                do
                {
                    switch (UnityEngine.Random.Range(0, 10))
                    {
                        case 0: { sRoomName = "Mango"; break; }
                       
                        case 1: { sRoomName = "Handkerchief"; break; }
                        
                        case 2: { sRoomName = "Turnip"; break; }
                       
                        case 3: { sRoomName = "Knickers"; break; }
                       
                        case 4: { sRoomName = "Kebab"; break; }
                        
                        case 5: { sRoomName = "Mr. Brown"; break; }
                        
                        case 6: { sRoomName = "The Room"; break; }
                        
                        case 7: { sRoomName = "Slumber"; break; }
                        
                        case 8: { sRoomName = "Extraccion"; break; }
                        
                        case 9: { sRoomName = "Kind Tremere"; break; }
                       
                    }
                } while(!PhotonNetwork.CreateRoom(sRoomName, new RoomOptions() { maxPlayers = 4 }, new TypedLobby(sLOBBY_NAME, LobbyType.Default)));
            }
            if (aRoomInfos != null)
            {
                for(int i = 0; i < aRoomInfos.Length;i++)
                {
                    // Buttons are stacked 110 pixels apart: room 0 at y 100, room 1 at y 210.
                    if (GUI.Button(new Rect(400, 100+110*i, 250, 50), "Join " + aRoomInfos[i].name))
                    {
                        bIsHost = false;
                        // Set before joining, so Update starts the game once the room is joined.
                        bStartingGame = true;
                        PhotonNetwork.JoinRoom(aRoomInfos[i].name);
                    }
                }
            }
            

        }
        else
        {
            GUILayout.Label("Roomname: " + PhotonNetwork.room.name + " / " + PhotonNetwork.room.playerCount);
            // This branch runs on every GUI pass while in a room; bPlaying keeps startGame from
            // running twice.
            if (game.hud != null && !bPlaying)
            {
                game.startGame();
                bPlaying = true;
            }
            else if (bStartingGame)
            {
                Debug.Log("Waiting for player");
            }
            else if (!bPlaying && bIsHost)
            {
                if (GUI.Button(new Rect(100, 300, 250, 100), "Start Game"))
                {
                    Debug.Log("Start game client");
                    // The host only starts waiting here; Update starts the game when the player
                    // count reaches 2.
                    bStartingGame = true;
                }
            }
        }
    }
    public override void OnConnectedToMaster()
    {

        Debug.Log("DemoAnimator/Launcher: OnConnectedToMaster() was called by PUN");
        PhotonNetwork.JoinLobby(new TypedLobby(sLOBBY_NAME, LobbyType.Default));

    }
    void OnJoinedRoom()
    {
        Debug.Log("Connected to Room");

    }
    public void startNetwork()
    {
        this.gameObject.SetActive(true);
        // The flags are reset so that a new session starts out waiting.
        bActive = true;
        bPlaying = false;
        bStartingGame = false;
        txtWaitingRooms.enabled = true;
        PhotonNetwork.ConnectUsingSettings("0.3");
    }

    public void endNetwork()
    {
        
        PhotonNetwork.Disconnect();
        this.gameObject.SetActive(false);
        // bIsHost is not cleared here; the next Start Server or Join button sets it again.
        bActive = false;
        bPlaying = false;
        bStartingGame = false;
       
    }
    public bool getIsActive()
    {
        return bActive;
    }

    public bool getIsHost()
    {
        return bIsHost;
    }
    public int getColor()
    {
        // Returns the value, then increments it: 0, 1, 2 and so on for each call on this peer.
        return iNextColor++;
    }
}
