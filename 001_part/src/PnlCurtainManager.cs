/*
 * Animates a curtain object up and down in local space. StartCurtainEffect drops it with growing
 * speed until y reaches 80. Update then plays a short bounce and, once the curtain settles, asks
 * PnlRouletteControl to reset the roulette (id 1) or advance it (id 0). CurtainUpEffect raises the
 * curtain with growing speed to y 1230, then frees the buttons, hides the screen cover and clears
 * playCurtain. Speeds are per-frame units multiplied by deltaTime*60, so the motion matches a 60
 * fps pace at any frame rate.
 */
using UnityEngine;

public class PnlCurtainManager : MonoBehaviour {
	public static PnlCurtainManager self;

	[SerializeField] private GameObject curtainObj;
	[SerializeField] private GameObject starParticleObj;
	[SerializeField] private GameObject specialRouletteTextObj;
	
	//幕
	int rouletteChange_id;
	
	bool curtainUp_flg;
	bool curtainDown_flg;
	bool curtainBound_flg;
	/// <summary>
	/// True from StartCurtainEffect until the raise finishes; read through GetPlayCurtain.
	/// </summary>
	bool playCurtain;
	float upSpeed;
	float downSpeed;
	float boundSpeed;
	bool boundUp_flg = true;

	void Start() {
		self = this;
	}

	void Update () {
		if(curtainUp_flg == true) {
			if(curtainObj.transform.localPosition.y < 1230f) {
				upSpeed ++;
				curtainObj.transform.localPosition += new Vector3(0,upSpeed*Time.deltaTime*60f,0);
			} else {
				// Resetting the speed makes the next raise start from rest; the drop speed is
				// reset in StartCurtainEffect instead.
				upSpeed = 0;
				curtainUp_flg = false;
				curtainObj.transform.localPosition = new Vector3(0,1230f,0);
				
				BtnManager.self.SetUsedBtn(false);
				PnlScreenCover.self.SetScreenCoverActive(false);
				playCurtain = false;
			}
		}
		
		if(curtainDown_flg == true) {
			if(curtainObj.transform.localPosition.y > 80f) {
				downSpeed --;
				curtainObj.transform.localPosition += new Vector3(0,downSpeed*Time.deltaTime*60f,0);
			} else {
				curtainObj.transform.localPosition = new Vector3(0,80f,0);

				curtainDown_flg = false;
				curtainBound_flg = true;
				boundUp_flg = true;
				// The bounce starts at 8 units and loses 1 per frame, so the curtain climbs for
				// about eight frames. It then falls faster by 0.2 per frame until it is back at or
				// below 80.
				boundSpeed = 8f;
			}
		}
		
		if(curtainBound_flg == true) {
			if(boundUp_flg == true) {
				boundSpeed --;
				if(boundSpeed < 0f) {
					boundSpeed = 0f;
					boundUp_flg = false;
				}
			} else {
				if(curtainObj.transform.localPosition.y > 80f) {
					boundSpeed -= 0.2f;
				} else {
					boundSpeed = 0f;
					curtainBound_flg = false;


					if(rouletteChange_id == 1) {
						PnlRouletteControl.self.ResetRoulette(1);
					} else if(rouletteChange_id == 0) {
						PnlRouletteControl.self.NextRoulette();
					}

				}
			}
			
			// Runs on every bounce frame, including the last one, where boundSpeed is already 0,
			// so the curtain stays where it crossed 80.
			curtainObj.transform.localPosition += new Vector3(0,boundSpeed*Time.deltaTime*60f,0);
		}
		
	}
	
	public void CurtainUpEffect() {
		if(rouletteChange_id == 0) {
			starParticleObj.GetComponent<ParticleSystem>().Play();
		}
		curtainUp_flg = true;
	}
	
	public void StartCurtainEffect(int id) {
		rouletteChange_id = id;

		if(id == 1) {
			specialRouletteTextObj.SetActive(false);
		} else if(id == 0) {
			specialRouletteTextObj.SetActive(true);
		}

		playCurtain = true;
		curtainDown_flg = true;
		downSpeed = 0;
	}
	
	public bool GetPlayCurtain() {
		return playCurtain;
	}
}
