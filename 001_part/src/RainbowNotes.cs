/*
 * Moves one note along a quadratic Bézier curve from its lane's start to a fixed end point per
 * lane. Progress t is measured from createTime against totalTime, and the scale grows with t.
 * NotesManager creates the note, calls Init, and reads indicationTime and the note type to judge
 * taps. Long-note heads (type 1) also build and shrink a MeshLongTap mesh, and tails (type 2) wait
 * at t = 0 until their time. Each frame the note also follows NotesManager's fever flag, wobbling
 * the sprite before swapping to the fever image.
 */
using UnityEngine;

//実データ
public class RainbowNotes : MonoBehaviour
{
	private Vector3 startPos;
	private Vector3 controlPos;
	private Vector3 endPos;
	private Vector3 notesPos;
	private float t;
	private float createTime;
	private float lifeTime;
	private NotesData notesData;
	private float indicationTime;
	private bool tweenScr;
	private float oldTime;
	private float BgmTime;

	//レインボー専用
	//外部設定
	[SerializeField]
	private GameObject meshObg;
	private MeshLongTap meshInstance;
	private Vector3 moveVol;
	private bool tailNotes = false;//
	private float nextNotesTime;
	private bool tapped = false;
	private bool meshEnd = false;
	private float beat;
	private GameObject topNotesObj;
	private GameObject tailNotesObj;
	private float totalTime;
	private bool delete;
	private bool effectShadowF;
	//CT:時間でノーツが動く
	private float actionStartTime;
	private float actionCalcTime;
	private float actionBaseTime = 0.3f;
	private UISprite sprNote;
	private bool feverMode;
	private bool change_F;
	//ノーツ画像変更用
	private string SprBaseName;
	/// <summary>
	/// Unity defers Start until after the Init call NotesManager makes right after Instantiate, so
	/// ChangeNote(true) can read notesData here.
	/// </summary>
	void Start()
	{
		SetEffectShadow (false);
		ChangeNote (true);
		transform.localScale = new Vector3 (0,0,1);
		test_debug_ = null;
	}
	//ノーツ設定
	public void Init (NotesData notes_Data, Transform startTrans, float next_NotesTime, float errorTime, int BPM)
	{
		notesData = new NotesData();
		notesData = notes_Data;
		// A note travels for four beats. BPM 120 gives a beat of 2.0, so a chart createTime of 10
		// sets indicationTime to 12, and a spawn 0.05 late shortens totalTime to 1.95.
		beat = 240f/BPM;
		//длительность
		totalTime = beat - errorTime;
		createTime = RhythmGameManager.self.GetMusicTime ();
		indicationTime = notes_Data.createTime + beat ;	

		transform.localScale = new Vector3 (0.2f, 0.2f, 1);
		//Updateの最初の値と合わせる
		startPos = new Vector3 (0, 0, 0);

		GetComponent<UIWidget> ().depth = 500;

		// Sets the control and end points per lane. A lane outside 0 to 2 leaves both at zero.
		switch (notesData.tapPoint) {
		case 0:
			controlPos = new Vector3 (300, -20, 0);
			endPos = new Vector3 (602, -201, -1);
			break;
		case 1:
			controlPos = new Vector3 (300, -70, 0);

			endPos = new Vector3 (548, -289, -1);
			break;
		case 2:
			controlPos = new Vector3 (300, -100, 0);
			endPos = new Vector3 (484, -370, -1);
			break;

		default:
			break;
		}

		if(notesData.notesType == 0){
			GetComponent<UISprite> ().spriteName = "ui_notes_0" + (notesData.tapPoint + 1);
		}
		else if(notesData.notesType == 1){

			GetComponent<UISprite> ().spriteName = "ui_longnotes_0" + (notesData.tapPoint + 1);
			nextNotesTime = next_NotesTime;
			GameObject meshInsobj = Instantiate(meshObg) as GameObject;
			meshInsobj.transform.parent = startTrans;
			meshInsobj.transform.localPosition = new Vector3(0,0,-10);
			meshInsobj.transform.localScale = Vector3.one;
			meshInstance = meshInsobj.GetComponent<MeshLongTap>();
			float insY = 0;
			if(notesData.tapPoint == 0) insY = 30;
			if(notesData.tapPoint == 1) insY = 35;
			if(notesData.tapPoint == 2) insY = 40;

			// tailNotesObj must already be set through SetTailNotes, which NotesManager calls
			// before Init.
			meshInstance.Init(totalTime,notesData.tapPoint, insY, tailNotesObj);
			meshInstance.SetMeshTexture (notesData.tapPoint);

		}
		else if(notesData.notesType == 2){
			GetComponent<UISprite> ().spriteName = "ui_longnotes_0" + (notesData.tapPoint + 1);
			// For a tail, next_NotesTime is its own chart time, so it starts moving only then and
			// reaches the lane end one beat later.
			createTime = next_NotesTime;
			indicationTime = createTime + beat ;	

		}
		//**************************************
		//秒数辻褄合わせ設定

		BgmTime = RhythmGameManager.self.GetMusicTime();
	}

