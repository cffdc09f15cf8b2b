/*
 * Plays a one-shot UI reveal animation that moves through timed phases: a plate pops in, a ribbon,
 * backing and label ease into place, a light sweeps twice across, the plate fades out, and a
 * circle texture arcs toward a corner before the panel fades and the object destroys itself. Start
 * caches the panel and calls Init_, which hides and repositions every widget. Each Update measures
 * seconds since the current phase began and NowTime runs that phase. Each phase method calls
 * SetAction to restart the phase clock and hand over to the next. OnClick replays the sequence
 * from the beginning.
 */
using UnityEngine;

public class EffectGetR : MonoBehaviour {
	
	//	外部から
	public enum ACTION {
		NONE	= 0,
		PLATE_IN,
		RIBBON_IN,
		LIGHT_WAIT,
		PLATE_OUT,
		ALBUM_IN,
		MAX,
	}
	
	/// <summary>
	/// actionCalcTime is seconds since the current phase began, actionStartTime is set by
	/// SetAction, and alphaStartTime starts the 0.5 s flash pulse cycle. All three use real time,
	/// so Time.timeScale does not stretch phase thresholds, although the Lerp steps use scaled
	/// deltaTime.
	/// </summary>
	float	actionCalcTime		= 0;
	float	actionStartTime		= 0;
	float	alphaStartTime		= 0;

	[SerializeField]
	private	ACTION					action;
	private	UIPanel					pnlMy;
	
	//-------------------------------------------//
	
	[SerializeField]
	private	GameObject	  			pnlCardHoleder;	
	[SerializeField]
	private	UISprite				sprCompLabel;
	
	[SerializeField]
	private	UISprite				sprLight;
	/// <summary>
	/// Endpoints of the light sweep, set in Init_ and reused by Light_Wait on every pass.
	/// </summary>
	private	Vector3					lightStartPos;
	private	Vector3					lightEndPos;
	
	[SerializeField]
	private	GameObject				pnlRibbon;
	[SerializeField]
	private	UISprite				sprRibbon;
	[SerializeField]
	private	UISprite				sprRareLabel;
	[SerializeField]
	private	UIWidget				wgtSprBack;
	[SerializeField]
	private	UISprite				sprRPlateBack;
								
	[SerializeField]
	private	UISprite				sprflashRot;
	[SerializeField]
	private	UISprite				sprflashAlpha;

	[SerializeField]
	private	UISprite				sprCircle;
	[SerializeField]
	private	UITexture				texCircle;

	[SerializeField]
	private GameObject effeHexagonal;

	//-------------------------------------------//

	//	関数
			
	/// <summary>
	/// 初回更新直前に 1 回だけ呼び出されます。
	/// </summary>
	private void Start()
	{
		// The panel must be cached before Init_ runs, because Init_ sets its alpha.
		pnlMy		= this.GetComponent<UIPanel>();
		Init_();
	}
	
	/// <summary>
	/// Returns every widget to its hidden starting pose and restarts all three clocks, so a replay
	/// through OnClick looks the same as the first run.
	/// </summary>
	private void Init_()
	{
		SetAction( 	ACTION.PLATE_IN );
		this.gameObject	.SetActive( true );
		pnlMy.alpha		= 1;
		
		actionCalcTime		= Time.realtimeSinceStartup;
		actionStartTime		= Time.realtimeSinceStartup;
		alphaStartTime		= Time.realtimeSinceStartup;
		
		pnlCardHoleder					.SetActive( false );		
		pnlCardHoleder.GetComponent<UIPanel>()	.alpha	= 1;
		pnlCardHoleder					.transform.localScale = Vector3.zero;
		
		sprCompLabel					.gameObject.SetActive( false );
		sprCompLabel					.transform.localScale = Vector3.zero;
		
		sprLight						.gameObject.SetActive( false );		
		sprLight						.transform.localPosition = new Vector3(1000, -1365, 0);
		lightStartPos					= sprLight.transform.localPosition;
		// The sweep runs from (1000, -1365) to (-1000, 1365), so the light crosses the panel
		// diagonally through its centre.
		lightEndPos						= lightStartPos * -1;

		effeHexagonal.SetActive( false );

		pnlRibbon						.SetActive( false );		
		sprRibbon						.gameObject.SetActive( false );		
		sprRibbon						.gameObject.transform.localPosition = new Vector3( 480, 0, 0 );
		sprRibbon						.alpha = 0;

		sprRareLabel					.gameObject.SetActive( false );
		sprRareLabel					.transform.localPosition = new Vector3(450, 0, 0);
		sprRareLabel					.alpha = 0;
		
		wgtSprBack						.gameObject.SetActive( false );		
		wgtSprBack						.transform.localScale = Vector3.zero;
		wgtSprBack						.alpha = 1;
		
		sprRPlateBack					.gameObject.SetActive( false );
		
		sprflashAlpha					.alpha = 0.5f;
		sprflashRot						.alpha = 1;
		sprflashRot						.transform.localRotation = Quaternion.identity;

		sprCircle						.gameObject.SetActive( false );		
		sprCircle						.transform.localScale = Vector3.zero;
		
		sprRPlateBack					.gameObject.SetActive( false );			
		sprRPlateBack					.GetComponent<UISprite>().alpha = 0;
		
		texCircle						.gameObject.SetActive( false );
		texCircle						.transform.localPosition = Vector3.zero;
		// Starts at three times its size; Album_IN shrinks it to zero.
		texCircle						.transform.localScale = Vector3.one * 3;

	}
	
