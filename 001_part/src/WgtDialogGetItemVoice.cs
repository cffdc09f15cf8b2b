/*
 * Dialog widget with two labels; Init writes the title to the first label and the text to the
 * second.
 */
using UnityEngine;

public class WgtDialogGetItemVoice : MonoBehaviour
{
    [SerializeField]
    UILabel[] lblText = new UILabel[2];

    //---------------------------------------------
    // 初期化
    //
    // text: セリフ
    //---------------------------------------------
    public void Init(string title, string text)
    {
        lblText[0].text = title;
        lblText[1].text = text ;
    }
}