	void OnDestroy()
	{
		// A tail takes its head down with it, and any note that owns a mesh destroys the mesh too.
		if(notesData.notesType == 2){
			if(topNotesObj){
				Destroy(topNotesObj);
			}
		}

		if(meshInstance)
		{
			Destroy (meshInstance.gameObject);

		}
	}


	private string test_debug_;
	//対象：全ノーツ
	void Update()
	{
		if (RhythmGameManager.self.GetSoundManager ().getBgmAudioSource ().isPlaying == true) {

			float workTime = RhythmGameManager.self.GetMusicTime() - createTime;

			if (RhythmGameManager.self.GetMusicTime () == createTime) {
				workTime = 0.0f;
			}
			// BgmTime starts at the music time read at the end of Init and then advances by
			// deltaTime, so t follows frame time instead of rereading the music clock.
			BgmTime += Time.deltaTime ;

			//パーセント計算
			t = BgmTime - createTime;
			t /= totalTime;
			// Tails clamp t, so they wait at the start before their time and stop at the end.
			if (notesData.notesType == 2) {
				if (1.0f < t) {
					t = 1.0f;
				}
				if (t < 0.0f) {
					t = 0.0f;
				}
			}
 
			//ベジエ式
			if (tapped == false) {
				notesPos = new Vector3 ((1 - t) * (1 - t) * startPos.x + 2 * (1 - t) * t * controlPos.x + t * t * endPos.x,
					(1 - t) * (1 - t) * startPos.y + 2 * (1 - t) * t * controlPos.y + t * t * endPos.y,
					-10 + t * t * endPos.z);

				transform.localPosition = notesPos;
				// Depth follows z. At t = 1 on any lane, z is -11, giving 500 + (int)(-1.1) = 499.
				GetComponent<UIWidget>().depth = 500 + (int)(notesPos.z / 10);
				Debug.Log("ID::" + notesData.id.ToString() + "widget::" + GetComponent<UIWidget>().depth.ToString());


				//サイズ変更
				transform.localScale = new Vector3 (t, t, 1f);


				// Notes other than heads keep moving and growing past the end until t exceeds 2.
				if (2.0f < t) {//ノーツがページ上にでてきてから

					if(notesData.notesType != 1){
						Destroy (this.gameObject);
					}

				}
			}

			if (notesData.notesType == 1){

				// While untapped, the head's position extends the mesh. Once tapped, it is pinned
				// at endPos and the mesh is updated one final time.
				if(tapped == false){
					moveVol = transform.localPosition;
					meshInstance.CreateMesh(moveVol);
				}
				else{
					notesPos = new Vector3 (endPos.x, endPos.y, endPos.y);
					transform.localPosition = notesPos;
					GetComponent<UIWidget>().depth = 60;

					if(meshEnd == false){
						moveVol = transform.localPosition;
						meshInstance.CreateMesh(moveVol);
						meshEnd = true;
					}

				}

				//収縮開始
				if(tailNotes == true){
					meshInstance.ContractionMesh();

				}
				// Once BgmTime passes the tail's time, tailNotes latches to true and the mesh
				// shrinks on every later frame.
				if(nextNotesTime < BgmTime){
					tailNotes = true;

				}
			}
		}
		ActionNote ();
		if (delete) {
			Destroy (this.gameObject);
		}
	}

