/*
 * Shows two reward items, each with an icon, name and count in a shared text colour, plus a rank
 * icon for the level. Every item array passed in must hold at least two entries.
 */
using UnityEngine;

public class WgtRewardItemInfo : MonoBehaviour {
	[SerializeField] private UISprite sprLevelIcon;
	[SerializeField] private UILabel[] lblItmeName = new UILabel[2];
	[SerializeField] private UILabel[] lblItmeNum  = new UILabel[2];
	[SerializeField] private UITexture[] texItemIcon = new UITexture[2];

	// 初期化
	public void Init(	Texture[]	asset_texture,
						string[]	item_name,
						string[]	item_num,
						int			level_id,
						int			item_get_id,
						Color		textColor){
		for (int i = 0; i < 2; i++) {
			texItemIcon[i].mainTexture = asset_texture[i];
			lblItmeName[i].text = item_name[i];
			lblItmeName[i].color = textColor;
			lblItmeNum[i].text = item_num[i];
			lblItmeNum[i].color = textColor;
		}

		// level_id 0 to 3 maps to S, A, B and C. An item_get_id of 1 picks the _01 sprite set and
		// anything else picks _02; other level values leave the sprite unchanged.
		if(item_get_id == 1){
			if(level_id == 0){
				sprLevelIcon.spriteName = "level_S_01";
			}else if(level_id == 1){
				sprLevelIcon.spriteName = "level_A_01";
			}else if(level_id == 2){
				sprLevelIcon.spriteName = "level_B_01";
			}else if(level_id == 3){
				sprLevelIcon.spriteName = "level_C_01";
			}
		}else{
			if(level_id == 0){
				sprLevelIcon.spriteName = "level_S_02";
			}else if(level_id == 1){
				sprLevelIcon.spriteName = "level_A_02";
			}else if(level_id == 2){
				sprLevelIcon.spriteName = "level_B_02";
			}else if(level_id == 3){
				sprLevelIcon.spriteName = "level_C_02";
			}
		}
	}
}
