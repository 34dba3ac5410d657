/*
 * Builds and walks a grid of platforms linked by direction: keys 0 to 3, where 3 minus a key gives
 * the opposite direction (0 with 3, 1 with 2). A platform grows by spawning children in random
 * free directions. Each child stores its parent under the key it was built with and places itself
 * from the parent's position. getMcGuffinPos walks random links, spreading the grid where it
 * dead-ends, to choose a target platform. Platforms round-trip as colon-separated text through
 * serialize and the string constructor, which reads fields in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGridPlatform {

    /// <summary>
    /// Number of stair steps between this platform and its parent; it sets both the horizontal gap
    /// and the height change.
    /// </summary>
    public int iStairSize;
    /// <summary>
    /// Key under which the parent is stored in dictGridPlatform; -1 on a spawn platform, which has
    /// no parent.
    /// </summary>
    public int iOrigin;
    public bool bFromDown;

    public Dictionary<int, CGridPlatform> dictGridPlatform;
    public Vector3 v3Position;
    bool bRevealed;
    public int iPlatformId;

    // AD HOC spawn platform construct
    public CGridPlatform(int _iId)
    {
        // The spawn platform starts revealed at the origin with no links.
        bRevealed = true;
        iPlatformId = _iId;
        iOrigin = -1;
        v3Position = Vector3.zero;
        dictGridPlatform = new Dictionary<int, CGridPlatform>();
    }
    
    // Single direction construct
    public CGridPlatform(int _iDirection, bool _bFromDown, int _iStairSize, CGridPlatform _gridPlatform, int _iPlatformId, CGame _game, int _iSpread = 0)
    {
        bRevealed = false;
        iOrigin = _iDirection;
        bFromDown = _bFromDown;
        iStairSize = _iStairSize;

        // The id comes from the game's counter, not from the _iPlatformId argument.
        iPlatformId = _game.nextPlatformId();
        
        dictGridPlatform = new Dictionary<int, CGridPlatform>();
        // The parent link is added first, so spread cannot later place a child in that direction.
        dictGridPlatform.Add(_iDirection, _gridPlatform);

        v3Position = _gridPlatform.v3Position;
        // The offset from the parent is the platform size, 11 on z or 9 on x, plus 4 per stair
        // step. Stair size 3 in direction 0 gives z + 23.
        switch(_iDirection)
        {
            case 3: v3Position.z -= CPlatform.iSizeY; v3Position.z -= _iStairSize * 4; break;
            case 0: v3Position.z += CPlatform.iSizeY; v3Position.z += _iStairSize * 4; break;
            case 1: v3Position.x += CPlatform.iSizeX; v3Position.x += _iStairSize * 4; break;
            case 2: v3Position.x -= CPlatform.iSizeX; v3Position.x -= _iStairSize * 4; break;
        }
        // Height moves by twice the stair count minus half a unit; stair size 2 from below gives y
        // + 3.5, otherwise y - 3.5.
        if(_bFromDown)
        {
            v3Position.y += (_iStairSize * 2 - 0.5f);
        }
        else
        {
            v3Position.y -= (_iStairSize * 2 - 0.5f);
        }

        // Recursion depth counts down to zero, so a spread of 2 adds up to two more generations
        // beneath this platform.
        if(_iSpread > 0) spread(_game, _iSpread - 1);
    }

    public CGridPlatform(string _sGridPlatform)
    {
        // Field order matches serialize: stair size, origin, from-down flag, x, y, z, revealed,
        // id. No links are rebuilt, so dictGridPlatform stays null here.
        string[] asElmnt = _sGridPlatform.Split(':');

        iStairSize = System.Convert.ToInt32(asElmnt[0]);
        iOrigin = System.Convert.ToInt32(asElmnt[1]);
        bFromDown = System.Convert.ToBoolean(asElmnt[2]);
        v3Position = new Vector3(float.Parse(asElmnt[3]), float.Parse(asElmnt[4]), float.Parse(asElmnt[5]));
        bRevealed = System.Convert.ToBoolean(asElmnt[6]);
        iPlatformId = System.Convert.ToInt32(asElmnt[7]);
    }

    public void spread(CGame _game, int _iSpread = 0)
    {
        // An integer roll of 1 to 6 gives 1 to 3 attempts: 1 gives 1, 2 to 4 give 2, 5 or 6 give
        // 3.
        int iRemain = Mathf.CeilToInt(Mathf.Sqrt(UnityEngine.Random.Range(1, 7)));
        for(int i = 0; i < iRemain; i++)
        {
            int iRand = Random.Range(0, 4);

            // An attempt that hits an occupied direction, including the parent's, adds no child.
            if(!dictGridPlatform.ContainsKey(iRand))
            {

                // The child is built with the opposite direction, so it stores this platform under
                // 3 - iRand while this platform stores it under iRand.
                CGridPlatform gridPlatform = new CGridPlatform((3 - iRand), Random.Range(0,2)==1, Random.Range(1, 4), this, _game.nextPlatformId(), _game);

                if (_iSpread > 0) gridPlatform.spread(_game, _iSpread - 1);

                dictGridPlatform.Add(iRand, gridPlatform);
            }

            //else do nothing (Will decrease the number of Links from this Platform)
        }
        bRevealed = false;
    }

    public Dictionary<int, CGridPlatform> getLinkedPlatforms(int _iOrigin = -1)
    {
        // The default of -1 swaps in this platform's own origin, so the parent is left out; any
        // other value that is not a key, such as -2, leaves every link in.
        if (_iOrigin == -1) _iOrigin = iOrigin;
        Dictionary<int, CGridPlatform> dictLinkPlatforms = new Dictionary<int, CGridPlatform>();

        if (dictGridPlatform != null)
        {
            List<int> lKeys = new List<int>(dictGridPlatform.Keys);
            for (int i = 0; i < lKeys.Count; i++)
            {
                if(lKeys[i] != _iOrigin)
                {
                    dictLinkPlatforms.Add(lKeys[i], dictGridPlatform[lKeys[i]]);
                }
            }
        }
        return dictLinkPlatforms;
    }

    public CGridPlatform getMcGuffinPos(int _iDistance, CGame _game, int _iDirOrigin = -2)
    {
        Dictionary<int, CGridPlatform> dictLinkPlatforms = getLinkedPlatforms(_iDirOrigin);
        // A dead end with distance still to go is grown first, so the walk can usually continue.
        if(_iDistance >0 && dictLinkPlatforms.Count == 0) 
        {
            spread(_game, _iDistance);
            dictLinkPlatforms = getLinkedPlatforms(_iDirOrigin);
        }
        CGridPlatform ret = null;
        if(_iDistance <= 0 || dictLinkPlatforms.Count == 0)
        {
            ret = this;
        }
        else if(dictLinkPlatforms.Count > 0)
        {
            List<int> lKeys = new List<int>(dictLinkPlatforms.Keys);
            int iDirection = lKeys[Random.Range(0, lKeys.Count)];

            // Passing the opposite of the chosen direction keeps the next step from going straight
            // back; distance 3 from spawn ends three links away unless a dead end survives the
            // spread.
            ret = dictGridPlatform[iDirection].getMcGuffinPos(_iDistance - 1, _game, 3 - iDirection);
        }
        else
        {
            ret = this;
        }
        return ret;
    }


    public void unReveal()
    {
        // Stays revealed only if the platform has more than one link, its parent plus at least one
        // more; a null or single-link platform becomes unrevealed.
        bRevealed = bRevealed && dictGridPlatform != null && dictGridPlatform.Count > 1;
    }

    public bool getRevealed()
    {
        // Returns the previous state and then marks the platform revealed, so only the first call
        // after it was unrevealed returns false.
        bool b = bRevealed;
        bRevealed = true;
        return b;
    }

    public string serialize()
    {
        string sRet = iStairSize.ToString() + ":" + iOrigin.ToString() + ":" + 
        bFromDown.ToString() + ":" + v3Position.x.ToString();
        sRet = sRet + ":" + v3Position.y.ToString()
        + ":" + v3Position.z.ToString() + " : " +
        bRevealed.ToString() + ":" + iPlatformId.ToString();
        return sRet;
    }
}
