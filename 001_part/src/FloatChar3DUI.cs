/*
 * Shows a sprite after a delay. Awake hides it. The Life coroutine, started in Start, places the
 * object at basePos, turns it 90° about Y, waits Delay seconds and then enables the sprite.
 * basePos and Delay must be set before Start runs.
 */
using UnityEngine;
using System.Collections;

public class FloatChar3DUI : MonoBehaviour
{
	[SerializeField]
	SpriteRenderer mysprite;

	float delay;

	public float Delay
	{
		set
		{
			this.delay = value;
		}
	}

	public Vector3 basePos;

	void Awake()
	{
		mysprite.enabled = false;
	}

	void Start()
	{
		StartCoroutine("Life");
	}

	IEnumerator Life()
	{
        transform.position = basePos;
		transform.localRotation = Quaternion.Euler( Vector3.up * 90.0f );
		yield return new WaitForSeconds (delay);
		mysprite.enabled = true;
		
		float delta = 0f;
		while (true) {
			yield return null;
			delta += Time.deltaTime;
		}
	}
}
