/*
 * Runs an on-screen text field that edits text on behalf of a web page. Init fills and focuses the
 * field, and its change and submit events send the value back to the web view as JavaScript calls.
 * The setup is deferred to a coroutine that waits until the object has a parent, because the
 * widget is anchored to that parent. After a submit, the field's container is hidden.
 */
using UnityEngine;
using System.Collections;

public class AndroidInputEditor: MonoBehaviour {
	[SerializeField]
	private UIInput input = null;
	[SerializeField]
	private BoxCollider collider = null;
	[SerializeField]
	public UIWidget widget = null;
	
	private MainWebView mainWebView = null;

	private void Awake(){	
		// The web view under the "Singleton" object is looked up once here; OnSubmit and OnChange
		// rely on it.
		mainWebView = GameObject.Find("Singleton").GetComponentInChildren<MainWebView>();
	}

	private IEnumerator _Init(string text){
		// Waits frame by frame, with no limit, until the object has been parented.
		while(transform.parent == null){
			yield return null;
		}
		Debug.Log("_Init:" + text);
		
		// Anchor
		widget.SetAnchor(transform.parent);
		widget.topAnchor.SetVertical(null, 0.0f);
		widget.bottomAnchor.SetVertical(null, -10.0f);

		// Activates the input's parent object, which is the same object that End hides.
		input.transform.parent.gameObject.SetActive(true);
		input.value = text;
		input.isSelected = true;
	}

	public void Init(string text){
		Debug.Log("Init:" + text);
		StartCoroutine(_Init(text));
	}

	public void End(){
		Debug.Log("End:");
		input.transform.parent.gameObject.SetActive(false);
	}

	public void OnSubmit(){
		Debug.Log("OnSubmit:" + input.value);
		
		// The value is escaped first because it is placed inside a single-quoted JS string
		// literal.
		mainWebView.EvaluateJS("Util.unityInputCallback('submit', '" + EscapeJS(input.value) + "')");
        
        End();
	}
	
	public void OnChange(){
		Debug.Log("OnChange:" + input.value);
		
		mainWebView.EvaluateJS("Util.unityInputCallback('change', '" + EscapeJS(input.value) + "')");
	}

	// JSの文字列リテラル用にエスケープする
	private static string EscapeJS(string value){
		if(value == null){
			return value;
		}
		// Backslashes are doubled first so the backslashes added for quotes and line breaks are
		// not doubled again; for example, a'b becomes a\'b. A null value is returned as null,
		// which concatenates as an empty literal.
		return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
	}
}
