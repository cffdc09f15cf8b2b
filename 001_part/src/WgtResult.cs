/*
 * Builds the quiz result list. Five row objects are cloned from a template on first use and
 * stacked under this object. SetResult hides all five, then fills and shows one row per question
 * in pnlCtrl.resultList, up to pnlCtrl.quizMax.
 */
using UnityEngine;

public class WgtResult : MonoBehaviour
{
	#region PROPERTY

	[SerializeField]
	private	PnlQuizControl	pnlCtrl;
	[SerializeField]
	private	GameObject		wgtResultParts;

	private GameObject[]	objRsltParts;

	#endregion

	#region MonoBehaviour

	private void Start ()
	{

	}


	private void Update ()
	{

	}
	#endregion
	private void InstantiatePartsObject ()
	{
		// Rows are created only once; later calls reuse the same five objects.
		if (this.objRsltParts == null)
		{
			int iObjCnt;

			iObjCnt = 5;

			this.objRsltParts = new GameObject[iObjCnt];

			for (int i = 0; i < iObjCnt; ++i)
			{
				this.objRsltParts [i] = Object.Instantiate (this.wgtResultParts) as GameObject;
				this.objRsltParts [i].transform.parent	= this.transform;
				this.objRsltParts [i].transform.localScale	= Vector3.one;
				// Rows sit 80 units apart going down: i = 0 at y 20, i = 4 at y -300.
				this.objRsltParts [i].transform.localPosition = new Vector3 (-20, 20 -  (80 * i), 1);
				this.objRsltParts [i].SetActive (false);
			}
		}
	}

	public void SetResult ()
	{
		WgtRsltParts	parts;
		int				num;

		this.InstantiatePartsObject ();

		// Hiding all rows first keeps rows from a longer earlier result from staying visible.
		for (int i = 0; i < 5; ++i)
		{
			this.objRsltParts [i].SetActive (false);
		}

		num	= this.pnlCtrl.quizMax;

		// quizMax must be at most 5, the row count, and resultList must hold at least quizMax
		// entries, or the indexing here goes out of range.
		for (int i = 0; i < num; ++i)
		{
			parts = this.objRsltParts [i].GetComponent <WgtRsltParts> () as WgtRsltParts;

			parts.setTextN ((i + 1), this.pnlCtrl.resultList [i]);

			this.objRsltParts [i].SetActive (true);
			
		}
	}
}
