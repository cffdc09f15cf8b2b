/*
 * Holds a static reference to the last instance and toggles a screen cover object, which starts
 * hidden.
 */
using UnityEngine;

public class PnlScreenCover : MonoBehaviour {

    public static PnlScreenCover self;

    [SerializeField]
    private GameObject CoverBgObg;

    void Awake()
    {
        self = this;
    }

	void Start ()
    {
        CoverBgObg.SetActive(false);
	}

	public void SetScreenCoverActive(bool active)
    {
        CoverBgObg.SetActive(active);
    }
}
