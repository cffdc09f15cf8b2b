/*
 * Album sort and filter dialog: Init takes the selected character index and copies the
 * controller's Display, AsceDesce and IsGet values into local fields, lighting the matching toggle
 * in each button group. The item buttons change only these local copies and their highlights.
 * OnClickOk writes them back, saves, refreshes the optional voice list and the controller's icon
 * pages, then destroys the dialog, while OnClickCancel just destroys it.
 */
using UnityEngine;

public class AlbumDialog : MonoBehaviour
{
		[SerializeField]
		private GameObject GetItem;
		
		[SerializeField]
		private GameObject[] Check = new GameObject[5];
		
		[SerializeField]
		private GameObject[] Disp = new GameObject[2];
		
		[SerializeField]
		private GameObject[] AsceDesce = new GameObject[2];
		
		private PnlAlbumControl Control;
		
		private PnlAlbumVoiceList PAV;

		[SerializeField]
		private GameObject NotVoiceList;
		
		/// <summary>
		/// Local copies edited by the buttons; they reach Control only in OnClickOk.
		/// </summary>
		private int target;
		
		private int display;
		
		private int ascedesce;
		
		private int isget;

		public void Init(int _target,PnlAlbumControl control,PnlAlbumVoiceList _PAV = null)
		{
				target = _target;
				Control = control;
				display = Control.Display;
				ascedesce = Control.AsceDesce;
				isget = Control.IsGet;
				Debug.Log (display);
				Debug.Log (ascedesce);
				PAV = _PAV;
				
				CheckUpdate (target,Check);
				
				CheckUpdate (display,Disp);
				
				CheckUpdate (ascedesce,AsceDesce);
				
				if (isget == 0) {
						GetItem.SetActive (false);
				} else {
						GetItem.SetActive (true);
				}

				// NotVoiceList is hidden only when a voice list panel is passed; otherwise it
				// keeps its prefab state.
				if (PAV != null) {
						NotVoiceList.SetActive (false);
				}
		}
		
		/// <summary>
		/// Leaves exactly one object of the group active; num must be a valid index or the indexer
		/// throws, e.g. num 1 on Disp leaves only Disp[1] shown.
		/// </summary>
		private void CheckUpdate(int num,GameObject[] obj)
		{
				for (int i = 0; i < obj.Length; i++) {
						obj [i].SetActive (false);
				}
				
				obj[num].SetActive (true);
		}
		
		public void OnClickItem00()
		{
				target = 0;
				CheckUpdate (target,Check);
		}
		
		public void OnClickItem01()
		{
				target = 1;
				CheckUpdate (target,Check);
		}
		
		public void OnClickItem02()
		{
				target = 2;
				CheckUpdate (target,Check);
		}
		
		public void OnClickItem03()
		{
				target = 3;
				CheckUpdate (target,Check);
		}
		
		public void OnClickItem04()
		{
				target = 4;
				CheckUpdate (target,Check);
		}
		
		public void OnClickItem05()
		{
				display = 0;
				CheckUpdate (display,Disp);
		}
		
		public void OnClickItem06()
		{
				display = 1;
				CheckUpdate (display,Disp);
		}
		
		public void OnClickItem07()
		{
				ascedesce = 0;
				CheckUpdate (ascedesce,AsceDesce);
		}
		
		public void OnClickItem08()
		{
				ascedesce = 1;
				CheckUpdate (ascedesce,AsceDesce);
		}
		
		/// <summary>
		/// Flips the flag between 0 and 1 together with GetItem's visibility.
		/// </summary>
		public void OnClickItem09()
		{
				if (isget == 0) {
						GetItem.SetActive (true);
						isget = 1;
				} else {
						GetItem.SetActive (false);
						isget = 0;
				}
		}
		
		public void OnClickOk()
		{
				Control.sm.PlaySE (Control.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.OK]], 1f, false);
				// Values go back to the controller before AlbumSave, and before the voice list
				// reads them through PACUpdate.
				Control.SelectChar = target;
				Control.Display = display;
				Control.AsceDesce = ascedesce;
				Control.IsGet = isget;
				Control.AlbumSave ();

				if (PAV != null) {
						PAV.PACUpdate (Control);
						PAV.PageInit();
						PAV.SetPageArrow();
						PAV.ResetText();
						PAV.ResetVoiceItem();
						PAV.ItemSortOrder(Control.SelectChar);
						PAV.SortVoiceInstantiate();
						PAV.OnClickStop();
				}
				
				// npn is set to 1 before the icons are reset, ordered for the chosen character,
				// sorted and paged again.
				Control.npn = 1;
				Control.ResetIcon ();
				Control.IconSortOrder(Control.SelectChar);		
				Control.SortIcon (target);
				Control.PageInit ();
				Control.SetPageArrow ();
				
				Destroy (this.gameObject);
		}
		
		public void OnClickCancel()
		{
				Control.sm.PlaySE (Control.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.CANCEL]], 1f, false);
				Destroy (this.gameObject);
		}
}