	// 更新毎にコールされます
	private void Update()
	{
		// Must be computed before the dispatch, because every phase method reads it to decide when
		// to advance.
		actionCalcTime = Time.realtimeSinceStartup - actionStartTime;
		NowTime();
	}
	
	private void NowTime()
	{
		switch( action )
		{
		case ACTION.NONE					: 
			break;
		case ACTION.PLATE_IN				: 		Plate_IN();		break;
		case ACTION.RIBBON_IN				: 		Ribbon_IN();	break;
		case ACTION.LIGHT_WAIT				: 		Light_Wait();	break;
		case ACTION.PLATE_OUT				: 		Plate_Out();	break;
		case ACTION.ALBUM_IN				: 		Album_IN();		break;
			
		}
		
		/*--------------------------*/
		if( wgtSprBack.gameObject.activeSelf == true )
		{
			float calcAlphaTime = Time.realtimeSinceStartup - alphaStartTime;
			{
				// The alpha follows one half sine wave every 0.5 s: at 0.25 s, deg = 90 and alpha
				// = 1; at 0.5 s it is back to 0.
				float deg 			= 180 * calcAlphaTime		/ 0.5f;
				float alfa			= Mathf.Sin( deg * Mathf.Deg2Rad );

				sprflashAlpha.alpha = alfa;
				
				// Spins the rotating flash at about 100 degrees per second of scaled time,
				// clockwise about z.
				Vector3 angle			= new Vector3( 0, 0, -(Time.deltaTime * 100) );
						angle			= sprflashRot.transform.localRotation.eulerAngles + angle;
				sprflashRot.transform.localRotation = Quaternion.Euler( angle );
			}
			
			// Restarting the cycle here keeps deg between 0 and a little over 180, so the pulse
			// repeats.
			if( calcAlphaTime > 0.5f )
			{
				alphaStartTime			= Time.realtimeSinceStartup;
			}
		}
	}
	
	private void Plate_IN()
	{
		Vector3 platOpenLast	= new Vector3(1.0f, 1.0f, 1);
		Vector3 compOpenLast	= new Vector3(0.9f, 0.9f, 0.9f);
		
		// The scale follows sin(deg) × 1.3, which overshoots before it settles. At t = 0.2 s, deg
		// ≈ 86.7 and the scale is ≈ 1.30. At t = 0.3 s, deg = 130 and the scale is ≈ 0.996, after
		// which the block below snaps it to 1.
		float deg 		= 130 * ( actionCalcTime / 0.3f );	
		
		pnlCardHoleder					.SetActive( true );		
		pnlCardHoleder					.transform.localScale = new Vector3(Mathf.Sin( deg * Mathf.Deg2Rad ) * 1.3f, Mathf.Sin( deg * Mathf.Deg2Rad )*1.3f, 1);

		if( actionCalcTime > 0.2f )
		{
			sprCompLabel				.gameObject.SetActive( true );
			// This is an exponential ease and not a fixed-length tween. Each frame closes 10 ×
			// deltaTime of the remaining gap to 0.9.
			sprCompLabel				.transform.localScale = Vector3.Lerp( sprCompLabel.transform.localScale, compOpenLast, 10 * Time.deltaTime );
		}
		
		// Snaps the plate and label to their final values, because the ease may not have reached
		// them.
		if( actionCalcTime > 0.3f )
		{
			SetAction( ACTION.RIBBON_IN );		
			pnlCardHoleder				.SetActive( true );
			pnlCardHoleder				.transform.localScale = platOpenLast;
												
			sprCompLabel				.gameObject.SetActive( true );
			sprCompLabel				.transform.localScale = compOpenLast;
			// Restarts the flash cycle so the pulse begins at alpha 0 when the backing appears in
			// the next phase.
			alphaStartTime				= Time.realtimeSinceStartup;

			effeHexagonal.SetActive( true );
		}
	}
	
