/*
 * A debug helper. It serialises the note list handed over through SetSaveNoteData to
 * MusicData.json under Resources/JsonData with LitJson when OnClickSave runs. The coroutine writes
 * everything at once and then yields a single frame.
 */
using System.IO;
using UnityEngine;
using System.Collections;

public class DebugNotesSave : MonoBehaviour {

	static public DebugNotesSave self = null;

	private bool save = false;
	[SerializeField]
	private UILabel lblSave = null;

	private System.Collections.Generic.List<NotesData> saveNotes;

	void Start()
	{
		self = this;
	}

	public void OnClickSave()
	{
		StartCoroutine("SaveJson");
	}
	
	IEnumerator SaveJson()
	{
		Debug.Log("Unity_File_Open");

		string fileName = "MusicData.json";
		// In the editor Application.dataPath is the project's Assets folder, and FileMode.Create
		// overwrites any existing file.
		string filePath = Application.dataPath + "/Resources/JsonData/" + fileName;
		FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write );
		BinaryWriter writer = new BinaryWriter(fileStream);

		string json = LitJson.JsonMapper.ToJson(saveNotes);
		// Writing the raw UTF-8 bytes keeps BinaryWriter from adding a length prefix, so the file
		// starts with the JSON itself.
		writer.Write(System.Text.Encoding.UTF8.GetBytes(json));
		writer.Close();

		yield return null;
	}

	public void SetSaveNoteData( System.Collections.Generic.List<NotesData> saveNotes_Data )
	{
		this.saveNotes = saveNotes_Data;
	}

	public bool GetSaveActive()
	{
		return save;
	}
}
