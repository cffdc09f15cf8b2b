/*
 * Hides itself in non-debug builds, then sets up its slide tween to run from the current local
 * position to one widget width further right, and rewinds it.
 */
using UnityEngine;

public class DebugMenuButton : MonoBehaviour {
    [SerializeField] TweenPosition tweenPos;
    [SerializeField] UIWidget widget;
    private void Awake()
    {
        this.gameObject.SetActive(UnityEngine.Debug.isDebugBuild);
        tweenPos.from = this.transform.localPosition;
        tweenPos.to = new Vector3(this.transform.localPosition.x + widget.width, this.transform.localPosition.y, this.transform.localPosition.z);
        tweenPos.ResetToBeginning();
    }
    // Use this for initialization
    void Start () {		
	}
	
	// Update is called once per frame
	void Update () {	
	}
}
