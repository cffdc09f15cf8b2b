/*
 * Shows a score as seven digit sprites and two comma sprites. SetResultScore writes each decimal
 * digit as number_s_<digit> and sets the commas once the number has more than three and more than
 * six digits. It then gives leading positions the number_s_10 sprite.
 */
using UnityEngine;

public class WgtScore : MonoBehaviour {
	[SerializeField] private UISprite[] sprScore = new UISprite[7];
	[SerializeField] private UISprite[] sprComma = new UISprite[2];

	void Start () {
	}

	public void SetResultScore(int updateScore) {
		// Index 0 is the millions digit and each later index the next lower digit; each chain of %
		// reduces to a final %10. For example, 1234567 gives 1,2,3,4,5,6,7.
		sprScore[0].spriteName = "number_s_"+(updateScore/1000000).ToString();
		sprScore[1].spriteName = "number_s_"+((updateScore/100000)%10).ToString();
		sprScore[2].spriteName = "number_s_"+(((updateScore/10000)%100)%10).ToString();
		sprScore[3].spriteName = "number_s_"+((((updateScore/1000)%1000)%100)%10).ToString();
		sprScore[4].spriteName = "number_s_"+(((((updateScore/100)%10000)%1000)%100)%10).ToString();
		sprScore[5].spriteName = "number_s_"+((((((updateScore/10)%100000)%10000)%1000)%100)%10).ToString();
		sprScore[6].spriteName = "number_s_"+(((((((updateScore)%1000000)%100000)%10000)%1000)%100)%10).ToString();

		int _tempScoreDigit = updateScore.ToString().Length;
		if(_tempScoreDigit > 3) {
			sprComma[1].spriteName = "comma";
		}
		if(_tempScoreDigit > 6) {
			sprComma[0].spriteName = "comma";
		}
		// For example, 45000 has 5 digits, so positions 0 and 1 get number_s_10 and only
		// sprComma[1] is set.
		int digit = 7 - _tempScoreDigit;
		if(digit != 0) {
			while(digit > 0) {
				digit--;
				sprScore[digit].spriteName = "number_s_10";
			}
		}
	}
}
