/*
 * Contract for one callback that takes a PhotonStream and a PhotonMessageInfo.
 */
using UnityEngine;



public interface IPunObservable
{
    
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
