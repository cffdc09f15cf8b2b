/*
 * Holds a character's transforms and textures for subclasses such as CenterChar3D; SetChar fills
 * them from a prefab.
 */
using UnityEngine;

public class CharBase : MonoBehaviour {
	
	[SerializeField]
	protected GameObject		loadObject;				// ロードオブジェクト
	[SerializeField]
	protected RhythmCharTextures	scr_tex;
	[SerializeField]
	protected Texture[]			loadtexBody;			// ロードテクスチャ(体)
	[SerializeField]
	protected Texture[]			loadtexFace;			// ロードテクスチャ(顔)
	[SerializeField]
	protected Transform[]		loadTransBody		= new Transform[ 2 ];
	[SerializeField]
	protected Transform[]		loadTransFace		= new Transform[ 2 ];
	
	public void SetChar( GameObject obj_ ){
		loadObject			= obj_;
		// Works on a fresh copy of the prefab, whose RhythmCharTextures component supplies the
		// body and face texture arrays.
		loadObject			= Instantiate( loadObject ) as GameObject;
		scr_tex				= loadObject.GetComponent< RhythmCharTextures >();
		int i				= 0;
		// Children are split by order: the first two go to loadTransBody and every later one to
		// loadTransFace, indexed by i modulo the body array length. With length 2, children 2 and
		// 3 become face slots 0 and 1.
		foreach( Transform tmp in loadObject.transform ){
			int j	= i % loadTransBody.Length;
			if( i < 2 ){
				loadTransBody[ j ]	= tmp;
			} else {
				loadTransFace[ j ]	= tmp;
			}
			i++;
		}
		loadtexBody			= scr_tex.body;
		loadtexFace			= scr_tex.face;
		// The copy is hidden, and callers use only its transforms and textures.
		loadObject.SetActive( false );
	}
}
