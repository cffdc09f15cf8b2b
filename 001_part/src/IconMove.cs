/*
 * Sets up one album card icon: Init shows the voice marker when the card has voice entries, loads
 * its texture only when is_get is 1, and picks the marker sprite by char_id. A click asks
 * PnlAlbum's PnlAlbumControl to open the card's detail, but only for cards whose is_get was 1 at
 * Init. OnDestroy unloads the texture.
 */
using UnityEngine;

public class IconMove : MonoBehaviour {
		[SerializeField]
		private GameObject Voice;
		private GameObject Album;
		private Coroutine cor;
		private int flag;
		private AlbumCardData cardData;
		private string[] voice = new string[]{"speaker_ss_01","speaker_ss_02","speaker_ss_03","speaker_ss_04","speaker_ss_05"};
		private int num = 1;

		public void Init(AlbumCardData card)
		{
				cardData = card;
				
				if(cardData.VoiceData.Count != 0){
						Voice.SetActive(true);
				}
				
				if (cardData.is_get == num) {
						SetTextur ();
				}
				
				cardFrame ();
				
				Album = GameObject.Find ("PnlAlbum");
				
				flag = cardData.is_get;
		}
		
		private void SetTextur()
		{
				GetComponent<UITexture> ().enabled = true;
				
				GetComponent<UITexture> ().mainTexture = DownLoadManager.self.GetTexture (cardData.asset_name, DownLoadManager.SIZE.M, 0);
		}
		
		public void InitTextur(){
				GetComponent<UITexture>().enabled = false;
				Voice.SetActive (false);
		}
		
		private void OnDestroy()
		{
				Resources.UnloadAsset(GetComponent<UITexture>().mainTexture);
				GetComponent<UITexture>().mainTexture = null;
				Destroy(GetComponent<UITexture>());
		}

		private void cardFrame()
		{
				// char_id indexes the five sprite names, so it must be 0 to 4.
				Voice.GetComponent<UISprite> ().spriteName = voice [cardData.char_id];
		}
		
		public void OnClickIcon()
		{
				if (flag == num) {
						Album.GetComponent<PnlAlbumControl> ().DitileInstantiate (cardData);
				}
		}
}