	//fever用画像に変更
	private void ActionNote()
	{
		//F判定		
		bool feverMode_work = NotesManager.self.GetFeverMode ();
		//表示前ならすぐ変更
		if (feverMode != feverMode_work) {
			// If the note is visible (t above 0.2), a wobble lasting actionBaseTime runs before
			// the swap. Otherwise the swap waits on the existing timer.
			if (0.2f < t) {
				//タイマー開始
				actionStartTime = ThreeBackManager.self.GetNowTime ();
				feverMode = feverMode_work;
				change_F = true;

			} else {
				//変更前に切り替える
				feverMode = feverMode_work;
				change_F = true;
				
			}
		}

		actionCalcTime = ThreeBackManager.self.GetNowTime () - actionStartTime;
		if (actionCalcTime < actionBaseTime) {
			if (tapped == false) {
				//回転速度
				float rotate = actionCalcTime * 180 / actionBaseTime;
				float rotateCos = actionCalcTime * 270 / actionBaseTime;
				//振動量
				float moveX = Mathf.Sin (rotate * Mathf.PI / 180) / 5;
				float moveY = Mathf.Cos ((rotateCos + 90) * Mathf.PI / 180) / 5;
				//蓄積
				Vector3 moveVol = new Vector3 (moveX, moveY, 0.0f);
				//適応
				sprNote.transform.localScale += moveVol;
			}
		}else{
			//画像切り替え
			if (change_F) {
				ChangeNote ();
				change_F = false;
			}
		}
	}

	private void ChangeNote(bool init = false)
	{
		//ノーツ画像
		string sprName = "ui_notes_04";
		string sprName_long = "ui_longnotes_04";

		// The first call caches the sprite and its lane sprite name so that later non-fever swaps
		// can restore it.
		if (init) {//最初の一回
			feverMode = NotesManager.self.GetFeverMode ();
			sprNote = this.gameObject.GetComponent<UISprite> ();
			SprBaseName = sprNote.spriteName;

			//スプライト差し替え
			if (feverMode) {
				sprNote.spriteName = sprName;
				if(notesData.notesType == 1){
					sprNote.spriteName = sprName_long;
				meshInstance.SetMeshTexture (3);
				}
				else if(notesData.notesType == 2){
					sprNote.spriteName = sprName_long;
				}
			}
			change_F = false;
		}
		else{
			//スプライト差し替え
			if (feverMode) {
				sprNote.spriteName = sprName;
				if(notesData.notesType == 1){
					sprNote.spriteName = sprName_long;
					meshInstance.SetMeshTexture (3);
				}
				else if(notesData.notesType == 2){
					sprNote.spriteName = sprName_long;
				}
			} else {
				if (notesData.notesType == 1) {
				meshInstance.SetMeshTexture (notesData.tapPoint);
				} else if(notesData.notesType == 2){
					sprNote.spriteName = sprName_long;
				}
				sprNote.spriteName = SprBaseName;
			}
		}

		
	}


	//ノーツの節目指定
	public float GetIndicationTime ()
	{
		 return indicationTime ;
	}
	//ノーツの何段目かの指定
	public float GetCreateID ()
	{
		return notesData.id;
	}

	//ノーツの何段目かの指定
	public int GetTapPointID ()
	{
		return notesData.tapPoint;
	}

	public int GetNotesType ()
	{
		return notesData.notesType;
	}

	/// <summary>
	/// meshInstance is assigned only for type 1 notes.
	/// </summary>
	public GameObject  GetLogtapMeshObj ()
	{
		return meshInstance.gameObject;
	}

	public bool GetEffectShadow()
	{
		return effectShadowF;
	}

	public void SetEffectShadow(bool flag)
	{
		effectShadowF = flag;
	}

	public void SetTapped(bool flag)
	{
		tapped = flag;
	}

	public void SetDelete(bool flag)
	{
		delete = flag;
	}

	public void SetTopNotes (GameObject top_Notes)
	{
		topNotesObj = top_Notes;
	}

	public void SetTailNotes (GameObject tail_Notes)
	{
		tailNotesObj = tail_Notes;
	}

	public float GetBGMTime()
	{
		return BgmTime;
	}
}
