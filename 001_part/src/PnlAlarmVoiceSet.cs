/*
 * Alarm voice picker panel. Init takes a grid of entries indexed by set type and slot, splits the
 * current set's twelve slots into per-character lists by char_id, and starts the select button
 * fade whose end builds the list for the saved character. ChengeVoiceList rebuilds the list items
 * and slides them in one by one. SetVoice, given an entry's text, sound and time, scrolls long
 * text and starts VoicePlay, which ducks the BGM and plays through the alarm's local notifier.
 * Return shows a confirmation whose OK fades every TA tween out and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PnlAlarmVoiceSet : MonoBehaviour
{
		[SerializeField]
		private GameObject VoiceListItem;

		[SerializeField]
		private GameObject VoiceListItemParent;

		[SerializeField]
		private GameObject ButtonPlay;

		[SerializeField]
		private GameObject ButtonStop;

		[SerializeField]
		private GameObject CharcterDialog;

		[SerializeField]
		private GameObject SetDialog;

		[SerializeField]
		private GameObject ReturnButton;

		[SerializeField]
		private UIScrollView ScrollView;

		[SerializeField]
		private UILabel VoiceSetName;

		[SerializeField]
		private UILabel CharacterName;

		[SerializeField]
		private UILabel NowVoiceText;

		[SerializeField]
		private Transform TextPos;

		[SerializeField]
		private List<TweenAlpha> TA;

		[SerializeField]
		private TweenPosition Pos;

		[HideInInspector]
		public PnlAlarmControl Alarm;

		/// <summary>
		/// Buckets for char_id 1 to 4 of the current set, refilled by InitList.
		/// </summary>
		private List<AlarmVoiceSet> set1;

		private List<AlarmVoiceSet> set2;

		private List<AlarmVoiceSet> set3;

		private List<AlarmVoiceSet> set4;
		
		/// <summary>
		/// Indexed as [setType, slot] with 12 slots per set.
		/// </summary>
		private AlarmVoiceSet [,]Voice;
		
		private GameObject Item;
		
		private GameObject VoiceItem;
		
		private SoundManager Sound;

		private TweenPosition tween;

		private float time = 0;
		public float Time{
			set{time = value;}
			get{return time;}
		}

		/// <summary>
		/// Indices into TA.
		/// </summary>
		private enum TAID{
				scrollBar = 0,
				BtnSelect = 1,
				ScrollView = 2,
				VoicePlay = 3,
		}
		
		private Coroutine cor = null;

		private string sound;
		
		void Start(){
				Sound = GameObject.Find("Singleton/SoundManager").GetComponent<SoundManager>();
				// Pos slides up into its scene position: it starts 200 units lower and ends where
				// it was placed.
				Pos.from = Pos.transform.localPosition - new Vector3(0, 200, 0);
				Pos.to = Pos.transform.localPosition;
				Pos.enabled = true;
				Pos.ResetToBeginning();
		}
		
		public void Init(AlarmVoiceSet[,] voice, int voice_max = 12)
		{
				// Alarm must already be set, since InitList and the name setters read it.
				Voice = voice;
				set1 = new List<AlarmVoiceSet>();

				set2 = new List<AlarmVoiceSet>();

				set3 = new List<AlarmVoiceSet>();

				set4 = new List<AlarmVoiceSet>();
				
				SetVoiceSetName();

				SetCharacterName();

				InitList();

				// Restarts the select button's fade and slide; EventDelegate.Set replaces any
				// earlier onFinished callback with FinishedEvent.
				TA [(int)TAID.BtnSelect].enabled = true;

				TA [(int)TAID.BtnSelect].ResetToBeginning();

				TA [(int)TAID.BtnSelect].GetComponent<TweenPosition>().enabled = true;

				TA [(int)TAID.BtnSelect].GetComponent<TweenPosition>().ResetToBeginning();

				EventDelegate.Set (TA [(int)TAID.BtnSelect].onFinished, new EventDelegate.Callback (FinishedEvent));
		}

		public void FinishedEvent()
		{
				TA [(int)TAID.BtnSelect].GetComponent<UIButton>().defaultColor = ColorToRGB (0xffffff);
				// first false skips ChengeVoiceList's early return for the already selected
				// character, so the saved character's list gets built.
				ChengeVoiceList ((int)Alarm.GetComponent<PnlAlarmControl>().SelectChera,false);
		}

		// 数値によるカラーの作り方
		public Color ColorToRGB(int val){
				// 0.003921569 is 1/255, mapping each 8-bit channel to 0..1; e.g. 0xff8000 gives r
				// 1, g about 0.502, b 0, and alpha is always 1.
				float col_param = 0.003921569f;
				Color col;
				col.r = col_param * ((val >> 16) & 0xff);
				col.g = col_param * ((val >> 8) & 0xff);
				col.b = col_param * ((val >> 0) & 0xff);
				col.a = 1f;
				return col;
		}
		
		public void InitList()
		{
				// Clearing first keeps repeated calls from duplicating entries.
				set1.Clear ();
				set2.Clear ();
				set3.Clear ();
				set4.Clear ();
				
				// Only char_id 1 to 4 are bucketed; other ids appear only in the all-characters
				// list (target 0).
				for (int i = 0; i < 12; i++) {
					switch (Voice[Alarm.setType,i].char_id) {
					case 1:
						set1.Add(Voice[Alarm.setType,i]);
						break;
					case 2:
						set2.Add(Voice[Alarm.setType,i]);
						break;
					case 3:
						set3.Add(Voice[Alarm.setType,i]);
						break;
					case 4:
						set4.Add(Voice[Alarm.setType,i]);
						break;
					}
				}
				
		}
		
		private void InstantiateVoiceItem(AlarmVoiceSet voice,List<GameObject>_item)
		{
				// VoiceListItem.Init takes an AlbumVoiceData, so the alarm entry is copied into
				// one; its id, is_get and target_id stay 0.
				AlbumVoiceData AVD = new AlbumVoiceData ();
				AVD.messeage = voice.message;
				AVD.char_id = voice.char_id;
				AVD.asset_name = voice.asset_name;
				AVD.time = voice.time;
				
				Item = Instantiate (VoiceListItem) as GameObject;
				Item.transform.parent = VoiceListItemParent.transform;
				// Assigning transform.parent keeps world scale, so local scale is reset to one
				// under the grid.
				Item.transform.localScale = Vector3.one;
				Item.GetComponent<UIDragScrollView> ().scrollView = ScrollView;
				Item.GetComponent<VoiceListItem> ().Init(AVD);
				Item.GetComponent<VoiceListItem> ().SetVoiceList(gameObject);
				_item.Add (Item);
		}
		
		private IEnumerator VoicePlay()
		{
				// Stops voice channel 1 and lowers the BGM to 0.1, but a muted BGM at 0 stays
				// muted.
				Alarm.sm.VoiceStop(1);
				if(Alarm.sm.bgmSrc.volume != 0){
				Alarm.sm.bgmSrc.volume = 0.1f;
				}
				
				// After half a second the notifier is stopped and restarted with the chosen sound.
				yield return new WaitForSeconds (0.5f);
				
				Debug.Log ("start");
				Alarm.localNotify.stop();
				
				Alarm.localNotify.play (sound);
				Debug.Log(time);
				// After the entry's time, BGM volume is restored and OnClickStop resets the
				// buttons; with time 0 this follows almost at once and stops the sound just
				// started.
				yield return new WaitForSeconds(time);	
				Alarm.sm.bgmSrc.volume = Sound.bgmVol;
				Debug.Log ("end");
				OnClickStop ();
		}
		
		private void ButtonChange(bool flag = false)
		{
				// true shows Play for the idle state; the default false shows Stop while a voice
				// plays.
				if (flag) {
						ButtonPlay.SetActive (true);
						ButtonStop.SetActive (false);
				} else {
						ButtonPlay.SetActive (false);
						ButtonStop.SetActive (true);
				}
		}
		
		private void SetCharacterName()
		{
				CharacterName.text = AppConfig.nickName [(AppConfig.CardCharID)Alarm.SelectChera]+" ＞";
			CharacterName.text = Alarm.charname[Alarm.SelectChera] + "ボイス";
		}
		
		public void SetVoiceSetName()
		{
				VoiceSetName.text = Alarm.charname[Alarm.SelectChera] + "ボイス";
		}
		
		public void OnClickReturn()
		{
				Alarm.sm.PlaySE (Alarm.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.CANCEL]], 1f, false);
				// Playback is stopped and BGM restored before the one-button confirmation, whose
				// OK runs TweenAlpha.
				Alarm.sm.bgmSrc.volume = Sound.bgmVol;
				if(cor != null){
						StopCoroutine(cor);
						cor = null;
				}
				Alarm.SetVoiceSetName();
				Alarm.localNotify.stop();
				string Dialog = Alarm.charname[Alarm.SelectChera]+"ボイスを設定しました。";
				CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, Alarm.dname[2], Dialog);
				CommonDialog.self.SetOkBtn (new CommonDialog.OkCallBack (TweenAlpha));
		}
		
		public void TweenAlpha()
		{
				// Fades every TA tween from 1 to 0; clearing onFinished removes Init's
				// FinishedEvent so the list is not rebuilt during the fade, and only TA[0]'s end
				// calls OnClickOk.
				for (int i = 0; i < TA.Count; i++) {
						TA [i].from = 1;
						TA [i].to = 0;
						TA [i].onFinished.Clear();
						if(i == 0){
								EventDelegate.Set (TA [0].onFinished, new EventDelegate.Callback (OnClickOk));
						}
						TA [i].enabled = true;
						TA [i].ResetToBeginning();
				}
		}	
		
		public void OnClickOk()
		{
				Alarm.ResetBigin();
				Destroy(ReturnButton);
				Destroy(this.gameObject);
		}

		public void OnClickPlay()
		{
			// Does nothing until SetVoice has supplied a sound; a running VoicePlay is stopped
			// first so only one plays.
			if (sound != null) {
				if(cor != null){
						StopCoroutine(cor);
						cor = null;
				}
				cor = StartCoroutine ("VoicePlay");
				ButtonChange ();
			}
		}
		
		public void OnClickStop()
		{
				// Reached from the Stop button and from the end of VoicePlay; restores BGM, stops
				// the notifier and shows Play again.
				Alarm.sm.bgmSrc.volume = Sound.bgmVol;
				StopCoroutine (cor);
				cor = null;
				Alarm.localNotify.stop();
				ButtonChange (true);	
		}
		
		public void OnClickSelect()
		{
				Alarm.sm.PlaySE (Alarm.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.OK]], 1f, false);
				// The dialog becomes a sibling of this panel at its origin and gets the current
				// character and this panel.
				GameObject Dialog = Instantiate (CharcterDialog) as GameObject;
				
				Dialog.transform.parent = this.transform.parent;
				
				Dialog.transform.localPosition = Vector3.zero;
				
				Dialog.transform.localScale = Vector3.one;
				
				Dialog.GetComponent<AlarmCharcterDialog> ().Init (Alarm.SelectChera, this.GetComponent<PnlAlarmVoiceSet> ());
		}

		public void OnClickSelectSet()
		{
				Alarm.sm.PlaySE (Alarm.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.OK]], 1f, false);
				// Same placement as the character dialog; receives the alarm controller and this
				// panel.
				GameObject Dialog = Instantiate(SetDialog) as GameObject;

				Dialog.transform.parent = this.transform.parent;

				Dialog.transform.localPosition = Vector3.zero;

				Dialog.transform.localScale = Vector3.one;

				Dialog.GetComponent<AlarmSetDialog> ().Init (Alarm, this.GetComponent<PnlAlarmVoiceSet> ());
		}
		
		public void SetAlarm(PnlAlarmControl alarm)
		{
				Alarm = alarm;
		}
		
		public void SetVoice(string nowtext,string _sound = null, float _time = 0)
		{
				NowVoiceText.text = nowtext;
				
				NowVoiceText.transform.parent.GetComponent<UIScrollView> ().ResetPosition ();
				
				// Text at least as wide as its clipping panel scrolls left by the overflow; e.g. a
				// 450-wide label in a 300-wide panel moves from x to x-150 over 450/150 = 3
				// seconds, the division truncating since width is an int.
				if (NowVoiceText.width >= NowVoiceText.transform.parent.GetComponent<UIPanel> ().width) {
						if (tween != null) {
								// The label's own tween is rewound first so its unscrolled
								// position is read as the new start.
								tween.ResetToBeginning();
						}
						tween = NowVoiceText.GetComponent<TweenPosition>();
						
						tween.from = NowVoiceText.transform.localPosition;

						Vector3 end = new Vector3 ((NowVoiceText.transform.parent.GetComponent<UIPanel> ().width - NowVoiceText.width), 0, 0);
						
						end.x += NowVoiceText.transform.localPosition.x;
						
						tween.to = end;

						tween.duration = NowVoiceText.width / 150;
						
						tween.enabled = true;
						
						tween.ResetToBeginning();
				} else if (NowVoiceText.width < NowVoiceText.transform.parent.GetComponent<UIPanel> ().width && tween != null) {
						tween.ResetToBeginning();
						tween.enabled = false;
						tween = null;
				}
				
				sound = _sound;
				
				Time = _time;
				
				// Setting a voice starts playback right away.
				OnClickPlay ();
		}
		
		public void ChengeVoiceList(int _target,bool first = true)
		{
				List<GameObject> item = new List<GameObject> ();

				// With first true (the default), picking the already selected character changes
				// nothing.
				if (_target == Alarm.SelectChera && first) {
					return;
				}
				foreach (Transform child in VoiceListItemParent.transform) {
						Destroy (child.gameObject);
				}

				// Target 0 lists all 12 slots, 1 to 4 the matching bucket, and any other value
				// leaves the list empty while still being saved as the selection.
				switch (_target) {
					case 0:
						for (int i = 0; i < 12; i++) {
							InstantiateVoiceItem(Voice[Alarm.setType,i],item);
						}
						break;
					case 1:
						for (int i = 0; i < set1.Count; i++) {
								InstantiateVoiceItem (set1 [i], item);
						}
						break;
					case 2:
						for (int i = 0; i < set2.Count; i++) {
								InstantiateVoiceItem (set2 [i], item);
						}
						break;
					case 3:
						for (int i = 0; i < set3.Count; i++) {
								InstantiateVoiceItem (set3 [i], item);
						}
						break;
					case 4:
						for (int i = 0; i < set4.Count; i++) {
								InstantiateVoiceItem (set4 [i], item);
						}
						break;
				}
				
				VoiceListItemParent.GetComponent<UIGrid> ().Reposition ();
				
				ScrollView.ResetPosition ();
				
				Alarm.SelectChera = _target;
				
				Alarm.AlarmSaveSelectChera ();
				
				SetCharacterName ();
				
				SetVoiceSetName ();
				
				NowVoiceText.text = string.Empty;
				
				List<Vector3> transforms = new List<Vector3> ();
				
				// Each item is shifted 600 right and hidden, and that shifted position is recorded
				// for TweenDelay.
				for (int i = 0; i < item.Count; i++) {
						Debug.Log(item[i].transform.localPosition);
						item [i].transform.localPosition += new Vector3 (600, 0, 0);
						item [i].SetActive (false);
						Debug.Log(item[i].transform.localPosition);
						transforms.Add (item [i].transform.localPosition);
				}
				
				StartCoroutine (TweenDelay (item,transforms));
				
				
		}
		
		private IEnumerator TweenDelay(List<GameObject>_item,List<Vector3> t)
		{
				// t[i] pairs with _item[i]; each item appears 0.1 s after the previous one and
				// slides 600 left back to its grid spot.
				for (int i = 0; i < _item.Count; i++) {
						_item [i].SetActive (true);
						TweenPosition tp = _item [i].GetComponent<TweenPosition> ();
						tp.from = t [i];
						tp.to = t [i] + new Vector3 (-600, 0, 0);
						tp.enabled = true;
						tp.ResetToBeginning ();
						yield return new WaitForSeconds(0.1f);
				}
		}

		public void SetVoiceObject(GameObject _obj)
		{
				// The previous item's sprite is reset before the new item is stored, so only the
				// latest keeps its selected look.
				if (VoiceItem != null && VoiceItem.GetComponent<VoiceListItem>() != null) {
						VoiceItem.GetComponent<VoiceListItem> ().ResetSprite ();
				}
				VoiceItem = _obj;
		}

		private void TextTweenStop()
		{
				NowVoiceText.GetComponent<TweenPosition> ().enabled = false;
				NowVoiceText.transform.parent.GetComponent<UIScrollView> ().ResetPosition ();
		}

		public void OnApplicationPause(bool pauseStatus)
		{
				// On pause, BGM volume is restored, playback is cancelled and the notifier
				// stopped; the Play and Stop buttons are left unchanged.
				if(pauseStatus){
						Alarm.sm.bgmSrc.volume = Sound.bgmVol;
			
						if(cor != null){
								StopCoroutine(cor);
								cor = null;
						}
						Alarm.localNotify.stop();
				}
		}

		public void OnFinishedTweenText()
		{
			// Each time the scroll tween ends, Delay waits one second and replays it, looping the
			// text until SetVoice clears tween.
			if (tween != null) {
				StartCoroutine ("Delay");
			}
		}

		private IEnumerator Delay()
		{
				yield return new WaitForSeconds (1);
				tween.enabled = true;
				tween.ResetToBeginning ();
		}
}
