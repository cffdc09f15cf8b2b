/*
 * Component that holds a single texture reference on a GameObject.
 */
using UnityEngine;

public class TexHolder : MonoBehaviour {
	public Texture tex;
}
