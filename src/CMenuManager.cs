/*
 * Switches the UI by setting whole panel GameObjects active or inactive; the public methods are
 * meant to be called from UI events. Start shows the start screen over the background. showMP also
 * starts the network connection through game.networkManager, while hideMP only swaps panels back.
 * showEndGame receives the scores but only toggles panels.
 */
using UnityEngine;

public class CMenuManager : MonoBehaviour
{
    public CGame game;
    public RectTransform pnlStartGame;
    public RectTransform pnlEndGame;
    public RectTransform pnHSGame;
    public RectTransform pnlMutliGame;
    public RectTransform pnlBackground;
    // Use this for initialization
    void Start()
    {
        pnlStartGame.gameObject.SetActive(true);
        pnlEndGame.gameObject.SetActive(false);
        // The high score panel is shown only through showHS; startGame leaves its state unchanged.
        pnHSGame.gameObject.SetActive(false);
        pnlMutliGame.gameObject.SetActive(false);
        pnlBackground.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void startGame()
    {
        pnlStartGame.gameObject.SetActive(false);
        pnlEndGame.gameObject.SetActive(false);
        pnlMutliGame.gameObject.SetActive(false);
        pnlBackground.gameObject.SetActive(false);
    }

    public void showHS()
    {
        pnHSGame.gameObject.SetActive(true);
        pnlEndGame.gameObject.SetActive(false);
    }

    public void hideHS()
    {
        pnHSGame.gameObject.SetActive(false);
        pnlEndGame.gameObject.SetActive(true);
    }

    public void showMain()
    {
        pnlStartGame.gameObject.SetActive(true);
        pnlMutliGame.gameObject.SetActive(false);
        pnlEndGame.gameObject.SetActive(false);
        pnlBackground.gameObject.SetActive(true);
    }
    public void showMP()
    {
        pnlMutliGame.gameObject.SetActive(true);
        pnlStartGame.gameObject.SetActive(false);
        // The network object starts inactive, so the connection begins only here.
        game.networkManager.startNetwork();
    }
    public void hideMP()
    {
        pnlMutliGame.gameObject.SetActive(false);
        pnlStartGame.gameObject.SetActive(true);
    }
    public void showEndGame(System.Collections.Generic.Dictionary<string, int> _dictScores)
    {
        pnlEndGame.gameObject.SetActive(true);
        pnlMutliGame.gameObject.SetActive(false);
        pnlStartGame.gameObject.SetActive(false);
    }
}
