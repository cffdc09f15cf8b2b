/*
 * Builds a scrollable text window at runtime from fixed strings picked by an enum value. SetTex
 * resets the layout state and replaces the scroll content container. It then stacks subtitle,
 * label and button prefabs downward inside that container, each one lowering a shared running y
 * offset. A coroutine then sizes the container's collider to the total height and resets the
 * scroll view. OnClickButton opens the device mail client with a prefilled message, and
 * OnClickClose destroys the container with all its elements and resets the offset so the next
 * SetTex starts from the top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WgtGMenuTextWin : MonoBehaviour {
	/// <summary>
	/// Selects which block of text SetTex builds. NONE, Help_11 and _Max have no case in SetTex, so
	/// passing them adds no elements and leaves the title label as it was.
	/// </summary>
	public enum TexType {
		NONE,
		Help_01,
		Help_02,
		Help_03,
		Help_04,
		Help_05,
		Help_06,
		Help_07,
		Help_08,
		Help_09,
		Help_10,
		Help_11,
		_Max
	};
	private const int ELEMENT_SPACE		= 16;		// 要素間

	/// <summary>
	/// Static handle to the instance, assigned only in Start. It stays null until this component
	/// has been enabled for its first frame.
	/// </summary>
	public static WgtGMenuTextWin self = null;

	[SerializeField] private GameObject 	wgtMenuTextWin;

	[SerializeField] private UIScrollView 	scroll;
	[SerializeField] private GameObject 	dragScroll;

	[SerializeField] private GameObject 	prtWgtSubTitle;
	[SerializeField] private GameObject 	prtLblText;
	[SerializeField] private GameObject 	prtBtnText;

	[SerializeField] private UILabel 		lblTitle;
	[SerializeField] private GameObject 	wgtBg;

	/// <summary>
	/// Current content container under the scroll view; every stacked element is parented to it, so
	/// destroying it removes them all at once.
	/// </summary>
	private GameObject objDragScroll		= null;
	/// <summary>
	/// Local y for the next element. It starts at 0 and only decreases, so after a build its
	/// negated value is the total stacked height, trailing spacing included.
	/// </summary>
	private float	yy						= 0.0f;
	/// <summary>
	/// Number of elements added since the last reset; it is only incremented and cleared here.
	/// </summary>
	private int		cnt						= 0;
	private bool	set_text				= false;



	/// <summary>
	/// Publishing self here rather than in Awake means other code reading it before this object's
	/// first enabled frame sees null.
	/// </summary>
	void Start() {
		Debug.Log("*** WgtGMenuTextWin.Start()");
		self = this;
	}

	void Update() {
		// Re-enables the background every frame while this component runs, so hiding it has
		// lasting effect only once this component also stops updating, as OnClickClose arranges by
		// deactivating the window after hiding the background.
		wgtBg.SetActive (true);
	}

	void OnEnable() {
		Debug.Log("*** WgtGMenuTextWin.OnEnable()");
	}

	/// <summary>
	/// Must run before any _Add call, because those parent their instances to objDragScroll and
	/// read yy.
	/// </summary>
	void _StartText() {
		Debug.Log("*** WgtGMenuTextWin._StartText()");
		_TexInit();
		if(objDragScroll != null) {
			// Unity's Destroy takes effect at the end of the frame, so the old container and its
			// children can linger for that frame next to the new one.
			Destroy(objDragScroll);
		}
		objDragScroll = Instantiate(dragScroll) as GameObject;
		// Parenting under the scroll view's transform puts the container inside the scrolled area.
		// Scale and position are then forced to identity so that element y values are measured
		// from the scroll origin.
		objDragScroll.transform.parent = scroll.transform;
		objDragScroll.transform.localScale = Vector3.one;
		objDragScroll.transform.localPosition = Vector3.zero;
	}

	void _delElement() {
		Debug.Log("*** WgtGMenuTextWin._delElement()");
		if(objDragScroll != null) {
			Destroy(objDragScroll);
			Debug.Log("*** WgtGMenuTextWin._delElement() Destroy");
		}
		// Cleared even when nothing was destroyed, so later code can use the null check to tell
		// that no container exists.
		objDragScroll = null;
	}

	void _TexInit() {
		yy			= 0.0f;
		cnt			= 0;
		set_text	= false;
	}

	/// <summary>
	/// yy is negative after stacking, so -yy is the positive height. Centering at yy/2 makes the
	/// collider span from 0 down to yy. Example: yy = -500 gives height 500 and center -250,
	/// covering local y 0 to -500.
	/// </summary>
	IEnumerator ScrollAdjust() {
		BoxCollider boxCol = objDragScroll.GetComponent<BoxCollider>() as BoxCollider;
		boxCol.size		= new Vector3(540.0f, -yy, 1.0f);
		boxCol.center	= new Vector3(0.0f, yy / 2.0f, 0.0f);
		// The delay runs before ResetPosition, and the coroutine stops if this object is
		// deactivated first, as it is on close, in which case the reset is skipped.
		yield return new WaitForSeconds(0.2f);
		scroll.ResetPosition();
	}

	/// <summary>
	/// Same collider sizing as ScrollAdjust, but it resets the scroll position immediately, without
	/// waiting.
	/// </summary>
	void _ScrollAdjust() {
		BoxCollider boxCol = objDragScroll.GetComponent<BoxCollider>() as BoxCollider;
		boxCol.size		= new Vector3(540.0f, -yy, 1.0f);
		boxCol.center	= new Vector3(0.0f, yy / 2.0f, 0.0f);
		scroll.ResetPosition();
	}

	void _AddText(string text) {
		GameObject obj = Instantiate(prtLblText) as GameObject;
		obj.GetComponent<UILabel>().text = text;
		// Height is read from the label after its text is set, so it reflects that text. It drives
		// both the placement step and the spacing.
		float y = obj.GetComponent<UILabel>().height;
		obj.transform.parent = objDragScroll.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0.0f, yy, 1.0f);
		// Each label lowers the offset by its height plus ELEMENT_SPACE. Example: yy 0 and a label
		// 60 high place the label at 0 and leave yy at -76 for the next element.
		yy -= y + ELEMENT_SPACE;
		cnt++;
	}
	
	void _AddTextB(int id, string text) {
		GameObject obj = Instantiate(prtBtnText) as GameObject;
		obj.GetComponent<UILabel>().text = text;
		float y = obj.GetComponent<UILabel>().height;
		float x = obj.GetComponent<UILabel>().width;
		// The collider is the label's width and its height plus ELEMENT_SPACE, so the tap area
		// also covers the gap below the text.
		obj.GetComponent<BoxCollider>().size = new Vector3(x, y + ELEMENT_SPACE, 1.0f);
		obj.transform.parent = objDragScroll.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0.0f, yy, 1.0f);
		// Only this element kind is explicitly activated after being placed.
		obj.SetActive(true);
		yy -= y + ELEMENT_SPACE;
		cnt++;
	}

	void _AddSubTitle(string text) {
		GameObject obj = Instantiate(prtWgtSubTitle) as GameObject;
		// Looks up a child named "LblTitle" on the prefab instance. If that child is missing, Find
		// returns null and this line throws before the element is positioned.
		obj.transform.Find("LblTitle").GetComponent<UILabel>().text = text;
		
		// Subtitles use a fixed 50-unit height rather than a measured one, so each subtitle lowers
		// yy by 66.
		float y = 50.0f;
		obj.transform.parent = objDragScroll.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0.0f, yy, 1.0f);
		yy -= y + ELEMENT_SPACE;
		cnt++;
	}

	public void SetTex(TexType type) {
		// Called before the rebuild as well as after it, so the view is reset even if the function
		// returns early at the next check.
		scroll.ResetPosition ();

		if(set_text == true) return;
		set_text = true;
		_StartText();

		switch(type) {
		// Each case sets the window title, then appends elements top to bottom in the order shown.
		// Their vertical positions depend only on this call order.
		case TexType.Help_01:
			lblTitle.text = "ニジコレにようこそ！";
			_AddText("カラオケ、クイズ、ルーレットの\n３つのゲームでデイズピースや\nスターを集め、カードをGETしよう！");
			
			_AddSubTitle("カードについて");
			_AddText("カードには、\n白い枠のノーマルカード、\n銀の枠のレアカード、\n金の枠のS（スペシャル）レアカード\nの三種類があるよ。\nレア以上には必ずボイス付き！\n更にSレアは描き下ろし&\nここでしか聞けない限定ボイス！");
			
			_AddSubTitle("デイズピースとは");
			_AddText("ノーマルカードGETに必要なもの。\nゲームを遊ぶと色んな場所でもらえる！\n詳細は「ピースページ」へ！");
			
			_AddSubTitle("スターとは");
			_AddText("ゲーム中でときどきもらえる\nスターは「スター交換所」で\n\tSレアカードと交換できる！？\n※スター交換所は間もなく\n公開予定です。");
			
			_AddSubTitle("虹色ダイヤとは");
			_AddText("３つのゲームを遊ぶために必要だよ。\nログインボーナスでもらえるから、\n毎日ログインしよう！\n画面上部の緑の+ボタンから\n\t購入することもできるよ！\n※未成年の方は、\n必ず保護者の方の許可をもらうか、\n一緒に購入してください。");
			break;

		case TexType.Help_02:
			lblTitle.text = "カラオケ";
			_AddText("みんなと一緒にカラオケリズムゲーム！\n好きな曲を選んでゲームをはじめよう。\nいいスコアをとるほど、\nたくさんアイテムがもらえるよ！\n\t難易度について\n右上のボタンをタップすると、\n曲のむずかしさを、\n\tEASY、NORMAL、HARDから\n選べるよ！\nただし、一つ前のむずかしさで\n「LevelA以上」を達成しないと\n解放されないよ！");
			
			_AddSubTitle("Level");
			_AddText("スコアの評価のこと。\nS~Cまで段階があって、\nSに近いほどいいアイテムをGET！");
			
			_AddSubTitle("スコアの上げ方");
			_AddText("音符がタップポイントに重なったとき、\nタイミングよくタップでスコアアップ！\nサビの間発生するフィーバータイムは\nスコアをぐんとあげられるよ！");
			
			_AddSubTitle("初回報酬と通常報酬");
			_AddText("初回報酬は、はじめてそのLevelに\n到達したときにだけもらえるアイテム。\nこの他に、そのLevelに到達したら\nいつでももらえる通常報酬があるよ！");
			
			_AddSubTitle("ゲームオーバー");
			_AddText("MISSを続けるとだんだん\n虹色のテンションゲージがなくなって、\n赤く点滅・・・そのままほおっておくと\n\tゲームオーバー！\u3000気を付けよう！");
			break;

		case TexType.Help_03:
			lblTitle.text = "ルーレット";
			_AddText("ルーレットをまわしてアイテムゲット！\n内側のリールでとまった数だけ、\n外側のリールのアイテムがもらえるよ！");

			_AddSubTitle("ルーレット");
			_AddText("虹色ダイヤを使ってまわすルーレット！\nデイズピースやスターがGETできる！");

			_AddSubTitle("スペシャルルーレット");
			_AddText("ルーレットをまわしたあとに出てくる\n特別なルーレット！\nレアなアイテムが出やすいかも！？");
			break;
			
		case TexType.Help_04:
			lblTitle.text = "虹色クイズ";
			_AddText("あなたのファン力が試される！？\n虹色デイズにまつわるクイズに挑戦！\n５秒以内に正しい選択肢を選ぼう。\n正解するとデイズピースをGET！");

			_AddSubTitle("全問正解");
			_AddText("全部の問題に正解すると、\n全問正解報酬もＧＥＴできる！\nしかもフルボイスで褒めてもらえるよ♪");
			break;
			
		case TexType.Help_05:
			lblTitle.text = "ピースをはめよう";
			_AddText("毎週ピースページが更新！\nデイズピースをノーマルカードに\nはめよう。\n\t全部はめきるとカードGET！\nさらにノーマルカードコンプで、\nボイス付きレアカードもGET！");

			_AddSubTitle("ゴールドピースとは");
			_AddText("ひとつ使えば、\nカードのうまってない部分を\n全部うめてくれる特別なピースだよ！");
			
			_AddSubTitle("残り時間に注意！");
			_AddText("左上の残り時間に注意！\n残り時間がなくなってしまうと、\nまだ手に入れてないノーマルカードは\nなくなって、次のカードが\n追加されるよ。\nレアカードもGETできないから注意！");
			break;
		
		case TexType.Help_06:
			lblTitle.text = "カレンダー";
			_AddText("カレンダーでは、虹色デイズの色んな\nイベントが一目でわかっちゃう！");
				
			_AddSubTitle("もっと見るでデイズピースGET！");
			_AddText("【未読】になっている項目の\n「もっと見る」を押すとHPに移動！\n\t虹色デイズの詳しい情報もわかって、\nさらにアイテムももらえちゃう！？");

			break;
        //［利用規約］
        case TexType.Help_07:
            // Every paragraph of this text is its own label, with no subtitles, so each one gets
            // its own measured height plus spacing.
            lblTitle.text = "利用規約\t";
            _AddText("第１条\u3000はじめに");
            _AddText("１．お客様（以下、「ユーザー」といいます）が、株式会社サンプルカンパニー（以下、「当社」といいます）が提供するアプリケーション及びそれに付随するサービス（以下、総称して「本サービス」といいます）をご利用いただくにあたり、ユーザーは、本利用規約（以下、「本規約」といいます）に定める以下の事項に同意・承諾の上、本サービスを利用するものとします。");
            _AddText("２．本サービスは13歳以上の方がご利用いただけます。ユーザーが未成年者（20歳未満）等の制限行為能力者である場合には、必ず法定代理人（保護者・親権者等）の同意のもと、本規約への同意・承諾を行った上で本サービスを利用するものとします。");
            _AddText("第２条\u3000利用規約の変更");
            _AddText("１．当社はユーザーに事前告知することなく、本規約を変更することがあります。変更後の規約は本サービスに掲示された時点で効力を生じるものとします。ユーザーが規約の変更後に本サービスを利用された場合は、本サービス利用の新規・継続を問わず、変更後の規約に同意したものとみなします。");
            _AddText("２．本規約の変更内容にご承諾いただけない場合は、ユーザーは本サービスのご利用を中止するものとします。この場合当社は、ユーザーが既に本サービス内において購入、消費した金品の返金、換金、交換、返還等は一切行いません。");
            _AddText("第３条\u3000本サービス提供");
            _AddText("１．ユーザーは、本サービスにおける一部の有料サービス及び有料コンテンツ等（第８条に規定、以下、総称して「有料サービス」といいます）を除き、本サービスを無料で利用できます。ただし、本サービス利用に伴う通信料金（プロバイダ料金等を含む、以下同様）は、ユーザーの負担となります。");
            _AddText("２．当社は、メンテナンス等のために、ユーザーに事前告知することなく、本サービスの一部ないし全部を停止することができるものとします。");
            _AddText("３．当社は、本サービスに中断、停止その他障害が生じないことを保証するものではありません。");
            _AddText("第４条\u3000本サービスの終了");
            _AddText("当社は、ユーザーに告知を行った上で、本サービスの一部ないし全部を中止、または終了することができるものとします。本サービスを終了する場合は、有料サービスを利用するためにユーザーが購入したポイント等（以下、「有料ポイント」といいます）の残高についても当然に失効ないし終了するものとします。");
            _AddText("第５条\u3000ユーザーの責任と義務");
            _AddText("ユーザーは本サービスの利用にあたり、以下の項目に関して責任と義務を負うものとします。");
            _AddText("(1) ユーザーは、自らの責任と負担において本サービスを利用するものとし、当社は本サービスにおけるユーザーの一切の事項について、いかなる責任も負わないものとします。");
            _AddText("(2) ユーザーは本規約を遵守する他、本サービスの利用にあたって当社運営の定めるルールとマナーを遵守するものとします。");
            _AddText("(3) 本サービスを利用するにあたり必要な端末・機器、ソフトウエア、通信手段等はユーザーの責任と負担において準備するものとし、通信料金等についてもユーザーの負担となります。");
            _AddText("(4) ユーザーは本サービスにおいて、個人情報を登録・入力する場合、当該個人情報の正確性に責任を持ち、変更が生じた場合には速やかに本サービス内にて変更手続きを行うものとします。また、登録・入力情報が不正確または虚偽であるためにユーザーに損害が発生しても、当社はいかなる責任も負いません。");
            _AddText("(5) ユーザーは本サービスにおいて当社から発行ないし供与されるアカウント、パスワードおよびその他のユーザー情報（以下、総称して「ユーザー情報」といいます）について、善良なる管理者の注意をもって管理・使用するものとします。");
            _AddText("(6) 前号のユーザー情報は登録者本人のみ利用可能とし、第三者に譲渡・貸与または使用を許可することはできません。");
            _AddText("(7) 他者によるユーザー情報の本規約外利用、盗用、または本サービスの適切な利用を脅かす行為・状況を発見した場合、ユーザーは速やかにその旨を当社に通知するものとします。なお、ユーザーの過失、帰責事由によりユーザー情報が漏えいした場合、当社は一切の責任を負いません。");
            _AddText("(8) ユーザーは本サービスの利用にあたり、著作権、商標等の知的財産権、パブリシティ権、プライバシー権、肖像権に関する法令、その他関連法令を尊守するものとします。");
            _AddText("第６条\u3000ユーザー情報、データの取扱");
            _AddText("１．当社は、本サービスの利用を中止ないし終了したユーザーの本サービス内の、個人情報、ユーザー情報、取得（有料・無料を問わない）コンテンツデータ等（以下、総称して「ユーザーデータ」）といいます）など、一切の情報を引き続き保有する義務はないものとします。");
            _AddText("２．当社は、ユーザーに事前告知することなく、本サービス内のユーザーデータを変更、削除、または移動することができるものとします。また、ユーザーデータの変更、削除、移動について、当社はいかなる責任も負わないものとします。");
            _AddText("３．その他個人情報の取り扱いについては、当社プライバシーポリシーに従うものとします。");
            _AddText("第７条\u3000通知");
            _AddText("１．ユーザーに対して当社からの連絡は、プッシュ通知等本サービス内での通知、ないしユーザー指定のメールアドレスへのｅメールでの通知により行います。なお、ユーザーの指定したメールアドレスの誤り、端末の設定及び設定ミス、通信障害、故障など、いかなる理由によってユーザーが当社からの通知を受け取れなかった場合においても、ユーザーは当社からの通知を受領したものとみなし、そこから派生する損失、遺失利益については当社はいかなる責任も負わないものとします。");
            _AddText("２．当社は、ユーザーが登録したメールアドレスに対して、メールマガジンその他の方法による情報提供(広告を含みます)を行うことができるものとします。ユーザーが情報提供を希望しない場合は、当社所定の方法に従うことにより情報提供を停止することができます。ただし、本サービス運営に必要と当社がみなした情報提供についてはこの限りではありません。");
            _AddText("第８条\u3000有料サービス");
            _AddText("１．当社は、本サービス内において別途有料のサービスを提供する場合があります。");
            _AddText("２．ユーザーが有料サービスを利用するためには、別途当社が指定する方法により本サービス内ないしストアにおいて利用可能な有料ポイントを購入し、同有料ポイントにて本サービス内における有料サービスの提供を受けるものとします。");
            _AddText("３．有料サービスの利用に際しては、ユーザーの利用端末に応じて、ストアや通信事業者、決済会社（以下、総称して「決済事業者」という）、ないし当社が定める方式に従い行っていただく必要があります。本規約の定めに含まれない内容、決済事業者の規約と矛盾する条項に関しては、同決済事業者の規約が本規約に優先するものとします。");
            _AddText("４．有料サービスの利用に際し、ユーザーと決済事業者との間で紛争が生じた場合は、ユーザーの責任においてこれを解決するものとし、当社はいかなる責任も負わないものとします。");
            _AddText("５．有料サービスの利用確定後は、いかなる理由によってもこれら入手ないし消費した金品の返金、換金、交換、返還等を受けることはできません。但し、法令に定める場合を除くものとします。");
            _AddText("第９条\u3000有料サービスの利用制限");
            _AddText("１．当社は、ユーザーの有料サービス利用について上限を設定する場合があります。この場合、ユーザーは当該上限を超えて当該有料サービスの利用をすることができません。");
            _AddText("２．有料サービスの利用にあたっては、本サービス内において明示される有料ポイントを使用する必要があり、当該有料サービスの利用を実行した時点で、有料ポイントが消費されます。");
            _AddText("３．ユーザーが購入した有料ポイントは、当社が特に明示する場合を除いては、本サービスのみにおいて利用できるものとし、他のサービスでの利用はできません。");
            _AddText("４．ユーザーは、購入した有料ポイントを、第三者に譲渡、貸与、質入、担保差入れ等に供することはできません。");
            _AddText("５．当社の判断によりユーザーの利用中止・停止、登録抹消措置がとられた場合、当該措置とともに当該ユーザーが保有する有料ポイントは失効するものとします。");
            _AddText("第１０条\u3000禁止事項");
            _AddText("１．本サービスの利用において、以下に該当する行為を禁止事項と定めこれらを禁止します。なお禁止する基準については、その度合のいかんを問いません。");
            _AddText("(1) 反社会的または公序良俗、その他法令に違反する行為、ないし違反・抵触すると当社が判断する行為");
            _AddText("(2) わいせつ的または暴力的表現、ないし同行為");
            _AddText("(3) 出会いを目的とした表現、ないし同行為");
            _AddText("(4) 他のユーザーに対する迷惑行為、差別行為");
            _AddText("(5) 本サービスを使用しての政治、宗教行為");
            _AddText("(6) 本サービスを使用しての宣伝、営業、商業的行為");
            _AddText("(7) 成りすまし行為");
            _AddText("(8) 本サービス内への不正アクセス、通信妨害、改ざん、消去、情報奪取行為");
            _AddText("(9) 本サービス内のプログラム等の改変、解析、逆コンパイル・アセンブル、リバースエンジニアリング行為");
            _AddText("(10)本サービスにおいて取得した有料サービスを現実世界において、換金、現金化し、またこれを他ユーザーないし第三者に対し勧誘、誘致する行為");
            _AddText("(11) 上記各号に該当する情報や外部サイトのＵＲＬをキャラクター名に定めたり、他ユーザーに知らしめる行為");
            _AddText("(12) その他当社が不適切と判断した行為");
            _AddText("２．当社は､上記に定めた行為がユーザーによってなされたと判断した場合、当社の裁量で当該ユーザーの本サービス利用権、ユーザーデータ（ユーザーが作成したデータを含む）を抹消することがあります。これら措置について当社はユーザーに対して何ら回答義務を負わないものとし、これら措置によってユーザーに損害が生じても､当社はいかなる責任も負わないものとします。");
            _AddText("第１１条\u3000免責事項");
            _AddText("１．当社は､本サービスにおけるユーザーの利用目的､動作保証､利用端末への適合性について一切保証しないものとします。");
            _AddText("２．当社は、本サービスの利用料金、その他名目のいかんを問わず、ユーザーが既に支出した費用等の返金、換金、交換、返還等は一切行いません。");
            _AddText("３．本サービスの内容及び、ユーザーが本サービスを通じて入手した情報等について、その完全性や正確性、有用性等については当社はいかなる責任も負わないものとします。");
            _AddText("４．当社は、本サービスのユーザー間、または、ユーザーと第三者の間て発生したトラブルについては一切関知しないものとし、当該ユーザーの責任と負担において解決するものとします。");
            _AddText("５．本サービスの利用(本規約各規定における変更・追加、終了によるものを含む)によりユーザーに生じた一切の損害については、当社はいかなる責任も負わないものとします。");
            _AddText("第１２条\u3000知的財産権");
            _AddText("本サービスの一部または全部（本サービス利用で生成されたユーザーデータ等を含む）に拘わらず、著作権およびその他一切の知的財産権（商標権・意匠権・特許権・実用新案権・ノウハウが含むが限定されない）は当社もしくは、正当な権利を有する権利者に帰属します。");
            _AddText("第１３条\u3000管轄合意・準拠法");
            _AddText("１．本サービスの利用に関して訴訟の必要が生じた場合には、東京地方裁判所を第一審における専属の管轄裁判所とします。");
            _AddText("２．本規約に関する準拠法は、日本法とします。");
            _AddText("以上");
            _AddText("初版 2016.1.1.");
            break;
        //［プライバシーポリシー］
        case TexType.Help_08:
            // Built the same way as the previous case, one label per paragraph, so the scroll
            // height grows with the paragraph count.
            lblTitle.text = "プライバシーポリシー";
            _AddText("個人情報の保護に関する法律（個人情報保護法）に基づき、株式会社サンプルカンパニー（以下、サンプルカンパニーと呼称）ではお客様の個人情報の取り扱いについて、下記のように規定させていただきます。");
            _AddText("個人情報の利用目的");
            _AddText("1. サンプルカンパニーの全ての事業で取り扱う個人情報について、適切な取得、利用及び提供を行い、特定した利用目的の達成に必要な範囲を超えて個人情報を取り扱うことはありません。利用目的を超えて個人情報を取り扱う場合には、あらかじめお客様の同意を得ます。");
            _AddText("2. 前条の規定は次の4項には適用されないものとします。");
            _AddText("法令に基づく場合");
            _AddText("人の生命、身体または財産の保護のために必要がある場合であって、本人の同意を得ることが困難であるとき。");
            _AddText("公衆衛生の向上または児童の健全な育成の推進のために特に必要がある場合であって、本人の同意を得ることが困難であるとき。");
            _AddText("国の機関もしくは地方公共団体またはその委託を受けた者が法令の定める事務を遂行することに対して協力する必要がある場合であって、本人の同意を得ることにより当該事務の遂行に支障を及ぼすおそれがあるとき。");
            _AddText("第三者提供の制限");
            _AddText("3. お客様の合意がある場合を除き、第三者に依頼主様の個人情報を開示しません。");
            _AddText("4. 前条の規定は次の4項には適用されないものとします。");
            _AddText("法令に基づく場合");
            _AddText("人の生命、身体または財産の保護のために必要がある場合であって、本人の同意を得ることが困難であるとき。");
            _AddText("公衆衛生の向上または児童の健全な育成の推進のために特に必要がある場合であって、本人の同意を得ることが困難であるとき。");
            _AddText("国の機関もしくは地方公共団体またはその委託を受けた者が法令の定める事務を遂行することに対して協力する必要がある場合であって、本人の同意を得ることにより当該事務の遂行に支障を及ぼすおそれがあるとき。");
            _AddText("管\u3000理");
            _AddText("5. お客様の個人情報は、正確かつ最新の状態を確保するよう努め、また個人情報の漏洩、減失、毀損、改ざん等の防止措置を講じます。");
            _AddText("6. 未成年者の個人情報の取り扱いについて");
            _AddText("サンプルカンパニーは、18歳未満の未成年の方の個人情報も、大人と同様の保護・管理を行います。未成年者のご購入につきましては、必要に応じて保護者の同意をいただく事とし、その際には保護者の方の個人情報をお伺いさせていただきます。");
            _AddText("7. 個人情報の変更・訂正について");
            _AddText("メールアドレス等の変更などを希望される場合や、ご登録内容に誤りがあることが判別した場合は、速やかに変更・訂正の対応をいたします。 お客様が個人情報の開示をご希望される場合は、ご本人であることを確認させていただいた上で、お客様の個人情報についてお知らせいたします。（ご本人の確認は、お名前・お電話番号などの照合で確認させていただきます）");
            break;
        //［その他］
        case TexType.Help_09:
            lblTitle.text = "その他";
			// Starts with a subtitle, then one label per field. Each field string ends with a
			// newline, which is counted in the measured label height.
			_AddSubTitle("特定商取引に基づく表示");
			_AddText("■販売事業者名\n\t株式会社サンプルカンパニー\n");
			_AddText("■運営責任者\n山田\u3000太郎\n");
			_AddText("■所在地\n東京都千代田区見本町1－2－3 見本ビル１F\n");
			_AddText("■電話番号\n03－0000－0000\n");
			_AddText("■販売価格\n購入手続きの際、都度表示いたします。\n");
			_AddText("■販売価格以外に発生する料金\n\t通信時に発生するパケット通信料\n");
			_AddText("■お支払い方法\n\t当社が各対象サービス毎に定める利用規約所定の決済手段。\n");
			_AddText("■引き渡し時期\n\tご購入処理完了後、すぐにご利用いただけます。\n");
			_AddText("■返品について\n\tデジタルコンテンツの特性上、購入確定後の返品・交換には応じられません。\n");
			_AddText("■対応機種\n対象のサービスをご利用頂くには、動作対象端末が必要です。\n");
			_AddText("■お問い合わせ先\ninfo@company-office.example\n");
				
			_AddSubTitle("資金決済法に基づく表示");
			_AddText("■発行事業者\n株式会社サンプルカンパニー\n\t東京都千代田区見本町1－2－3 見本ビル１F\n");
			_AddText("■支払可能金額等\n上限はございません。\n");
			_AddText("■有効期限\n有効期限はございません。\nただし下記の場合、未使用残高は全て失効します。\n");
			_AddText("・契約が解除された場合\n・提供サービスが終了する場合\n");
			_AddText("■お問い合わせ先\nお問い合わせは下記メールアドレスまでお願い致します。\ninfo@company-office.example\n");
			_AddText("※土日祝日・夏季休暇・年末年始は休業\n");
			_AddText("■ご利用いただける場所の範囲\n\tサービス（アプリ）を登録、インストールされた端末。\n");
			_AddText("■ご利用上の注意\n原則として、ご購入確定後の返品・交換はいたしません。\n");
			break;
		//［ＦＡＱ］
		case TexType.Help_10:
			lblTitle.text = "ＦＡＱ";
			
			_AddSubTitle("よくあるお問い合わせ");
			_AddText("■通信エラーが発生する場合\n\t電波、通信状況がよくないと\n\tエラーが発生する場合がございます。\nまた、アクセスの集中により、一時的に\n通信しづらくなる場合がございます。");
			_AddText("しばらくお待ちいただき、\n電波、通信状況を再度ご確認の上\nプレイの再開をお願い致します。");
			
			_AddSubTitle("お問い合わせ");
			_AddText("ヘルプ・FAQをご覧いただいた上で、\n解決しない不具合等に関する\nお問い合わせは、下記メールアドレスを\nタップし、記入項目を入力の上\nお送りください。");
			// The only tappable element. Its numeric argument is not read by _AddTextB, and
			// tapping it is expected to reach OnClickButton.
			_AddTextB(1, "support@help-desk.example");
			_AddText("※お客さまの端末の設定により、回答の\nメールが届かないことがございます。");
			_AddText("「support@help-desk.example」");
			_AddText("を受信可能な設定に\nご変更お願い致します。");
			_AddText("お問い合わせ受付時間\n\t13：00～16：00（月～金）\n※祝・夏季休暇・年末年始除く");
			_AddText("※お問い合わせの受付・回答は\nメールでの対応のみとなっております。\n電話等での対応は致しかねます。");
			_AddText("※お問い合わせいただきました\n内容によっては、調査のためご返答が\n遅れる場合がございます。\nまた、受付時間外に頂きました\nお問い合わせに関しましては、\n翌営業日のご返答となります。");
			break;
		}
		// Started by name on this component after all elements are stacked, so the collider size
		// uses the final yy. The cases without content leave yy at 0 and give the collider zero
		// height.
		StartCoroutine("ScrollAdjust");
	}

	void sendMail() {
		string recipient		= "support@help-desk.example";
		string subject			= "虹色☆コレクションお問い合わせ";
		// The user id comes from WgtGMenu.self, so that instance must exist when this runs. The
		// device, OS and inquiry lines are left blank for the user to fill in.
		string body				=	"お客様のユーザーID：" + WgtGMenu.self.user_id.ToString() + "\n" +
									"ご利用の機種：\n" +
									"\tご利用のOSバージョン：\n" +
									"お問い合わせ内容：\n";

		// The code from WgtGMenu.self sits between two marker lines, with a note asking the user
		// not to change it, so it can be found in the received mail.
		string info_code		= "□□□□□□□□□□\nサポートに必要なコードです。\n変更しないでください。\n" +
									WgtGMenu.self.info_code.ToString() +
									"\n\t□□□□□□□□□□\n";

		// Body and subject are percent-encoded so that newlines and non-ASCII text survive inside
		// the mailto URL query. The recipient is left unencoded.
		string escapemsg		= System.Uri.EscapeDataString(body + info_code);
		subject					= System.Uri.EscapeDataString(subject);

		// OpenURL passes the URL to the operating system, which opens the default mail handler.
		// Nothing here checks whether a handler exists.
		Application.OpenURL("mailto:" +recipient+ "?subject=" +subject+ "&body=" +escapemsg);
	}
	
	/// <summary>
	/// Plays the confirm sound, then builds and opens the prefilled mail.
	/// </summary>
	public void OnClickButton() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_OK, 1f, false);
		sendMail();
	}

	/// <summary>
	/// Order matters: the background is hidden and the container destroyed before the window object
	/// is deactivated. Resetting the layout state here means the next SetTex rebuilds from y 0.
	/// </summary>
	public void OnClickClose() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_CANCEL, 1f, false);
		wgtBg.SetActive (false);
		_delElement();
		_TexInit();
		// Deactivating the window also stops any pending ScrollAdjust coroutine started on this
		// component.
		wgtMenuTextWin.SetActive (false);
	}
}
