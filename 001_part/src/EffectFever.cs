/*
 * Drives the fever overlay: a five-second countdown before and after a fever, a label that wipes
 * in and out, and a particle that hops between preset points. A caller picks the state through
 * SetAction with an ACTION number and a time. Calling it again with the same state only refreshes
 * that time, which the countdowns measure against the state's entry time. Update runs the current
 * state and then ParticleAction, which also plays or pauses the particle with the BGM. Fever_End
 * returns to NONE and counts finished fevers.
 */
using UnityEngine;

public class EffectFever : MonoBehaviour {
	private enum ACTION{
		NONE = 0,
		BEFORE_5,
		FEVER_START,
		AFTER_5,
		FEVER_END
	};
	[SerializeField]
	private UISprite SprFever;
	
	[SerializeField]
	private UISprite SprFever_Label;
	
	private const string	spr_name	= "ui_number_a_";
	private const string	fever_Name	= "ui_fever_";
	private const float		limitTime	= 5.0f;
	
	private float			nowTime;
	
	/// <summary>
	/// actionTime is the latest time passed to SetAction, and actionStartTime is the entry time
	/// plus limitTime, when the countdown reaches zero.
	/// </summary>
	private float			actionTime;
	private float			actionStartTime;
	/// <summary>
	/// Whole seconds left as last shown, used to detect when the counter digit must change.
	/// </summary>
	private int				oldTime;
	
	
	[SerializeField]
	private int				fever_Count;
	
	[SerializeField]
	private GameObject		obj_ParticleObj;
	[SerializeField]
	private ParticleSystem	particle_Particle;
	[SerializeField]
	private GameObject[] 	obj_PaticlePoint	= new GameObject[ 10 ];
	private float			actionPaticleTime;
	private int				obj_PointCnt;
	
	[SerializeField]
	private ACTION			action;
	
	// Use this for initialization
	void Start () {
		SprFever.gameObject.SetActive( false );
		SprFever_Label.fillAmount		= 0;
		
		obj_ParticleObj.SetActive( false );
		particle_Particle.Stop();
	}
	
	// Update is called once per frame
	void Update () {
		NowAction();
		ParticleAction();
	}
	
	private void ParticleAction(){
		
		if( RhythmGameManager.self.GetSoundManager().getBgmAudioSource().isPlaying == true ){		// BGMが流れていたら
			if( particle_Particle.isPlaying == false ){												// パーティクルが動いていなったら
				particle_Particle.Play();														// パーティクルを動かす
			}
		} else {																				// BGMが流れていなかったら
			if( particle_Particle.isPlaying == true ){												// パーティクルが動いていたら
				particle_Particle.Pause();														// パーティクルを止める
			}
		}
		
		// While the particle object is shown, the particle moves to the next point each time more
		// than 0.1 s of BGM time has passed, wrapping back to the first point.
		if( obj_ParticleObj.activeSelf == true ){
			float actionTime 	= RhythmGameManager.self.GetSoundManager().GetBgmTime() - actionPaticleTime;
			
			if( actionTime > 0.1f ){
				actionPaticleTime		= RhythmGameManager.self.GetSoundManager().GetBgmTime();
				obj_PointCnt			= ( obj_PointCnt + 1 ) % obj_PaticlePoint.Length;
				particle_Particle.transform.localPosition	= obj_PaticlePoint[ obj_PointCnt ].transform.localPosition;
			}
		}
	}
	
	private void NowAction(){
		switch( action ){
		case ACTION.NONE:
			// fillAmount eases toward 0 by about 10 × deltaTime of the gap per frame, wiping the
			// label out.
			SprFever_Label.fillAmount	= Mathf.Lerp( SprFever_Label.fillAmount, 0, Time.deltaTime * 10 );
			break;
		case ACTION.BEFORE_5:
			Before_5(); break;
		case ACTION.FEVER_START:
			Fever_Start(); break;
		case ACTION.AFTER_5:
			After_5(); break;
		case ACTION.FEVER_END:
			Fever_End(); break;
		}
	}
	
	private void Before_5(){
		// Remaining seconds. Example: entered at 10.0, so actionStartTime is 15.0; at actionTime
		// 12.3 the remainder is 2.7, truncated to 2, so number 3 is shown.
		float actionTime 	= actionStartTime - this.actionTime;
		SprFever.gameObject.SetActive( true );
		SprFever_Label.spriteName	= fever_Name + "01";
		
		SprFever_Label.fillAmount	= Mathf.Lerp( SprFever_Label.fillAmount, 1, Time.deltaTime * 10 );
		
		if( oldTime != (int)( actionTime ) ){							//残り時間が違ったらカウンタを動かす
			oldTime	= (int)( actionTime );
			
			int time	= oldTime + 1;
			// Each new digit pops in at five times its size and shrinks back to normal through the
			// lerp below.
			SprFever.transform.localScale	= Vector3.one * 5;
			SprFever.spriteName	= spr_name + time.ToString();
		}
		
		SprFever.transform.localScale	= Vector3.Lerp( SprFever.transform.localScale, Vector3.one, 20 * Time.deltaTime );
	}
	
	private void Fever_Start(){
		SprFever.gameObject.SetActive( false );
		SprFever_Label.fillAmount	= Mathf.Lerp( SprFever_Label.fillAmount, 0, Time.deltaTime * 10 );
		ParticleAction();
	}
	
	private void After_5(){
		float actionTime 	= actionStartTime - this.actionTime;
		SprFever.gameObject.SetActive( true );
		SprFever_Label.spriteName	= fever_Name + "02";
		
		SprFever_Label.fillAmount	= Mathf.Lerp( SprFever_Label.fillAmount, 1, Time.deltaTime * 10 );
		if( oldTime != (int)( actionTime ) ){							//残り時間が違ったらカウンタを動かす
			oldTime	= (int)( actionTime );
			
			int time	= oldTime + 1;
			SprFever.transform.localScale	= Vector3.one * 5;
			SprFever.spriteName	= spr_name + time.ToString();
		}
		
		SprFever.transform.localScale	= Vector3.Lerp( SprFever.transform.localScale, Vector3.one, 20 * Time.deltaTime );
		ParticleAction();
	}
	
	private void Fever_End(){
		SprFever.gameObject.SetActive( false );
		// Switches to NONE right away, so this state lasts one frame and fever_Count rises once
		// per fever end.
		SetAction( (int)ACTION.NONE );
		fever_Count++;
	}
	
	public void SetAction( int action_Num, float actionTime_ = 0 ){
		ACTION action_	= (ACTION)action_Num;
		// Repeat calls keep actionStartTime fixed, so the countdown keeps running.
		if( action == action_ ){					// 同じであれば処理させない
			actionTime		= actionTime_;
			return;
		}
		
		actionTime	= actionTime_;
		actionStartTime		= actionTime_ + limitTime; 
		action		= action_;
		
		// Starting a fever shows the particle at the first point and starts the hop timer from the
		// current BGM time, while ending it hides and stops the particle.
		if( action == ACTION.FEVER_START ){
			obj_PointCnt			= 0;
			actionPaticleTime		= RhythmGameManager.self.GetSoundManager().GetBgmTime();
			obj_ParticleObj.SetActive( true );
			particle_Particle.Play();
			particle_Particle.transform.localPosition	= obj_PaticlePoint[ obj_PointCnt ].transform.localPosition;
		} else if( action == ACTION.FEVER_END ){
			obj_ParticleObj.SetActive( false );
			particle_Particle.Stop();
		}
	}
	
	public int GetCount(){
		return fever_Count;
	}
}
