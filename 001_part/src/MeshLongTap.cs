/*
 * Builds and animates the ribbon mesh drawn along a long-press note. Start creates the mesh, and
 * Init supplies the tap point, base height and tail note; both must run before the first
 * CreateMesh. Each CreateMesh appends a note position, and once two positions exist MeshSetting
 * rebuilds vertices, UVs and triangles from scratch, two vertices per position, newest first.
 * ContractionMesh drops the oldest position and rebuilds, while Update scrolls the texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshLongTap : MonoBehaviour
{
	private Mesh mesh;

	private Vector3[] newVertices;
	private Vector2[] newUV;
	private int[] newTriangles;

	[SerializeField]
	private Texture[] meshTex = new Texture[4];

	private int vertexNum;
	private int triangleNum;

	private List<Vector3> vertexList = new List<Vector3>();
	private int notes_cnt;
	private float sizeRaito = 1.0f;
	private float meshSize = 0.2f;

	private float totalTime;
	private float createTime;

	private int tapPoint;
	private float defaultHeight;

	private GameObject tailNotesObj;

	private Vector2 texOffset;

	//-------------------
	// 初期化
	//-------------------
	void Start ()
	{
		mesh = new Mesh ();
		GetComponent<MeshFilter> ().sharedMesh = mesh;
		GetComponent<MeshFilter> ().sharedMesh.name = "LongTapMesh";
		texOffset = Vector2.zero;
	}

	public void Init(float beat, int tap_point, float default_size, GameObject tail_Notes)
	{
		tapPoint = tap_point;
		defaultHeight = default_size;
		tailNotesObj = tail_Notes;
	}
	//-------------------
	// 動作
	//-------------------
	void Update ()
	{
		//----
		// テクスチャをスクロールさせる
		//----
		Material mat		= GetComponent<Renderer> ().material;
		mat.SetTextureOffset ("_MainTex", texOffset);
		// The offset moves 0.04 per frame rather than per second and wraps after passing 1, about
		// 26 frames per loop.
		texOffset += new Vector2 (0.04f, 0.0f);
		if (texOffset.x > 1.0f) {
			texOffset = new Vector2 (0, 0);
		}

	}

	//-------------------
	// メッシュを作成する
	//-------------------
	public void CreateMesh (Vector3 NotesPos)
	{
		// vertexNum stays twice vertexList.Count, here and in ContractionMesh. Indices are 3 per
		// vertex beyond the first pair, so 4 vertices give 6 indices, which is one quad.
		vertexNum += 2;
		newVertices = new Vector3[vertexNum];
		newUV = new Vector2[vertexNum];
		triangleNum = 3 * (vertexNum-2);
		newTriangles = new int[triangleNum];

		// The width grows about 0.01 per frame at 60 fps, so the strip thickens from 0.2 to full
		// height in roughly 80 frames.
		meshSize += 0.01f * Time.deltaTime * 60.0f;

		if (meshSize > 1.0f) {
			meshSize = 1.0f;
		}
		vertexList.Add (NotesPos);

		if (vertexNum >= 4) {
			MeshSetting ();
		}
	}

	private void MeshSetting ()
	{
		float tmpPosX = 0.0f;		// 長押しの終了地点
		float tmpPosY = defaultHeight * meshSize;		// 頂点[Y] = 該当

		int loopCnt = 1;			// 配列新規登録のループ数

		// --------------------------
		// Notesの座標を見ながら使われていないVerticesを求める
		notes_cnt = vertexList.Count - 1;
		// With N positions the half-height drops by height·sizeRaito/N before each pair. Example:
		// height 1, N 4 and sizeRaito 1 give 0.75, 0.5, 0.25 and 0, so the strip tapers to a point
		// at the oldest position.
		float step_	= (tmpPosY * (2.0f / newVertices.Length)) * sizeRaito;
		// --------------------------
		// Verticesの中身を求める
		int i = 0;
		while (i < newVertices.Length) {
			tmpPosX				= vertexList [notes_cnt].x;
			
			tmpPosY				-= step_;
			// Pairs alternate between (+y, −y) and (−y, +y). The UV and triangle loops below use
			// the same alternation, so all three must change together.
			if (loopCnt % 2 == 0) {
				newVertices [i]		= new Vector3 (tmpPosX, tmpPosY + vertexList [notes_cnt].y	, 0.0f);
				i++;
				newVertices [i]		= new Vector3 (tmpPosX, -tmpPosY + vertexList [notes_cnt].y	, 0.0f);
				i++;

				// A position whose x is below the tail note's local x is moved onto the tail
				// instead.
				if(vertexList[notes_cnt].x < tailNotesObj.transform.localPosition.x) {
					// 右側へ伸ばす場合
					newVertices[i-2]	= new Vector3 (tailNotesObj.transform.localPosition.x, tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
					newVertices[i-1]	= new Vector3 (tailNotesObj.transform.localPosition.x, -tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
				}
			} else {
				newVertices [i]		= new Vector3 (tmpPosX, -tmpPosY +  vertexList [notes_cnt].y	, 0.0f);
				i++;
				newVertices [i]		= new Vector3 (tmpPosX, tmpPosY + vertexList [notes_cnt].y	, 0.0f);
				i++;

				if(vertexList[notes_cnt].x < tailNotesObj.transform.localPosition.x) {
					// 右側へ伸ばす場合
					newVertices[i-2]	= new Vector3 (tailNotesObj.transform.localPosition.x, -tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
					newVertices[i-1]	= new Vector3 (tailNotesObj.transform.localPosition.x, tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
				}
			}
			loopCnt++;
			notes_cnt--;
		}
		//新規Notesの場合の演算は上記の範囲外であるため
		if (tailNotesObj) {
			// 登録したいのは末尾から２つ
			if ((loopCnt - 1) % 2 == 0) {
				newVertices [newVertices.Length - 2] = new Vector3 (tailNotesObj.transform.localPosition.x, tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
				newVertices [newVertices.Length - 1] = new Vector3 (tailNotesObj.transform.localPosition.x, -tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
			} else {
				newVertices [newVertices.Length - 2] = new Vector3 (tailNotesObj.transform.localPosition.x, -tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
				newVertices [newVertices.Length - 1] = new Vector3 (tailNotesObj.transform.localPosition.x, tmpPosY + tailNotesObj.transform.localPosition.y, 0.0f);
			}
		}

		// --------------------------
		// UVの中身を求める
		float pos_	= 0.0f;
		int j = 0;
		loopCnt = 1;
		// u starts at 0 and steps down by 1/(N−1), ending at −1 on the oldest pair. v is 1 on the
		// +y vertex and 0 on the −y one.
		float step2_ = 1.0f / ((newUV.Length / 2.0f) - 1.0f);
		while (j < newUV.Length) {
			if (loopCnt % 2 == 0) {
				newUV[j]	= new Vector2(pos_, 1);
				j++;
				newUV[j]	= new Vector2(pos_, 0);
				j++;
			} else {
				newUV[j]	= new Vector2(pos_, 0);
				j++;
				newUV[j]	= new Vector2(pos_, 1);
				j++;
			}
			loopCnt++;

			pos_	-= step2_;

		}

		// --------------------------
		// Trianglesの中身を求める
		loopCnt = 1;
		int k = 0;
		int uvNum_ = 0;
		while (k < newTriangles.Length)
		{
			// Each loop writes one quad between neighbouring pairs. The odd pattern covers
			// vertices 0–3 of a block and the even one 2–5, then the block advances by 4.
			if (loopCnt % 2 == 0) {
				newTriangles[k] = 5 + uvNum_;
				k++;
				newTriangles[k] = 2 + uvNum_;
				k++;
				newTriangles[k] = 3 + uvNum_;
				k++;

				newTriangles[k] = 3 + uvNum_;
				k++;
				newTriangles[k] = 4 + uvNum_;
				k++;
				newTriangles[k] = 5 + uvNum_;
				k++;

				// 終了以降は4ずつ進める
				uvNum_ += 4;

			} else {
				newTriangles[k] = 2 + uvNum_;
				k++;
				newTriangles[k] = 1 + uvNum_;
				k++;
				newTriangles[k] = 0 + uvNum_;
				k++;

				newTriangles[k] = 0 + uvNum_;
				k++;
				newTriangles[k] = 3 + uvNum_;
				k++;
				newTriangles[k] = 2 + uvNum_;
				k++;

			}
			loopCnt++;
		}
		//----
		// 頂点の登録
		//----
		mesh.vertices	= newVertices;
		mesh.uv			= newUV;
		mesh.triangles	= newTriangles;

		mesh.RecalculateNormals();
	}

	/// <summary>
	/// 短くしていく処理
	/// </summary>
	public void ContractionMesh()
	{
		// A lower sizeRaito shrinks the taper step, so at 0 every pair keeps the full half-height.
		sizeRaito -= 0.01f * Time.deltaTime * 60.0f;

		if (sizeRaito < 0.0f) {
			sizeRaito = 0.0f;
		}
		if (2 < vertexNum) {
			vertexList.RemoveAt(0);

			vertexNum -= 2;
			newVertices = new Vector3[vertexNum];
			newUV = new Vector2[vertexNum];
			triangleNum = 3 * (vertexNum - 2);
			newTriangles = new int[triangleNum];
			// Clearing first keeps the old triangles from referencing vertices that no longer
			// exist. If only one position is left, the triangle array is empty and nothing is
			// drawn.
			mesh.Clear ();
			MeshSetting ();	

			
		}
	}
	public int GetTappointID()
	{
		return tapPoint;
	}

	public void SetMeshTexture(int tex_id)
	{
		GetComponent<Renderer> ().material.mainTexture = meshTex [tex_id];
	}
}
