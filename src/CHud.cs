using UnityEngine;
using UnityEngine.UI;

public class CHud : MonoBehaviour {
    public Text txtTimer;
    public Text txtMcGuffin;
    public Text txtScore;

    /// <summary>
    /// int.MinValue means no score has arrived yet, and that colour's line is left out of the text.
    /// </summary>
    int iScore1, iScore2, iScore3, iScore4;

    // Use this for initialization
    void Start ()
    {
        iScore1 = int.MinValue;
        iScore2 = int.MinValue;
        iScore3 = int.MinValue;
        iScore4 = int.MinValue;
    }
	
	// Update is called once per frame
	void Update ()
    {
			
	}

    public void updateScore(string _sScore)
    {
        string[] asElmnt = _sScore.Split(':');
        // Owner ids 1 to 4 map to slots 0 to 3. Any other id changes no score but still redraws
        // the text.
        int iPlayer = System.Convert.ToInt32(asElmnt[0]) - 1;
        int iScore = System.Convert.ToInt32(asElmnt[1]);
        switch(iPlayer)
        {
            case 0: iScore1 = iScore; break;
            case 1: iScore2 = iScore; break;
            case 2: iScore3 = iScore; break;
            case 3: iScore4 = iScore; break;
        }

        string sScore = string.Empty;
        if (iScore1 > int.MinValue)
        {
            sScore += "Green: "+ iScore1.ToString() + "\n";
        }
        if (iScore2 > int.MinValue)
        {
            sScore += "Yellow: " + iScore2.ToString() + "\n";
        }
        if (iScore3 > int.MinValue)
        {
            sScore += "Purple: " + iScore3.ToString() + "\n";
        }
        if (iScore4 > int.MinValue)
        {
            sScore += "Red: " + iScore4.ToString() + "\n";
        }
        txtScore.text = sScore;
    }
}
