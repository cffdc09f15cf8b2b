/*
 * Shows the loaded character as body and face quads whose tint and alpha follow the BGM clock.
 * Start waits for RhythmGameManager to supply a character, copies its transforms and textures
 * through CharBase.SetChar onto the serialized renderers, and only then sets the state to Normal.
 * Update counts beats from the BGM time. On each beat, ChangeAction cycles the visible quad every
 * eighth beat and applies any pending state, while NowAction runs the current state every frame.
 * SetAction is the outside entry for state changes, and SetAlpha sets the alpha the main quads
 * fade toward.
 */
using UnityEngine;
using System.Collections;

public class CenterChar3D : CharBase {
	/// <summary>
	/// Set by the first instance to wake, and cleared when any instance is destroyed.
	/// </summary>
	public static CenterChar3D self;
	
	public enum CharAction : int{
		None = 0,
		IN = 1,
		IN_MAX,
		Normal,
		CharChange,
		Jump,
		MAX
	};
	
	[SerializeField]
	private MeshRenderer[]	renderBody		= new MeshRenderer[2];
	[SerializeField]
	private MeshRenderer[]	renderFace		= new MeshRenderer[2];
	private int				mainBodyTex;
	private int				mainFaceTex;
	private int				mainFaceTex_parts;
	
	
	private float			actionTime;
	/// <summary>
	/// Length of one beat in seconds, 30 / 65 ≈ 0.4615.
	/// </summary>
	private const float 	beatTime		= ( 30.0f / 65.0f );
	private float 			countTime;
	private float			startTime;
	private float			repairTime;
	
	private int 			beatCount;
	
	private bool eventflag;
	
	private float targetAlpha;
	
	
	[SerializeField]
	private float	colorBase;
	
	/// <summary>
	/// nowState is what NowAction runs, and newState is a request that ChangeAction copies in on
	/// the next beat. Both stay MAX until Start finishes loading, and MAX has no case in NowAction,
	/// so nothing animates before then.
	/// </summary>
	[SerializeField]
	private CharAction 	nowState;
	[SerializeField]
	private CharAction 	newState;
	
	private Vector3		startPos;
	
	
	void Awake() {
		if( self == null ){
			self 						= gameObject.GetComponent< CenterChar3D >();
		}
	}
	
	/// <summary>
	/// Runs as a coroutine that yields one frame at a time until a character is loaded. A SetAction
	/// made during that wait is overwritten by the Normal assignments at the end.
	/// </summary>
	IEnumerator Start(){
		countTime				= 0.0f;
		startTime				= 0.0f;
		repairTime				= 0f;
		beatCount				= 0;
		SetEvent( true );
		
		nowState				= CharAction.MAX;
		newState				= CharAction.MAX;
		
		mainBodyTex				= 0;
		mainFaceTex				= 0;
		mainFaceTex_parts		= 0;
		
		float nowTension_		= TensionManager.self.GetTension();
		colorBase				= (float)( 70 / 255.0f );
		// targetAlpha must be set before the loops below, which write it straight into each
		// material's tint.
		SetAlpha( 1 );
		
		while( RhythmGameManager.self.GetLoadChar() == null ){
			yield return null;
		}
		
		SetChar( RhythmGameManager.self.GetLoadChar() );
		loadObject.transform.parent			= gameObject.transform;
		
		// Index i of each renderer array is paired with index i of the transforms and textures
		// that SetChar collected.
		for( int i = 0; i < renderBody.Length; i++ ){
			renderBody[ i ].transform.localPosition		= loadTransBody[ i ].localPosition;
			renderBody[ i ].transform.localRotation		= loadTransBody[ i ].localRotation;
			renderBody[ i ].transform.localScale		= loadTransBody[ i ].localScale;
			renderBody[ i ].material.mainTexture		= loadtexBody[ i ];
			
			renderBody[ i ].material.SetColor( "_TintColor", new Color( colorBase, colorBase, colorBase, targetAlpha ) );
			
			renderBody[ i ].gameObject.SetActive( true );
		}
		
		for( int i = 0; i < renderFace.Length; i++ ){
			renderFace[ i ].transform.localPosition		= loadTransFace[ i ].localPosition;
			renderFace[ i ].transform.localRotation		= loadTransFace[ i ].localRotation;
			renderFace[ i ].transform.localScale		= loadTransFace[ i ].localScale;
			renderFace[ i ].material.mainTexture		= loadtexFace[ i ];
			
			renderFace[ i ].material.SetColor( "_TintColor", new Color( colorBase, colorBase, colorBase, targetAlpha ) );
			
			renderFace[ i ].gameObject.SetActive( true );
		}
		gameObject.transform.localPosition	= new Vector3( 1, 0, 0.5f );
		
		nowState	= CharAction.Normal;
		newState	= CharAction.Normal;
	}
	
	void Update() {
		// The time past the last beat boundary is kept in repairTime so overshoot is not lost.
		// Example: countTime reaches 0.48, so repairTime becomes 0.48 − 0.4615 ≈ 0.0185, and the
		// next beat fires after about 0.443 s more BGM time.
		countTime	= RhythmGameManager.self.GetSoundManager().GetBgmTime() - startTime + repairTime;
		if( countTime >= beatTime ){
			startTime	= RhythmGameManager.self.GetSoundManager().GetBgmTime();
			repairTime	= countTime - beatTime;
			countTime	= RhythmGameManager.self.GetSoundManager().GetBgmTime() - startTime + repairTime;
			ChangeAction();
		}
		NowAction();
	}
	
	void OnDestroy(){
		self = null;
	}
	
