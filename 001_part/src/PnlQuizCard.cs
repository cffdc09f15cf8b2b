/*
 * Declares a component whose Start and Update methods are both empty, adding no behaviour.
 */
using UnityEngine;

public class PnlQuizCard : MonoBehaviour
{
	// 初期化
	void Start ()
	{
	}

	// 更新
	void Update ()
	{
	}
}
