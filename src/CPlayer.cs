/*
 * Drives a networked first-person player through a Photon view; input is read only by the locally
 * owned copy, or by every copy when networking is off. Holding the left mouse button casts a ray
 * from the screen centre. A hit on a Platform starts a teleport that glides the body to the hit
 * point over about 30 frames, with blur, twirl and a widening field of view, then narrows the view
 * back to 60. Falling below y = -80 puts the player back at (1, 1, 1) and records a fall with the
 * game, and the model is tinted by owner id.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.ImageEffects;

public class CPlayer : Photon.MonoBehaviour {
	
	public int iTeleport;
	public int iReveal;
	public int iMysteriousPower3;
	
	public GameObject playerObject;
	public CGame game;
	public Camera playerCamera;
	
	public Vector3 v3TeleportTo;
	public Vector3 v3TeleportSpeed;
	private bool bTeleporting;
	private bool bEndTeleporting;
	
	// Use this for initialization
	void Start () {
		bTeleporting = false;
		bEndTeleporting = false;
		iTeleport = 100;
		
		
		game = FindObjectOfType<CGame>();
		// Only the copy this client steers is the game's player.
		if(!game.networkManager.getIsActive() || photonView.isMine) {
			game.player = GetComponent<FirstPersonController>();
		}
		Debug.Log("game.player: " + game.player);
		changeColor();
	}
	
	// Update is called once per frame
	void Update () {
		verifyControls();
		
		// This check runs on every copy, not only the locally controlled one.
		if(transform.position.y < -80) {
			transform.position = new Vector3(1, 1, 1);
			Instantiate(Resources.Load("Prefabs/teleportExplosion"), transform.position, new Quaternion());
			game.addFall();
		}
	}
	
	void changeColor() {
		// Each copy colours its own model. Owner ids outside 0–3 keep the material colour.
		switch(photonView.ownerId ) {
		case 0:
			playerObject.GetComponent<Renderer>().material.color = Color.red;
			break;
		case 1:
			playerObject.GetComponent<Renderer>().material.color = Color.green;
			break;
		case 2:
			playerObject.GetComponent<Renderer>().material.color = Color.yellow;
			break;
		case 3:
			playerObject.GetComponent<Renderer>().material.color = new Color(0.9f, 0.2f, 0.9f);
			break;
		}
	}
	
	
	public void verifyControls() {
		if(!game.networkManager.getIsActive() || photonView.isMine) {
			if(bTeleporting || bEndTeleporting) {
				updateTeleport();
				// The charge is refilled on every teleport frame, so it is back at 100 once the
				// animation ends.
				iTeleport = 100;
			} else if(Input.GetMouseButton(0) && iTeleport >= 100) {
				tryTeleport();
			}
		}
	}
	
	private void tryTeleport() {
		Vector3 v3Middle;
		v3Middle.x = playerCamera.pixelWidth / 2.0f;
		v3Middle.y = playerCamera.pixelHeight / 2.0f;
		v3Middle.z = 0;
		Ray ray = playerCamera.ScreenPointToRay(v3Middle);
		RaycastHit hit;
		// The ray reaches at most 100 units; if it hits nothing, nothing happens.
		if(Physics.Raycast(ray, out hit, 100)) {
			Vector3 v3Target = hit.point;
			if(hit.collider.gameObject.tag != "Platform") {
				Instantiate(Resources.Load("Prefabs/teleportExplosion"), hit.point, new Quaternion());
			} else {
				iTeleport = 0;
				teleportTo(v3Target);
			}
		}
	
	}
	
	private void teleportTo(Vector3 _v3TeleportTo) {
		v3TeleportTo = _v3TeleportTo;
		// The body moves 1/30 of the offset per frame; for example, an offset of (60, 0, 0) gives
		// steps of 2 and arrival after 30 frames.
		v3TeleportSpeed = _v3TeleportTo - gameObject.transform.position;
		v3TeleportSpeed.x /= 30.0f;
		v3TeleportSpeed.y /= 30.0f;
		v3TeleportSpeed.z /= 30.0f;
		GetComponent<FirstPersonController>().enabled = false;
		GetComponentInChildren<CameraMotionBlur>().enabled = true;
		GetComponentInChildren<Twirl>().enabled = true;
		bTeleporting = true;
	}
	
	private void updateTeleport() {
		if(!bEndTeleporting) {
			playerCamera.fieldOfView += 3;
			gameObject.transform.position += v3TeleportSpeed;
			Vector3 v3Dif = gameObject.transform.position - v3TeleportTo;
			// Arrival means being within one unit of the target on every axis; the position then
			// snaps to the target exactly.
			if(Mathf.Abs(v3Dif.x) < Vector3.one.x && Mathf.Abs(v3Dif.y) < Vector3.one.y && Mathf.Abs(v3Dif.z) < Vector3.one.z) {
				gameObject.transform.position = v3TeleportTo;
				bEndTeleporting = true;
				bTeleporting = false;
				GetComponent<FirstPersonController>().enabled = true;
				GetComponentInChildren<CameraMotionBlur>().enabled = false;
				GetComponentInChildren<Twirl>().enabled = false;
				// The target is raised only for the explosion, after the player has already been
				// placed at it.
				v3TeleportTo.y += 1;
				Instantiate(Resources.Load("Prefabs/teleportExplosion"), v3TeleportTo, new Quaternion());
			}
		} else {
			// Narrows 10 degrees a frame down to 60; after 30 widening frames (+90, from 60 to
			// 150) this takes 9 frames.
			playerCamera.fieldOfView = Mathf.Max(60, playerCamera.fieldOfView - 10);
			if(playerCamera.fieldOfView == 60) {
				GetComponentInChildren<Twirl>().enabled = false;
				bEndTeleporting = false;
			}
		}
	}
	
	public PhotonView getPhotonView() {
		return photonView;
	}
	
	public Camera getCamera() {
		return playerCamera;
	}
}
