/*
 * Holds one shared flag, reached through the static instance set in Awake, that callers set and
 * read.
 */
using UnityEngine;


public class   BtnManager:  MonoBehaviour {
	public static BtnManager    self;
	private bool   UsedBtn;

	void Awake()
	{
		self = this;
		UsedBtn = false;
	}

	// Use this for initialization
	void Start () {
	
	}

	public void SetUsedBtn(bool used) {
		UsedBtn = used;
	}
	
	public bool GetUsedBtn() {
		return UsedBtn;
	}
}
