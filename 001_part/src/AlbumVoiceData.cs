/*
 * Plain data record for one voice entry: ids, flag, message, asset name and play time.
 */
using UnityEngine;

public class AlbumVoiceData {
		public int id;
		public int ID{
				get {return id;}
				set{id = value;}
		}
		public int char_id;
		public int is_get;
		public int target_id;
		public string messeage;
		public string asset_name;
		public float time;
}
