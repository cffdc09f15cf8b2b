/// <summary>
/// Plain field holder describing one reward item; every field starts as null or zero.
/// </summary>
public class FirstRewardItemData
{
	public string item_name = null;
	public string item_asset_name = null;
	public string item_desc = null;
	public int item_num = 0;
	public int item_get = 0;
}
