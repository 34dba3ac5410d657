/*
 * Keeps the level's platforms and its single McGuffin, and keeps them in step across a Photon
 * room. The host, or a player who is offline, does the deciding work. It builds platforms, picks
 * McGuffin positions and stairs, then sends buffered RPCs so that peers who join later replay
 * them. Clients forward their requests to the master client and apply only what the host sends
 * back. McGuffin positions travel as "distance:x:y:z" strings, which spawnMcGuffin parses on every
 * peer; stairs travel as "platformId:stairSize:key:fromDown" strings, which spawnStairs parses.
 */
using UnityEngine;
using System.Collections.Generic;
public class CLevel : Photon.MonoBehaviour
{
    /// <summary>
    /// Root grid of the level; reset replaces it with a new one that has a fresh id, then spreads
    /// it and builds the first platform and McGuffin from it.
    /// </summary>
    public CGridPlatform gridPlatform;
    public CPlatform prefabPlatform;
    /// <summary>
    /// Lookups by id scan this list in order; newPlatform skips any grid whose id is already
    /// present, so each id appears once.
    /// </summary>
    public List<CPlatform> platforms;
    /// <summary>
    /// Start sets it to 0, and nextPlatformId increments it before returning, so the first id
    /// handed out is 1.
    /// </summary>
    public int iNextPlatformId;
    public CPlayer player;
    public CGame game;
    public CMcGuffin mcGuffin;
    public Camera endGameCamera;
    // Use this for initialization
    void Start()
    {
        iNextPlatformId = 0;
        // Registers this level with the game in both branches, looking the game up only when the
        // inspector left it empty.
        if (game == null)
        {
            game = GameObject.FindObjectOfType<CGame>();
            game.level = this;
        }
        else
        {
            game.level = this;
        }


    }

    // Update is called once per frame
    void Update()
    {
    }