	/// <summary>
	/// Eases the ribbon, backing and shine circle into place together. The rare label follows 0.3 s
	/// into the phase, and at 0.5 s everything snaps to its final value and the light phase starts.
	/// </summary>
	private void Ribbon_IN()
	{
		Vector3 ribbonOpenStopPos	= Vector3.zero;
		Vector3 sprRareEndPos		= Vector3.zero;		
		Vector3 shineSale			= Vector3.one * 20;
		Vector3 backSale			= Vector3.one;
						
		pnlRibbon					.SetActive( true );
		
		sprRibbon					.gameObject.SetActive( true );
		// Closes 7 × deltaTime of the remaining distance each frame. At 60 fps that is about 11.7
		// % per frame.
		sprRibbon					.transform.localPosition = 
			Vector3.Lerp( sprRibbon.transform.localPosition, ribbonOpenStopPos,  7 * Time.deltaTime );
		sprRibbon					.alpha = 
			Mathf.Lerp( sprRibbon.alpha, 1, 7 * Time.deltaTime );
			
		wgtSprBack					.gameObject.SetActive( true );
		wgtSprBack					.transform.localScale = 
			Vector3.Lerp( wgtSprBack.transform.localScale, backSale, 7 * Time.deltaTime );
		
		sprCircle					.gameObject.SetActive( true );
		sprCircle					.transform.localScale = 
			Vector3.Lerp( sprCircle.transform.localScale, shineSale,  7 * Time.deltaTime );
		
		if( actionCalcTime > 0.3f )
		{
			sprRareLabel			.gameObject.SetActive( true );
			sprRareLabel			.transform.localPosition = 
				Vector3.Lerp( sprRareLabel.transform.localPosition, sprRareEndPos, 15 * Time.deltaTime );
			sprRareLabel			.alpha = 
				Mathf.Lerp( sprRareLabel.alpha, 1, 10 * Time.deltaTime );
		}
		
		if( actionCalcTime > 0.5f )
		{
			SetAction( ACTION.LIGHT_WAIT );
			pnlRibbon				.SetActive( true );
			
			sprRibbon				.gameObject.SetActive( true );
			sprRibbon				.transform.localPosition	= ribbonOpenStopPos;
			sprRibbon				.alpha						= 1;
			
			sprRareLabel			.gameObject.SetActive( true );
			sprRareLabel			.transform.localPosition	= sprRareEndPos;
			sprRareLabel			.alpha						= 1;
			
			wgtSprBack				.gameObject.SetActive( true );
			wgtSprBack				.transform.localScale		= backSale;
			
			sprCircle				.gameObject.SetActive( true );
			sprCircle				.transform.localScale		= shineSale;
		}
	}
	
	private void Light_Wait()
	{
		// Vector3.Lerp clamps time to [0, 1], so each sweep takes 0.5 s. From 0 to 0.5 s the light
		// moves, from 0.5 to 1 s it holds at the end, from 1 to 1.5 s it sweeps again, and it
		// holds until 2 s.
		float calctime				= actionCalcTime > 1.0f ? actionCalcTime - 1 : actionCalcTime;
		float time					= calctime / 0.5f;
		
		sprLight					.gameObject.SetActive( true );
		sprLight					.transform.localPosition = 
				Vector3.Lerp( lightStartPos, lightEndPos, time );

		// After the second sweep the light returns to its start, out of view, and the fade-out
		// begins.
		if( actionCalcTime > 2 )
		{
			SetAction( ACTION.PLATE_OUT );
			sprLight				.gameObject.SetActive( true );
			sprLight				.transform.localPosition = lightStartPos;
		}
	}
	
