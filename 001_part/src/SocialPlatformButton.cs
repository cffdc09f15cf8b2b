/*
 * Gives the button one fixed controller icon and follows the user's social platform state. It
 * disables the button while the state is INIT; on click it starts sign-in after CANCEL or opens
 * achievements once logged in. Because the class runs in edit mode, Awake sets the sprites in the
 * editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SocialPlatformButton : MonoBehaviour 
{
	[SerializeField]
	private UIButton btnSocialPlatform = null;
	[SerializeField]
	private UISprite sprSocialPlatform = null;

	void Awake(){
		// All four button states share one sprite, so the icon does not change on press or hover.
		if(null != sprSocialPlatform){
			sprSocialPlatform.spriteName = "games_controller_128";
			btnSocialPlatform.normalSprite = sprSocialPlatform.spriteName;
			btnSocialPlatform.pressedSprite = sprSocialPlatform.spriteName;
			btnSocialPlatform.hoverSprite = sprSocialPlatform.spriteName;
			btnSocialPlatform.disabledSprite = sprSocialPlatform.spriteName;
		}
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Update also runs in the editor, so this guard keeps UserConfig from being read there.
		// While the state is INIT the button is forced disabled every frame; other states leave it
		// unchanged.
		if(Application.isPlaying){
			switch(UserConfig.GetSocialPlatform()){
			case SOCIAL_PLATFORM.INIT:
				btnSocialPlatform.SetState(UIButtonColor.State.Disabled, false);
				break;
			case SOCIAL_PLATFORM.CANCEL:
				break;
			case SOCIAL_PLATFORM.LOGGEDIN:
				break;
			}
		}
	}

	public void OnClickSocial(){
		switch(UserConfig.GetSocialPlatform()){
		case SOCIAL_PLATFORM.INIT:
			break;
		case SOCIAL_PLATFORM.CANCEL:
			SocialPlatform.Auth();
			break;
		case SOCIAL_PLATFORM.LOGGEDIN:
			SocialPlatform.ShowAchievementsUI();
			break;
		}
	}
}
