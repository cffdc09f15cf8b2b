/*
 * Keeps icons near the visible part of an NGUI scroll panel interactive. Child transforms are
 * cached in position order, and WrapContent turns each child's BoxCollider and UIDragScrollView on
 * or off by its vertical distance from the clipped view. It runs at start, after each AddChild and
 * on every clip move, never moves a child, and leaves a pressed child's state alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class IconSort : MonoBehaviour
{
		public int itemSize = 100;
		public bool cullContent = true;
		
		private Transform mTrans;
		
		private UIPanel mPanel;
		
		private UIScrollView mScroll;
		
		private bool mHorizontal;
		
		private bool mFirstTime = true;

		public int minIndex = 4,maxIndex;

		private bool permit;
		public bool Permit{
				set{permit = value;}
		}

		private List<Transform> mChildren = new List<Transform>();

        public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);
        public OnInitializeItem onInitializeItem;

        /// <summary>
        /// SortBasedOnScrollMovement comes first because it caches mTrans and mPanel, which
        /// WrapContent reads; OnMove is then hooked so scrolling re-runs WrapContent.
        /// </summary>
        protected virtual void Start()
		{
            SortBasedOnScrollMovement();
			WrapContent ();

			if (mScroll != null) mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
			mFirstTime = false;
		}
		
		public void ChildClear()
		{
				mChildren.Clear ();
		}
		/// <summary>
		/// Needs mPanel and mTrans already cached; the child is appended unsorted.
		/// </summary>
		public void AddChild(Transform chlid)
		{
				mChildren.Add(chlid);
				WrapContent ();
		}
        protected virtual void OnMove(UIPanel panel) { WrapContent(); }
        /// <summary>
        /// Rebuilds mChildren from the direct children in NGUI grid order on the scroll axis, and
        /// leaves it unchanged when caching fails.
        /// </summary>
        public void SortBasedOnScrollMovement()
		{
						if (!CacheScrollView()) return;
						// Cache all children and place them in order
						mChildren.Clear();
						for (int i = 0; i < mTrans.childCount; ++i) mChildren.Add(mTrans.GetChild(i));

						if (mHorizontal) mChildren.Sort(UIGrid.SortHorizontal);
						else mChildren.Sort(UIGrid.SortVertical);
		}
		
		private void OnDestroy()
		{
			mChildren.Clear ();
		}
		/// <summary>
		/// Returns false when the parent panel has no UIScrollView or it scrolls neither
		/// horizontally nor vertically; mTrans and mPanel are set either way.
		/// </summary>
		protected bool CacheScrollView()
		{
				mTrans = transform;
				mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
				mScroll =  mPanel.GetComponent<UIScrollView>();
				
				if (mScroll == null) return false;
				if (mScroll.movement == UIScrollView.Movement.Horizontal)
					mHorizontal = true;
				else if (mScroll.movement == UIScrollView.Movement.Vertical)
					mHorizontal = false;
				else return false;
				return true;
		}

		private void ResetChildPositions()
		{
				for (int i = 0, imax = mChildren.Count; i < imax; ++i)
				{
						Transform t = mChildren[i];
						t.localPosition = mHorizontal ?
								new Vector3(i * itemSize, 0f, 0f) :
								new Vector3(0f, -i * itemSize, 0f);
				}
		}
		
		public void WrapContent()
	    {
			float extents = itemSize * mChildren.Count * 0.5f;
			// Corners are moved into this object's local space to match child localPositions;
			// corners[0] is bottom-left and corners[2] top-right.
			Vector3[] corners = mPanel.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
					Vector3 v = corners[j];
					v = mTrans.InverseTransformPoint(v);
					corners[j] = v;
			}

			Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			bool allWithinRange = true;
			float ext2 = extents * 2f;
			// The active band reaches one item past each edge: with itemSize 100 and local corner
			// y of -300 and 300, min is -400 and max 400.
			float min = corners[0].y - itemSize;
			float max = corners[2].y + itemSize;
			
			for (int i = 0, imax = mChildren.Count; i < imax; ++i)
			{
						Transform t = mChildren[i];
						float distance = t.localPosition.y - center.y;
						
						if (distance < -extents)
						{
								Vector3 pos = t.localPosition;
								pos.y += ext2;
								distance = pos.y - center.y;
								int index = Mathf.RoundToInt (pos.y / itemSize);
						}
						else if (distance > extents)
						{
								Vector3 pos = t.localPosition;
								distance = pos.y - center.y;
								int index = Mathf.RoundToInt (pos.y / itemSize);
						}

						if (cullContent){
							// Adding clipOffset.y minus this object's y makes distance follow
							// scrolling; a result outside (min, max) disables the collider and
							// drag.
							distance += mPanel.clipOffset.y - mTrans.localPosition.y;
						if (!UICamera.IsPressed (t.gameObject)) {
							if (distance > min && distance < max) {
								t.GetComponent<BoxCollider> ().enabled = true;
								t.GetComponent<UIDragScrollView>().enabled = true;
							} else {
								t.GetComponent<BoxCollider> ().enabled = false;
								t.GetComponent<UIDragScrollView>().enabled = false;
							}
						}
						}
            }
	    }
}
