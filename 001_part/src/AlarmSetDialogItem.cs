/*
 * One AlarmSetDialog row: on click it clears all row markers, shows its own and reports the index
 * parsed from its numeric GameObject name.
 */
using UnityEngine;

public class AlarmSetDialogItem : MonoBehaviour {

	[SerializeField]
	private GameObject Check;
	[SerializeField]
	private UILabel ItemName;
	
	private AlarmSetDialog ASD;

	public void Init(string _itemname, AlarmSetDialog _asd){

		ItemName.text = _itemname;

		this.ASD = _asd;
		
		ASD.SetCheck(Check);
	}

	public void CheckActive(){

		Check.SetActive (true);
	}

	public void OnClickItem(){

		ASD.ResetCheck ();

		Check.SetActive(true);
		
		ASD.SetType = int.Parse (name);
		Debug.Log (int.Parse (name));
	}
}
