/*
 * Plain data record for one album card: ids, rarity, an is_get flag, voice count, display name,
 * texture asset name and its voice entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlbumCardData {
		public int id;
		public int ID{
				get {return id;}
				set{id = value;}
		}
		public int char_id;
		public int rare_id;
		public int Rare_Id{
				get{return rare_id;}
				set{rare_id = value;}
		}
		public int is_get;
		public int voice_size;
		public string name;
		public string asset_name;
		public List<AlbumVoiceData> VoiceData;

}