	/// <summary>
	/// Called once per beat. On every eighth beat the main body and face indices step to the next
	/// quad, alternating 0, 1, 0 with two quads. The new main face quad also gets the next face
	/// texture in turn, and Normal then fades the old main quad out and the new one in.
	/// </summary>
	private void ChangeAction(){
		beatCount++;
		if( beatCount % 8 == 0 ){
			mainBodyTex				= ( mainBodyTex + 1 ) % renderBody.Length;
			mainFaceTex				= ( mainFaceTex + 1 ) % renderBody.Length;
			mainFaceTex_parts		= ( mainFaceTex_parts + 1 ) % loadtexFace.Length;
			renderFace[ mainFaceTex ].material.mainTexture		= loadtexFace[ mainFaceTex_parts ];
		}
		
		// Pending states are only taken at beat boundaries, so changes stay in time with the
		// music.
		if( nowState != newState ){
			nowState	= newState;
			SetEvent( false );
		}
	}
	
	private void NowAction(){
		switch( nowState ){
		case CharAction.IN:
			Char_In(); break;
		case CharAction.IN_MAX:
			Char_In( true ); break;
		case CharAction.Normal:
			Normal(); break;
		case CharAction.Jump:
			break;
		case CharAction.CharChange:
			TexChange(); break;
		}
	}
	
	private void Char_In( bool endF = false ){
		float period	= 0.5f;
		// Vector3.Lerp clamps t to 0..1, so an actionTime at or below 0.6 gives the start point
		// (0.5, 0, 0.1), and one at or above 1.1 gives the origin. Example: actionTime 0.85 gives
		// t = 0.5 and position (0.25, 0, 0.05).
		float time		= ( actionTime - 0.6f ) / period;
		
		gameObject.transform.localPosition	= Vector3.Lerp( new Vector3( 0.5f, 0.0f, 0.1f ), Vector3.zero, time );
		
		// IN_MAX ends the entry at once: it snaps to the origin and queues Normal for the next
		// beat.
		if( endF ){
			gameObject.transform.localPosition	= Vector3.zero;
			SetAction( CharAction.Normal );
		}
	}
	
	private void Normal(){
		for( int i = 0; i < renderBody.Length; i++ ){
			Color nowColor	= renderBody[ i ].material.GetColor( "_TintColor" );
			float nowTension = TensionManager.self.GetTension();
			
			// Only the main quad fades toward targetAlpha and the others fade toward 0, each
			// closing about 5 × deltaTime of the remaining gap per frame.
			float nowAlpha	= ( i == mainBodyTex ) ? Mathf.Lerp( nowColor.a, targetAlpha, Time.deltaTime * 5 ) : Mathf.Lerp( nowColor.a, 0, Time.deltaTime * 5 );
			
			// Brightness steps with tension every 0.25. Example: tension 0.6 gives (60 − 25) / 25
			// = 1.4, truncated to 1, so the target grey is (70 + 40) / 255 ≈ 0.43. Any tension
			// below 0.5 gives num 0 and a grey of 90 / 255.
			int num			= (int)( Mathf.Max( 0, ( ( nowTension * 100 ) - 25 ) ) / 25 );
			
			colorBase = (float)( 70 + ( 20 * ( num + 1 ) ) ) / 255;
			// The new grey is eased from the material's current red channel, so brightness changes
			// gradually instead of jumping a step.
			colorBase = Mathf.Lerp( nowColor.r, colorBase, 5 * Time.deltaTime );
			
			renderBody[ i ].material.SetColor( "_TintColor", new Color( colorBase, colorBase, colorBase, nowAlpha ) );
		}
		
		for( int i = 0; i < renderFace.Length; i++ ){
			Color nowColor	= renderFace[ i ].material.GetColor( "_TintColor" );
			float nowTension = TensionManager.self.GetTension();
			
			float nowAlpha	= ( i == mainFaceTex ) ? Mathf.Lerp( nowColor.a, targetAlpha, Time.deltaTime * 5 ) : Mathf.Lerp( nowColor.a, 0, Time.deltaTime * 5 );
			
			int num			= (int)( Mathf.Max( 0, ( ( nowTension * 100 ) - 25 ) ) / 25 );
			
			colorBase = (float)( 70 + ( 20 * ( num + 1 ) ) ) / 255;
			colorBase = Mathf.Lerp( nowColor.r, colorBase, 5 * Time.deltaTime );
			
			renderFace[ i ].material.SetColor( "_TintColor", new Color( colorBase, colorBase, colorBase, nowAlpha ) );
		}
		
	}
	
	private void TexChange(){
		
	}
	
	private bool CheckEvent(){
		return eventflag;
	}
	
	/// <summary>
	/// IN and IN_MAX take effect at once by also writing nowState, while every other state waits in
	/// newState until the next beat. actionTime_ is read by Char_In as the entry progress.
	/// </summary>
	public void SetAction( CharAction action, float actionTime_ = 0 ){			// キャラの状態を変化させる
		newState		= action;
		actionTime		= actionTime_;
		switch( action ){
		case CharAction.IN:
			nowState	= action;
			break;
		case CharAction.IN_MAX:
			nowState	= action;
			break;
		}
	}
	
	private void SetEvent( bool flag ){
		eventflag	= flag;
	}
	
	/// <summary>
	/// Only stores the target, which the main quads reach over several frames through Normal.
	/// </summary>
	public void SetAlpha( float alpha ){
		targetAlpha	= alpha;
	}
	
	public void	SetStartPos( Vector3 vec3_ ){
		startPos	= vec3_;
	}
	
	public Vector3	GetStartPos(){
		return startPos;
	}
}
