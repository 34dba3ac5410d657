/*
 * Synchronises a player's position over Photon: the owning client sends its position on each
 * serialization, and other clients glide from where they are toward the last received position.
 */
using UnityEngine;

public class CFPSPhoton : Photon.MonoBehaviour {
	public CPlayer player;

	private float lastSynchronizationTime = 0f;
	private float syncDelay = 0f;
	private float syncTime = 0f;
	private Vector3 syncStartPosition = Vector3.zero;
	private Vector3 syncEndPosition = Vector3.zero;

	void Start() {
		player = GetComponent < CPlayer >();
		player.game = FindObjectOfType<CGame>();
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			stream.SendNext(transform.position);
		} else {
			syncEndPosition = (Vector3)stream.ReceiveNext();
			syncStartPosition = transform.position;
			
			syncTime = 0f;
			// The lerp spans the gap between the two latest updates; updates at 1.0s and 1.1s give
			// 0.1s.
			syncDelay = Time.time - lastSynchronizationTime;
			lastSynchronizationTime = Time.time;

		}
	}
	
	public void Update() {
		if (!isMe()) {
			syncedMovement();
		}
	}
	
	/// <summary>
	/// Offline games always count as local, so remote interpolation never runs there.
	/// </summary>
	public bool isMe () {
		bool bLocal = false;
		if ( (player.game != null ) ) {
			if (player.game.isNetworkGame(photonView)==false) {
				bLocal = true;
			} else {
				bLocal = photonView.isMine;
			}
		} else {
			bLocal = photonView.isMine;
		}
		return bLocal;
	}

	
	private void syncedMovement() {
		syncTime += Time.deltaTime;
		transform.position =  Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
	}
}
