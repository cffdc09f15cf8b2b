/*
 * Dialog widget for a received item; Init puts the given texture on the item image and the given
 * line of text on the label.
 */
using UnityEngine;

public class WgtDialogGetItem : MonoBehaviour
{
    [SerializeField]
    UILabel lblText;
    [SerializeField]
    UITexture texItem;

    // Use this for initialization
    void Start ()
    {
	}

    //---------------------------------------------
    // 初期化
    //
    // text: セリフ
    //---------------------------------------------
    public void Init(string text, Texture asset_tex)
    {
        texItem.mainTexture = asset_tex;
        lblText.text = text;
    }
}
