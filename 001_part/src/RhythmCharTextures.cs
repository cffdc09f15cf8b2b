/*
 * A component whose only content is two public texture arrays, body and face.
 */
using UnityEngine;

public class RhythmCharTextures : MonoBehaviour {
	public Texture2D[] body;
	public Texture2D[] face;
}