    [PunRPC]
    public void newPlatform(string _sGridPlatform)
    {
        // RPC entry point: rebuilds the grid from the string that generateNewPlatform sent with
        // serialize(), then takes the same path as local creation.
        CGridPlatform grid = new CGridPlatform(_sGridPlatform);
        newPlatform(grid);
    }
    public void newPlatform(CGridPlatform _gridPlatform)
    {
        // AllBuffered RPCs also run on the sender, so the host reaches this method a second time
        // for a platform it already built; the id check turns that second call into a no-op.
        bool bNew = true;
        for (int i = 0; i < platforms.Count;i++ )
        {
            if(platforms[i].iId == _gridPlatform.iPlatformId)
            {
                bNew = false;
                break;
            }
        }
        if (bNew)
        {
            CPlatform platform = Instantiate(prefabPlatform);
            platform.game = game;
            platform.gridPlatform = _gridPlatform;
            platform.transform.parent = this.transform;
            platform.generate(CPlatform.iSizeX, CPlatform.iSizeY, false, 0);

            // The platform takes the grid's id, so walkOnPlatform, spawnGridStairs and spawnStairs
            // find the same platform on every peer.
            platform.iId = _gridPlatform.iPlatformId;

            platforms.Add(platform);
        }
    }
    public void generateNewPlatform(CGridPlatform _gridPlatform)
    {
        // A client calling this does nothing; it receives the platform through the host's RPC
        // instead.
        if (!game.networkManager.getIsActive()|| game.networkManager.getIsHost())
        {
            newPlatform(_gridPlatform);
            if (game.networkManager.getIsActive())
            {
                photonView.RPC("newPlatform", PhotonTargets.AllBuffered, _gridPlatform.serialize());
            }
        }
       
    }
    /// <summary>
    /// The distance is incremented first, so reset's call with 0 places the first McGuffin at
    /// distance 1. A client forwards the incremented value, and the host's overload then works from
    /// its own McGuffin's grid rather than from _gridPlatform.
    /// </summary>
    public void newMcGuffin(int _iDistance,CGridPlatform _gridPlatform)
    {
        
        _iDistance++;

        if (game.networkManager.getIsActive() && !game.networkManager.getIsHost())
        {
            photonView.RPC("newMcGuffin", PhotonTargets.MasterClient,_iDistance);
        }
        else
        {

            if ( !mcGuffin)
            {
                // Created lazily from the Resources prefab the first time it is needed.
                mcGuffin = Instantiate(Resources.Load<CMcGuffin>("Prefabs/McGuffin"));
                mcGuffin.game = game;
            }
            
            // Calls unWalk on every platform before picking the new spot; clients do the same when
            // they receive spawnMcGuffin.
            for (int i = 0; i < platforms.Count;i++ )
            {
                platforms[i].unWalk();
            }
            mcGuffin.gridPlatform = _gridPlatform.getMcGuffinPos(_iDistance, game);

            Vector3 pos = mcGuffin.gridPlatform.v3Position;
            // For example, distance 2 at (4, 0, -3) gives "2:4:0:-3".
            string sMcGuffin = _iDistance.ToString() 
                + ":" + pos.x.ToString()
                + ":" + pos.y.ToString()
                + ":" + pos.z.ToString();
            
            if (game.networkManager.getIsActive())
            {
                // Others only, because the next line spawns it locally.
                photonView.RPC("spawnMcGuffin", PhotonTargets.OthersBuffered, sMcGuffin);
            }
            spawnMcGuffin(sMcGuffin);
            // Cleared so that the next player contact counts; spawnMcGuffin clears it as well.
            mcGuffin.bTriggered = false;
        }
    }
    // Runs on the host only, reached from clients through the other newMcGuffin.
    [PunRPC]
    public void newMcGuffin(int _iDistance)
    {
        // Moves on from the McGuffin's current grid, so the host's mcGuffin must already exist
        // when a client asks.
        mcGuffin.gridPlatform = mcGuffin.gridPlatform.getMcGuffinPos(_iDistance, game);
        Vector3 pos = mcGuffin.gridPlatform.v3Position;
        
        string sMcGuffin = _iDistance.ToString()
            + ":" + pos.x.ToString()
            + ":" + pos.y.ToString()
            + ":" + pos.z.ToString();
        
        spawnMcGuffin(sMcGuffin);
        photonView.RPC("spawnMcGuffin", PhotonTargets.OthersBuffered, sMcGuffin);
    }
   [PunRPC]
    public void spawnMcGuffin(string _sSerialize)
    {
        string[] aValues = _sSerialize.Split(':');

        int iDistance = System.Convert.ToInt32(aValues[0]);
        // Fields are read in the order newMcGuffin writes them: index 0 is the distance, and 1 to
        // 3 are x, y and z.
        Vector3 v3Pos = new Vector3(float.Parse(aValues[1]), float.Parse(aValues[2]), float.Parse(aValues[3]));

        if (game == null)
        {
            game = GameObject.FindObjectOfType<CGame>();
        }
        // The first spawn creates the object; each later spawn leaves a teleportExplosion at the
        // old position before moving it.
        if (!mcGuffin)
        {
            mcGuffin = Instantiate(Resources.Load<CMcGuffin>("Prefabs/McGuffin"));
            mcGuffin.game = game;
        }
        else
        {
            Instantiate(Resources.Load("Prefabs/teleportExplosion"), mcGuffin.transform.position, new Quaternion());
        }
        mcGuffin.bTriggered = false;
        // Raised 1.5 units above the grid position before placing it.
        v3Pos.y += 1.5f;
        mcGuffin.transform.position = v3Pos;
        // Clients clear platform walking state here because they never run the host branch of
        // newMcGuffin.
        if (game.networkManager.getIsActive() && !game.networkManager.getIsHost())
        {
            for (int i = 0; i < platforms.Count; i++)
            {
                platforms[i].unWalk();
            }
        }
    }
    [PunRPC]
    public void walkOnPlatform(int _iId)
    {
        if (game.networkManager.getIsActive() && (!game.networkManager.getIsHost()))
        {
            photonView.RPC("spawnGridStairs", PhotonTargets.MasterClient, _iId);
        }
        else
        {
            
            spawnGridStairs(_iId);
        }
    }
    [PunRPC]
    public void spawnGridStairs(int _iId)
    {
        // If several platforms matched, the last one would win; with no match the index stays -1
        // and nothing happens.
        int iIndex = -1;
        for (int i = 0; i < platforms.Count; i++)
        {
            if (platforms[i].iId == _iId)
            {
                iIndex = i;
            }
        }
        if (iIndex >= 0)
        {
            // The host builds the stairs through addGridStairs and, when networked, sends one RPC
            // per entry. For example, platform 3 with a stair of size 2 under key 5 that is not
            // from below sends "3:2:5:False".
            Dictionary<int, CGridPlatform> dictStairsToSpawn = platforms[iIndex].addGridStairs();

            if (game.networkManager.getIsActive() && game.networkManager.getIsHost())
            {
                string sStairs = string.Empty;
                List<int> aDictKeys = new List<int>(dictStairsToSpawn.Keys);
                for (int i = 0; i < aDictKeys.Count; i++)
                {
                    sStairs =
                        _iId + ":"
                        + dictStairsToSpawn[aDictKeys[i]].iStairSize + ":"
                        + aDictKeys[i].ToString() + ":" +
                        dictStairsToSpawn[aDictKeys[i]].bFromDown
                        ;
                    // Others only, because the host already built these stairs in addGridStairs.
                    photonView.RPC("spawnStairs", PhotonTargets.OthersBuffered, sStairs);
                }
            }
        }
    }
    [PunRPC]
    public void spawnStairs(string _sStairs)
    {
        string[] aValues = _sStairs.Split(':');
        if (!game)
        {
            game = GameObject.FindObjectOfType<CGame>();
        }
        // Only clients apply this; the host built the same stairs when it ran spawnGridStairs.
        if (game.networkManager.getIsActive() && !game.networkManager.getIsHost())
        {
            int iPlatformId = System.Convert.ToInt32(aValues[0]);
            for (int i = 0; i < platforms.Count; i++)
            {
                if (platforms[i].iId == iPlatformId)
                {
                    // Reads stair size, key and the bool in the order spawnGridStairs wrote them;
                    // bool.ToString's "False" parses back with Convert.ToBoolean.
                    platforms[i].addStairs(System.Convert.ToInt32(aValues[1]), System.Convert.ToInt32(aValues[2]), System.Convert.ToBoolean(aValues[3]));
                    break;
                }
            }
        }
    }
    public void setEndGameCamera()
    {
        if (endGameCamera == null)
        {
            // Falls back to the game's player camera.
            endGameCamera = GameObject.FindObjectOfType<CGame>().playerCamera;
        }
        // Puts the camera 6 units back on x and z and 106 units above the McGuffin, then aims it
        // at the McGuffin. For example, a McGuffin at (10, 2, 10) gives a camera at (4, 108, 4).
        // The McGuffin must exist.
        Vector3 pos = mcGuffin.transform.position;
        pos.x -= 6;
        pos.y += 106;
        pos.z -= 6;
        endGameCamera.transform.position = pos;
        endGameCamera.transform.LookAt(mcGuffin.transform);
    }
    public void generateNewMcGuffin(CGridPlatform _gridPlatform)
    {
        // Placed on the platform itself, in the "distance:x:y:z" form that spawnMcGuffin reads.
        Vector3 pos = _gridPlatform.v3Position;
        // Distance 0 here, unlike newMcGuffin, which always adds at least 1.
        string sMcGuffin = "0:" + pos.x.ToString() + ":" + pos.y.ToString() + ":" + pos.z.ToString();
        spawnMcGuffin(sMcGuffin);
        if(game.networkManager.getIsActive())
        {
            photonView.RPC("spawnMcGuffin", PhotonTargets.AllBuffered, sMcGuffin);
        }
        // Assigned after the spawn because spawnMcGuffin may be the call that creates the
        // McGuffin.
        mcGuffin.gridPlatform = _gridPlatform;
    }
    public void reset(bool _bCreate)
    {
        // Only the host, or a player who is offline, rebuilds the level.
        if (!game.networkManager.getIsActive() || game.networkManager.getIsHost())
        {
            if(mcGuffin!=null)
            {
                Destroy(mcGuffin.gameObject);
            }
            // Takes a new id, so the new root grid never shares an id with platforms built before
            // the reset.
            gridPlatform = new CGridPlatform(nextPlatformId());

            for (int i = 0; i < platforms.Count; i++)
            {
                platforms[i].destroy();

            }
            platforms = new List<CPlatform>();
            if (_bCreate)
            {
                // The grid is spread before the platform is generated from it and before the
                // McGuffin is placed relative to it.
                gridPlatform.spread(game, 0);

                generateNewPlatform(gridPlatform);
                newMcGuffin(0, gridPlatform);
            }
        }
    }

    public int nextPlatformId()
    {
        iNextPlatformId++;
        return iNextPlatformId;
    }
}
