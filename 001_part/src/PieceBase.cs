/*
 * Controls one piece of a puzzle grid. Its look and state come from the piece's entry in
 * PieceData. Init must run before Start, because Start reads the manager to clone the tap particle
 * under this piece. Init picks the piece's sprites and then SetPieceResult chooses the state,
 * which Update carries out every frame. A tap passes a BtnManager re-entry guard. It then shows a
 * dialog when no pieces are held, or sends the result to the control with ChangePiece_CallBack as
 * the load-end callback, which marks the piece, replays the particle and plays a sound.
 */
using UnityEngine;

public class PieceBase : MonoBehaviour {
	
	enum Action {
		
		NONE	= 0,
		MOVE,
		DISAPPEAR,
		LOAD,
		
	}
	//-----------------------------------------//
	const float 		xMax 	= 4.0f;
	const float 		yMax 	= 6.0f;
	
	const string  		piece_Name = "Piece_";
	
	const float			actionStopTime_Piece = 0.3f;
	const float			actionStopTime_Line  = 0.3f;
	
	//-----------------------------------------//
	PnlPieceControl 	piece_Control;
	PieceManager		piece_Manager;
	
	//------------------------------------------//
	
	[SerializeField]
	private	UITexture	texMainLine;
	[SerializeField]
	private	UITexture	texMask;
	
	[SerializeField]
	private	UISprite	sprMain;
	[SerializeField]
	private	UISprite	sprMainLine;
	
	[SerializeField]
	private	Texture	  	texPiece;

	[SerializeField]
	private Shader 		disShader;
	[SerializeField]
	private	UIDragScrollView drag_scrollView;
	//------------------------------------------//
	
	public	int		  	pieceNum;
	GameObject			tapEffect;
	Renderer			render;
	
	//------------------------------------------//
	
	float				actionStartTime_Piece;
	float				actionStartTime_Line;
	float				mainLineAlpha	= 1;
	
	//------------------------------------------//
	
	string				cardName;
	string				pcid;
	
	
	//------------------------------------------//
	
	[SerializeField]
	private Action		state;

	//------------------------------------------//
	private void Start()
	{	
		// Replaces the prefab reference with a clone parented to this piece at unit scale. Later
		// calls to tapEffect use the clone.
		tapEffect			= piece_Manager.GetTapEffect();
		GameObject effect	= GameObject.Instantiate( tapEffect ) as GameObject;
		effect				.transform.parent = base.gameObject.transform;
		effect				.transform.localScale = Vector3.one;
		effect				.transform.localPosition = Vector3.zero;
		tapEffect			= effect;
		
		tapEffect.SetActive( false );
	}
	
	//------------------------------------------//
	public void Init( PnlPieceControl piece_Control_, PieceManager piece_Manager_, int pieceNum_ )
	{
		piece_Control				= piece_Control_;
		piece_Manager				= piece_Manager_;
		
		pieceNum					= pieceNum_;
		// The mask texture and sprite index both come from the manager for this slot.
		texMask		.mainTexture	= piece_Manager.GetTexPiece( pieceNum );
		
		int texSprNum				= piece_Manager.GetSprNumPiece( pieceNum );	
		// Sprite index 7 gives "Piece_07_A" for the main sprite and "Piece_07_B" for the outline.
		string nameBasicA			= piece_Name + texSprNum.ToString( "00" ) + "_A";
		string nameBasicB			= piece_Name + texSprNum.ToString( "00" ) + "_B";
		
		sprMain		.spriteName		= nameBasicA;	
		sprMainLine	.spriteName		= nameBasicB;
		
		if( pieceNum == 19 )
		{
			sprMainLine.transform.localPosition = new Vector3(0,0,2);
		}
		
		SetPieceResult();
		drag_scrollView.scrollView = piece_Control.GetScrollview();
	}
	
	/// <summary>
	/// Refreshes only the display state. It relies on an earlier Init call having stored the
	/// control, the manager and pieceNum.
	/// </summary>
	public void Init()
	{
		SetPieceResult();
	}
	
	//------------------------------------------//
	private void Update()
	{
		NowAction();
	}
	
	//------------------------------------------//
	private void OnDestroy()
	{
		Destroy( this.gameObject );
	}
	
	//------------------------------------------//
	
	private void NowAction()
	{
		switch( state )
		{
		// A piece that is not yet collected keeps its main sprite fully opaque every frame.
		case Action.NONE:
			sprMain.alpha = 1;
			break;
		case Action.MOVE:
			Move();
			break;
		case Action.DISAPPEAR:
			Disappear();
			break;
		case Action.LOAD:
			Load();
			break;
		}
	}
	
	private void Move()
	{
		
	}
	
