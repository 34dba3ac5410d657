/*
 * Keeps one player's score and runs the match timer over Photon. Pickups and falls update local
 * counters, and the owner broadcasts "ownerId:score" through the buffered updateScore RPC, which
 * every client hands to CHud. startGame arms the match. Then each Update calls tryEndGame: the
 * host, or an offline game, counts down, sends whole-second changes to others with changeTime, and
 * at zero ends the game locally and sends endTime. OnPhotonSerializeView also streams the host's
 * timer text, so non-host clients get the timer both ways.
 */
using UnityEngine;
using UnityEngine.UI;

public class CHudManager : Photon.MonoBehaviour {

    public CGame game;
    public CHud hud;

    float fStartGame;
    
    int iMcGuffin;
    private int iFall;
    private int iPlatform;

    private float fTime, fTimeMax;
    private bool bGameActive;
    private int iColor;

    /// <summary>
    /// Score weights: each McGuffin adds 1 and each fall subtracts 2 by default, so 5 pickups and 2
    /// falls give 1.
    /// </summary>
    public int iSCORE_MCGUFFIN = 1;
    public int iSCORE_FALL = -2;
    public int iSCORE_PLATFORM = 1;

    /// <summary>
    /// Match length in seconds, chosen in Start by whether the network manager is active.
    /// </summary>
    public float fEND_GAME_SINGLE = 60.0f;
    public float fEND_GAME_MULTI = 300.0f;

    // Use this for initialization
    void Start ()
    {
        game = FindObjectOfType<CGame>();
        if (bGameActive && game.networkManager.getIsActive() && photonView.isMine)
        {
            game.hud = this;
            fTime = 0.0f;
        }

        hud = FindObjectOfType<CHud>();
        if(!game.networkManager.getIsActive())
        {
            fTimeMax = fEND_GAME_SINGLE;
        }
        else
        {
            fTimeMax = fEND_GAME_MULTI;
        }

        if (bGameActive && game.networkManager.getIsActive() && photonView.isMine)
        {
            // AllBuffered keeps the call on the server, so players who join later still receive
            // this score.
            photonView.RPC("updateScore", PhotonTargets.AllBuffered, photonView.ownerId.ToString() + ":0");
            updateScore(photonView.ownerId.ToString() + ":0");
        }
        else if (photonView.isMine)
        {
            hud.txtScore.text = string.Empty;
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
        tryEndGame();
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

        // The host writes the timer text, and every other client replaces its own with the
        // received value; a client's own view has nothing to write.
        if (game.networkManager.getIsHost())
        {
            if(stream.isWriting)
            {
                stream.SendNext(hud.txtTimer.text);
            }
        }
        else if (stream.isReading)
        {
            hud.txtTimer.text = (string)stream.ReceiveNext();
        }
    }

    public int addMcGuffin ()
    {
        iMcGuffin++;
        hud.txtMcGuffin.text = iMcGuffin.ToString();
        
        if(photonView.isMine)
        {
            if (bGameActive && game.networkManager.getIsActive() && photonView.isMine)
            {
                // Only McGuffins and falls enter the score; the platform count is not used.
                int iScore = iMcGuffin* iSCORE_MCGUFFIN + iFall * iSCORE_FALL;
                photonView.RPC("updateScore", PhotonTargets.AllBuffered, photonView.ownerId.ToString() + ":" + iScore.ToString());
            }
            else
            {
                hud.txtScore.text = string.Empty;
            }
        }
        return iMcGuffin;
    }

    public void addFall()
    {
        iFall++;
        if(photonView.isMine)
        {
            if (bGameActive && game.networkManager.getIsActive() && photonView.isMine)
            {
                int iScore = iMcGuffin * iSCORE_MCGUFFIN + iFall * iSCORE_FALL;
                photonView.RPC("updateScore", PhotonTargets.AllBuffered, photonView.ownerId.ToString() + ":" + iScore.ToString());
            }
            else
            {
                hud.txtScore.text = string.Empty;
            }
        }
    }

    public void addPlatform()
    {
        iPlatform++;
        if (photonView.isMine)
        {
            if (bGameActive && game.networkManager.getIsActive() && photonView.isMine)
            {
                // Uses the same formula as addMcGuffin and addFall, so the score sent here does
                // not change with iPlatform.
                int iScore = iMcGuffin * iSCORE_MCGUFFIN + iFall * iSCORE_FALL;
                photonView.RPC("updateScore", PhotonTargets.AllBuffered, photonView.ownerId.ToString() + ":" + iScore.ToString());
            }
            else
            {
                hud.txtScore.text = string.Empty;
            }
        }
    }

    [PunRPC]
    public void updateScore(string _sScore)
    {
        Debug.Log("updateScore: " + photonView.isMine + " / "+_sScore);
        // An RPC can arrive before Start has found the HUD, so it is looked up on demand.
        if (hud == null)
        {
            hud = FindObjectOfType<CHud>();
        }
        hud.updateScore(_sScore);
    }

    public void startGame(float _fStartGame)
    {
        bGameActive = true;
        // The start time is compared against Time.fixedTime in tryEndGame, so the caller must pass
        // a time on that same clock.
        fStartGame = _fStartGame;
        iMcGuffin = 0;
        hud.txtMcGuffin.text = iMcGuffin.ToString();

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void tryEndGame()
    {
        if(bGameActive)
        {
            if (game.networkManager.getIsHost() || !game.networkManager.getIsActive())
            {
                // Example: a 60 s limit, a start at 10 and fixedTime 25.3 leave 44.7, shown as 45.
                float fTimeLeft = fTimeMax - (Time.fixedTime - fStartGame);
                hud.txtTimer.text = Mathf.Ceil(fTimeLeft).ToString();

                // Comparing rounded-up seconds with the previous frame's value limits changeTime
                // to one RPC per displayed second.
                if (game.networkManager.getIsHost() && Mathf.Ceil(fTime) != Mathf.Ceil(fTimeLeft) && photonView.isMine)
                {
                    photonView.RPC("changeTime", PhotonTargets.Others, fTimeLeft);
                }
                fTime = fTimeLeft;

                if (fTimeLeft <= 0)
                {
                    // Clearing the flag first means the end sequence runs once, since later
                    // Updates skip the whole block.
                    bGameActive = false;
                    game.endGame();
                    // Only this instance opens the end panel; clients ended through endTime only
                    // end the game and free the cursor.
                    game.menu.pnlEndGame.gameObject.SetActive(true);
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;

                    if (game.networkManager.getIsHost() && photonView.isMine)
                    {
                        photonView.RPC("endTime", PhotonTargets.Others, string.Empty);
                    }

                }
            }
        }
    }

    [PunRPC]
    public void changeTime(float _fTime)
    {
        if (hud == null)
        {
            hud = FindObjectOfType<CHud>();
        }
        if (hud != null)
        {
            hud.txtTimer.text = Mathf.Ceil(_fTime).ToString();
        }
    }

    [PunRPC]
    public void endTime(string _s)
    {

        // Receivers of endTime stop without counting down themselves, because their tryEndGame
        // skips the timer branch when they are not the host in an active network game.
        bGameActive = false;
        game.endGame();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public bool getGameActive()
    {
        return bGameActive;
    }

    public int getColor()
    {
        return iColor;
    }
	
}
