/*
 * Finds or creates the single input editor on first use and forwards Init and End to it.
 */
using UnityEngine;

public class AndroidInputMgr : MonoBehaviour {
	private AndroidInputEditor edit = null;

	public void Init(string text){
		if(edit == null){
			// The object is looked up by name first. Otherwise the prefab is instantiated and
			// given that name so later lookups find it.
			var obj = GameObject.Find("AndroidInputEditor");
			if(obj == null){
				GameObject prefab = Resources.Load("Prefabs/AndroidInputEditor") as GameObject;
				GameObject obj2 = Instantiate(prefab) as GameObject;
				obj2.name = "AndroidInputEditor";
				edit = obj2.GetComponentInChildren<AndroidInputEditor>();
			} else {
				edit = obj.GetComponentInChildren<AndroidInputEditor>(true);
			}
		}
		if(edit != null){
			edit.gameObject.SetActive(true);
			edit.Init(text);
		}
	}
	
	public void End(){
		// Requires an earlier Init, because edit is null until then.
		edit.End();
	}
}