	/// <summary>
	/// The main sprite fades out 0.3 s after the state is set. The outline eases toward
	/// mainLineAlpha only after the line timer passes 0.3 s and the manager reports a clear.
	/// mainLineAlpha stays 1 until SetMainLineAlpha sets it to 0.
	/// </summary>
	private void Disappear()
	{
		if( Time.realtimeSinceStartup - actionStartTime_Piece > actionStopTime_Piece )
		{
			sprMain .alpha = Mathf.Lerp( sprMain.alpha, 0 , 7 * Time.deltaTime );
		}
		
		if( Time.realtimeSinceStartup - actionStartTime_Line > actionStopTime_Line && piece_Manager.GetClear() )
		{
			sprMainLine .alpha = Mathf.Lerp( sprMainLine.alpha, mainLineAlpha, 10 * Time.deltaTime );
		}
	}
	
	private void Load()
	{
		// Applies the piece without the Gpiece flag when the control's event flag is on.
		if( piece_Control.GetEventF() )
		{
			ChangePiece ( false );
		}
	}
	
	//------------------------------------------//
	public void ChangePiece( bool Gpiece = false )
	{
		piece_Manager				.AddPieceNum( pieceNum, Gpiece );	
		piece_Control				.SetAction( PnlPieceControl.ACTION.NONE );
		
		SetPieceResult();
		
		tapEffect					.SetActive( true );
		tapEffect					.GetComponent<ParticleSystem>().Play();
		
		piece_Control				.PlaySE( SoundConfig.SE_Type.PIECE_EFFECT );
	}
	
	public void ChangePiece_CallBack()
	{
		piece_Manager				.AddPieceNum( pieceNum , false );	
		piece_Control				.SetAction( PnlPieceControl.ACTION.NONE );
		
		SetPieceResult();
		
		tapEffect					.SetActive( true );
		tapEffect					.GetComponent<ParticleSystem>().Play();
		
		piece_Control				.PlaySE( SoundConfig.SE_Type.PIECE_EFFECT );
	}
	
	public void Cancel_CallBack()
	{
		
	}
	
	public void OnPress_Check()
	{
		// The shared used-button flag makes this handler do nothing while another handler holds
		// it.
		if( BtnManager.self.GetUsedBtn() ){ return; }
		BtnManager.self.SetUsedBtn( true );
		
		// Turns off drag scrolling while the event flag is off; OnRelease_Check turns it back on.
		if( piece_Control.GetEventF() == false )
			drag_scrollView.enabled = false;
		else
			drag_scrollView.enabled = true;
		
		BtnManager.self.SetUsedBtn( false );
	}
	
	public void OnRelease_Check()
	{
		drag_scrollView.enabled = true;
	}
	
	public void OnClick_ChangeShader()
	{
		if( BtnManager.self.GetUsedBtn() ){ return; }
		BtnManager.self.SetUsedBtn( true );
		
		if( piece_Control.GetEventF() )
		{
			CommonDialog.self.SetOkBtn( new CommonDialog.OkCallBack( Cancel_CallBack ) );

			// Only a piece still in NONE, meaning not yet collected, responds to a tap.
			if( state == Action.NONE )
			{
				if( piece_Control.GetPieceCount() == 0 ){
					
					CommonDialog.self.OpenDialog(  AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON,
					                             "デイズピース",
					                             "デイズピースをもっていません。" );
					
				}else{
					
					// The callback must be registered before SendResult, so this piece is the one
					// updated when loading ends.
					piece_Control.SetLoadEndCallBack( new PnlPieceControl.LoadEndCallBack( this.ChangePiece_CallBack ) );
					
					piece_Control.SendResult( piece_Manager.GetPieceData(),
					                         pieceNum, 0 );
				}
			}
		}
		
		BtnManager.self.SetUsedBtn( false );
	}
	
	//------------------------------------------//
	private void SetAction( Action action )
	{
		state = action;
		actionStartTime_Piece = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Shows the outline fully white, hides the main sprite, and restarts the line timer. With
	/// mainLineAlpha at 0, Disappear then fades the outline out.
	/// </summary>
	public void SetMainLineAlpha()
	{
		Debug.Log( "SetMainLineAlpha" );
		actionStartTime_Line = Time.realtimeSinceStartup;
		mainLineAlpha = 0;
		sprMain.alpha = 0;
		sprMainLine.color = Color.white;
		sprMainLine.alpha = 1;
		
	}
	
	/// <summary>
	/// Reads this piece's digit from PieceData. A 0 leaves the piece uncollected, with a black
	/// outline and no mask. A 1 or -1 shows the mask and enters DISAPPEAR. Any other value leaves
	/// the state unchanged.
	/// </summary>
	public void SetPieceResult()
	{
		PieceData data = piece_Manager.GetPieceData();
		int result = data.GetPieceResult( pieceNum );
		
		switch( result )
		{
		case 0:	//　まだ未獲得
			SetAction( Action.NONE );
			texMask.gameObject.SetActive(false);
			sprMainLine.color = Color.black;
			sprMainLine.alpha = 1;
			break;
			
		case -1: //　獲得済み、更新無し
		case 1:
			SetAction( Action.DISAPPEAR );
			sprMain.color = Color.white;
			sprMainLine.color = Color.black;
			sprMainLine.alpha = 1;
			texMask.gameObject.SetActive(true);
			break;
		}
	}
}