	/// <summary>
	/// Fades the plate and flash, brings in the plate backing, and slides the ribbon and label 960
	/// units left while they fade. The backing shrinks after 0.5 s and fades after 0.6 s. At 0.8 s
	/// everything is forced to its end state.
	/// </summary>
	private void Plate_Out()
	{
		Vector3 ribbonOpenStopPos	= new Vector3(-960, 0, 0);
		Vector3 sprRareEndPos		= new Vector3(-960, 0, 0);
		Vector3 shineSale			= Vector3.one / 4;
		
		pnlCardHoleder.GetComponent<UIPanel>().alpha = 
			Mathf.Lerp( pnlCardHoleder.GetComponent<UIPanel>().alpha, 0, 7 * Time.deltaTime );
		sprflashRot .alpha = 
			Mathf.Lerp( sprflashRot.alpha, 0, 7 * Time.deltaTime );
		sprflashAlpha .alpha = 
			Mathf.Lerp( sprflashAlpha.alpha, 0, 7 * Time.deltaTime );

		sprRPlateBack				.gameObject.SetActive( true );			
		sprRPlateBack				.GetComponent<UISprite>().alpha = 
			Mathf.Lerp( sprRPlateBack.GetComponent<UISprite>().alpha, 1, 7 * Time.deltaTime );
				
		sprRibbon					.gameObject.SetActive( true );
		sprRibbon					.transform.localPosition = 
				Vector3.Lerp( sprRibbon.transform.localPosition, ribbonOpenStopPos, 15 * Time.deltaTime );
		sprRibbon					.alpha = 
				Mathf.Lerp( sprRibbon.alpha, 0, 15 * Time.deltaTime );
		
		sprRareLabel				.gameObject.SetActive( true );
		sprRareLabel				.transform.localPosition = 
				Vector3.Lerp( sprRareLabel.transform.localPosition, sprRareEndPos, 15 * Time.deltaTime );
		sprRareLabel				.alpha = 
				Mathf.Lerp( sprRareLabel.alpha, 0, 15 * Time.deltaTime );
		
		if( actionCalcTime > 0.5f )
		{
			wgtSprBack				.transform.localScale = 
				Vector3.Lerp( wgtSprBack.transform.localScale, shineSale, 7 * Time.deltaTime );
		}
		
		if( actionCalcTime > 0.6f )
		{
			wgtSprBack				.alpha = 
				Mathf.Lerp( wgtSprBack.alpha, 0, 7 * Time.deltaTime );
		}
		
		// Forces exact end values, because the exponential eases only approach their targets.
		if( actionCalcTime > 0.8f )
		{
			pnlCardHoleder.GetComponent<UIPanel>().alpha			= 0;
			sprflashRot   .alpha = 0;
			sprflashAlpha .alpha = 0;
			
			sprRPlateBack			.gameObject.SetActive( true );			
			sprRPlateBack			.GetComponent<UISprite>().alpha = 1;
			
			pnlRibbon.gameObject		.SetActive( false );		
			wgtSprBack				.gameObject.SetActive( false );			
			wgtSprBack				.transform.localScale	= shineSale;
			wgtSprBack				.alpha					= 0;
			
			SetAction( ACTION.ALBUM_IN );
		}
	}
	
	private void Album_IN()
	{
		Vector2 mySize				= base.gameObject.GetComponent<UIPanel>().GetWindowSize();
		float albumPosX				= 270;
		float albumPosY				= -523;
		
		// The circle follows an arc. Its base moves linearly from (0, 0) to (270, -523) while
		// sin(180t) × 300 adds a hump. At t = 0.5 s the position is (135, -261.5 + 300) = (135,
		// 38.5), and the scale is 1.5.
		float deg 					= 180 * actionCalcTime/1.0f;
		float alfa					= Mathf.Sin( deg * Mathf.Deg2Rad );
		
		float rate					= actionCalcTime / 1.0f; 
		
		Vector3 albumBasePos		= Vector3.Lerp( Vector3.zero, new Vector3(albumPosX, albumPosY, 0), rate );
		Vector3 albumPos			= new Vector3(0, alfa * 300, 0);
		
		texCircle					.gameObject.SetActive( true );
		
		texCircle					.gameObject.transform.localPosition	= albumBasePos + albumPos;
		texCircle					.gameObject.transform.localScale	= 
			Vector3.Lerp(Vector3.one * 3, Vector3.zero, rate);
		
		// By 1 s the circle has reached scale 0 at the corner, so it is hidden.
		if( actionCalcTime > 1.0f )
		{
			texCircle				.gameObject.SetActive( false );
		}
		
		if( actionCalcTime > 1.2f )
		{
			pnlMy.alpha				= Mathf.Lerp( pnlMy.alpha, 0, 10 * Time.deltaTime );
		}
		
		// NONE stops phase logic in any frame before Destroy removes the object at the end of this
		// frame.
		if( actionCalcTime > 1.5f )
		{
			SetAction( ACTION.NONE );
			Destroy( this.gameObject );
		}
	}
	
	/// <summary>
	/// Sets the phase and restarts its clock. Every threshold in a phase method is measured from
	/// this moment.
	/// </summary>
	public void SetAction( ACTION actio_ )
	{
		action					= actio_;
		actionStartTime			= Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Replays the whole animation from PLATE_IN.
	/// </summary>
	public void OnClick()
	{
		Init_();
	}
	
}
