/*
 * Inspector-driven test harness for DownLoadManager. Serialized fields supply resource names,
 * sizes and indices, and each load result is written back into serialized fields so it can be
 * inspected in the editor. Registering a resource (SetResource) and starting a load (LoadStart)
 * are separate calls: the OnClick handlers register and mostly start loads, while the OnGUI
 * buttons read back what has been loaded. The on-screen buttons appear only when
 * UserConfig.username matches name_Load_, and the click-to-dump hook only when it matches name_.
 */
using UnityEngine;

public class DebugAssetBundle : MonoBehaviour
{
	//----------------------------------------------
	// Serialize
	//----------------------------------------------
	[SerializeField]
	private AudioSource	soucer_;
	[SerializeField]
	private Texture	testTexture;
	[SerializeField]
	private string strName;
	[SerializeField]
	private DownLoadManager.SIZE strSize;
	/// <summary>
	/// Toggled between 0 and 1 by the size button. At 0 it selects the per-name size array for
	/// multiple sounds, and single sound loads run only at 0.
	/// </summary>
	private int all = 0;
	[SerializeField]
	private Texture saveTex;
	[SerializeField]
	private Texture[] saveTex_;
	[SerializeField]
	private AudioClip saveAudio;
	[SerializeField]
	private AudioClip testAudio;
	[SerializeField]
	private string saveSpriteName;
	[SerializeField]
	private string[] saveSpriteName_;
	[SerializeField]
	private int num;
	[SerializeField]
	private DownLoadManager.TYPE type_;

	[SerializeField]
	private string name_    = "testuser.";
	[SerializeField]
	private string name_Load_ = "testuser.";

	[SerializeField]
	private SoundConfig.VOICE_Type debug_VoiceType = SoundConfig.VOICE_Type.ALARM_MOVE;

	[SerializeField]
	private string[] strName_ = new string[5];
	[SerializeField]
	private DownLoadManager.SIZE[] strSize_ = new DownLoadManager.SIZE[5];
	[SerializeField]
	private AudioClip[] saveAudio_ = new AudioClip[50];
	[SerializeField]
	private int[] num_ = new int[5];

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Only for a matching user name, every left mouse press dumps DownLoadManager's internal
		// dictionary.
		if( UserConfig.username == name_ ) {
			if (Input.GetMouseButtonDown (0)) {
				Debug.Log ("Debug_Dic::OK");
				DownLoadManager.self.Debug_Dic ();
			}
		}
	}
	void OnGUI() {
		if ( UserConfig.username == name_Load_ ) {
			if (GUI.Button( new Rect(0, 300, 150, 50), "テクスチャ読み込み") ) {
				saveTex = DownLoadManager.self.GetTexture(strName,strSize,num);
				type_ = DownLoadManager.self.GetType (strName,strSize,0);
			}
			if (GUI.Button( new Rect(150, 300, 150, 50), "テクスチャ複数読み込み") ) {
				saveTex_ = DownLoadManager.self.GetTexture(strName_,strSize, num_);
			}

			if (GUI.Button( new Rect(0, 350, 150, 50), "サウンド読み込み") ) {
				// The single sound load runs only while all is 0; with all at 1 this button does
				// nothing.
				if (all == 0) {
					saveAudio = DownLoadManager.self.GetAudioClip (strName, strSize);
					type_ = DownLoadManager.self.GetType (strName, strSize, 0);
				}
			}
			if (GUI.Button( new Rect(150, 350, 150, 50), "サウンド複数読み込み") ) {
				// With all at 0, each name in strName_ pairs with the size at the same index in
				// strSize_; otherwise every name uses strSize.
				if (all == 0) {
					saveAudio_ = DownLoadManager.self.GetAudioClip (strName_,strSize_);
				} else {
					saveAudio_ = DownLoadManager.self.GetAudioClip (strName_,strSize);
				}
			}

			if (GUI.Button( new Rect(0, 400, 150, 50), "スプライト読み込み") ) {
				saveSpriteName = DownLoadManager.self.GetSpriteName(strName,strSize,num);
				type_ = DownLoadManager.self.GetType (strName,strSize,0);
			}
			if (GUI.Button( new Rect(150, 400, 150, 50), "スプライト複数読み込み") ) {
				saveSpriteName_ = DownLoadManager.self.GetSpriteName(strName_,strSize,num_);
			}

			if (GUI.Button( new Rect(0, 450, 150, 50), "読みこみ画像リセット") ) {
				// Clears the single texture, the single clip and both sprite-name results; the
				// texture array and audio array results keep their values.
				saveTex = null;
				saveAudio = null;
				saveSpriteName = null;
				saveSpriteName_ = null;
			}
			if (GUI.Button( new Rect(150, 450, 150, 50), all == 0 ? "サイズつき" : "サイズなし") ) {
				all = all == 0 ? 1 : 0;
			}

			if (GUI.Button( new Rect(0, 500, 150, 50), "データクリア") ) {
				DownLoadManager.self.ResetDic();
			}
			if (GUI.Button( new Rect(150, 500, 150, 50), "内部確認") ) {
				DownLoadManager.self.Debug_Dic();
			}
			if (GUI.Button( new Rect(0, 550, 150, 50), "ロード開始") ) {
				DownLoadManager.self.LoadStart();
			}
		}

	}

	public void OnClick_DEBUG()
	{
		// Takes voice index 0 for debug_VoiceType and registers it without calling LoadStart.
		strName = SoundConfig.GetVoice(debug_VoiceType, 0);
		DownLoadManager.self.SetResource(
			strName,
			strSize,
			num
		);
	}

	//テスト
	public void OnClick_AssetBundle ()
	{
		DownLoadManager.self.SetResource(
			strName,
			strSize,
			num
		);
		DownLoadManager.self.LoadStart();
	}
	public void OnClick_AssetBundle_1()
	{
		string voice1 = strName_[0];
		string voice2 = strName_[1];
		string voice3 = strName_[2];

		// LoadStart is called once before the first registration and again after each of the
		// three, so each name is registered and followed by its own load start.
		DownLoadManager.self.LoadStart();
		DownLoadManager.self.SetResource(
			voice1,
			strSize,
			num
		);
		DownLoadManager.self.LoadStart();
		DownLoadManager.self.SetResource(
			voice2,
			strSize,
			num
		);
		DownLoadManager.self.LoadStart();
		DownLoadManager.self.SetResource(
			voice3,
			strSize,
			num
		);
		DownLoadManager.self.LoadStart();
	}
	public void OnClick_AssetBundle_2()
	{
		DownLoadManager.self.SetResource(
			strName,
			strSize,
			0
		);
	}
	public void OnClick_AssetBundle_3()
	{
		DownLoadManager.self.SetResource(
			strName_,
			strSize,
			null
		);
		DownLoadManager.self.LoadStart();
	}
}
