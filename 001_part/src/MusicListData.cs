/// <summary>
/// Plain field holder for one song entry, such as asset names, artist, title, difficulty, level and
/// high score, plus an array of FirstRewardItemData that starts null.
/// </summary>
public class MusicListData
{
	public int music_series_id = 0;
	public string jacket_asset_name = null;
	public string music_asset_name = null;
	public string artist = null;
	public string title = null;
	public int difficulty_id = 0;
	public int difficulty_num = 0;
	public int use_life = 0;
	public int level = 0;
	public int high_score = 0;
	public int open_status = 0;
	public int firstRewardItemDataNum = 0;
	public FirstRewardItemData[] firstRewardItemData = null;
}
