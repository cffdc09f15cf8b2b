/*
 * Runs a timed multiple-choice quiz screen as a phase machine driven from Update. Start fetches an
 * ad code, builds the card, effect and retry objects, downloads the quiz sounds and loads quiz
 * info, then enters the title phase. Pressing start requests quiz data through LoadQuizData. A
 * success code then moves the phases through card entry, a timed answer window, answer checking
 * and the next question until quizMax questions are done. The answers are posted by
 * SendResultData, and the result phase plays effects and voice and shows reward dialogs or the
 * Next button, which leads to a retry check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class PnlQuizControl : PageBaseControl
{
	/// <summary>
	/// Size of answerList, getNumList and resultList, so the server's quiz_count must not exceed 5
	/// for quizNum to stay inside them.
	/// </summary>
	public const int QUIZ_MAX = 5;
	/// <summary>
	/// Number of answer widgets built; answerMax from the server picks how many of them are used
	/// per question.
	/// </summary>
	public const int ANSWER_MAX = 4;
	/// <summary>
	/// Seconds per question: Q_START treats the timer reaching this value as a time-up.
	/// </summary>
	public const float QUIZ_TIME = 5.0f;
	public const bool QUIZ_SHUFFLE = true;

	/// <summary>
	/// Phases run by Update; each is entered through SetPhase, which resets the phase clock and
	/// phaseStep.
	/// </summary>
	private enum QuizPhase
	{
		NONE,
		TITLE_00,	// タイトル初期
		TITLE_01,	// タイトル
		START_00,	// 開始
		Q_CARD_IN,	// 問題カード登場
		Q_START,	// 回答可能
		Q_PLAY,		// 回答中
		Q_ANSWER_CHECK,	// 回答判定
		Q_NEXT,		// 次の問題へ
		SEND_DATA,	// データ送信
		RESULT,		// 結果表示
		RETRY_CHECK,	// リトライ準備
		RETRY_START,	// リトライ開始
	}
	/// <summary>
	/// Set at the end of the first Start step and cleared in OnDestroy, so it is null before Start
	/// runs and after the panel is destroyed.
	/// </summary>
	public static PnlQuizControl self;

	[SerializeField]
	private GameObject wgtTitle;

	[SerializeField]
	private GameObject wgtStart;

	[SerializeField]
	private GameObject wgtTimer;
	[SerializeField]
	private GameObject wgtResult;
	[SerializeField]
	private GameObject sprHearfFade;

	[SerializeField]
	private GameObject btnQuizStart;
	[SerializeField]
	private GameObject wgtCost;
	[SerializeField]
	private UILabel lblCostNum;

	[SerializeField]
	private GameObject btnReturn;

	[SerializeField]
	private GameObject btnNext;
	[SerializeField]
	private GameObject wgtRetry;

	[SerializeField]
	private GameObject wgtQstCard;
	[SerializeField]
	private GameObject wgtAnswer;

	[SerializeField]
	private GameObject wgtQuizEffect;

	[SerializeField]
	private GameObject wgtEventInfo;
	[SerializeField]
	private UILabel lblEventTitle;
	[SerializeField]
	private UILabel lblEventTime;
	[SerializeField]
	private UILabel lblEventComment;

	/// <summary>
	/// Shared by the ad, quiz info and quiz data callbacks, each overwriting it; InitQuizData and
	/// InitQuizCard need the quiz data response to be the last one stored.
	/// </summary>
	LitJson.JsonData jsonData;		// サーバから受け取るjsonデータ (出題設定取得)
	LitJson.JsonData user_jsonData;		// サーバから受け取るjsonデータ (ユーザ設定)
	LitJson.JsonData result_jsonData;	// サーバから受け取るjsonデータ (結果設定)

	int qNUm;
	int questionCnt;
	ConnectContainer con;
	/// <summary>
	/// Set while a start or retry request is pending; the start, retry and return handlers ignore
	/// taps while it is true.
	/// </summary>
	bool startFlag;
	/// <summary>
	/// Cleared by LoadQuizInfo and set only at the end of _LoadQuizInfo; Start and RETRY_CHECK poll
	/// it.
	/// </summary>
	bool flgLoadQuizInfo;
	bool flgEventShow;

	DownLoadManager DLM;

	private QuizPhase quizPhase = QuizPhase.NONE;
	/// <summary>
	/// Taken from Time.realtimeSinceStartup, so phase delays ignore Time.timeScale.
	/// </summary>
	private float phaseStartTime = 0;
	private float phaseTime = 0;
	/// <summary>
	/// Gates one-shot actions inside a phase: each block runs at a given step value and then
	/// advances it, so it fires only once per phase.
	/// </summary>
	private int phaseStep = 0;
	private GameObject objQstCard = null;
	private GameObject[] objAnswer = null;
	private GameObject objQuizEffect = null;
	private GameObject objRetry = null;

	public int quizMax = QUIZ_MAX;
	public int quizNum = 0;
	public int answerMax = ANSWER_MAX;
	public int correctCount = 0;
	/// <summary>
	/// Chosen answer per question, 0 for time-up; joined and sent as the score in
	/// CB_QUIZ_RESULT_MANAGE.
	/// </summary>
	public int[] answerList = new int[QUIZ_MAX];
	public int[] getNumList = new int[QUIZ_MAX];
	/// <summary>
	/// Per question: 1 correct, 0 wrong, -1 time-up.
	/// </summary>
	public int[] resultList = new int[QUIZ_MAX];
	/// <summary>
	/// 0 means no answer yet; DecideAnser sets a positive choice number, which ends the answer
	/// window.
	/// </summary>
	int answerId = 0;
	int colectId = 0;

	/// <summary>
	/// Timer value at which the next count-down tick plays; starting at 0 and adding 1 gives one
	/// tick as the timer passes 0, 1, 2, 3 and 4 seconds.
	/// </summary>
	float seTime = 0.0f;
	SoundManager soundManager = null;

	string unit = string.Empty;

	/// <summary>
	/// Every clip PlaySE and PlayVoice can play must be listed here, since they look clips up in
	/// seDic_ by these same ID strings.
	/// </summary>
	String[] seList_ = {
		SoundConfig.SE_ID[SoundConfig.SE_Type.QZ_COUNT_DOWN],
		SoundConfig.SE_ID[SoundConfig.SE_Type.QZ_CORRECT_ANSWER],
		SoundConfig.SE_ID[SoundConfig.SE_Type.QZ_INCORRECT_ANSWER],
		SoundConfig.GetVoice(SoundConfig.VOICE_Type.QUIZ_STRAT, -1),
		SoundConfig.GetVoice(SoundConfig.VOICE_Type.QUIZ_REZULT_NORMAL_CLEAR, -1),
		SoundConfig.GetVoice(SoundConfig.VOICE_Type.QUIZ_REZULT_PERFECT_CLEAR, -1),
		SoundConfig.GetVoice(SoundConfig.VOICE_Type.QUIZ_REZULT_PERFECT_MISS, -1),
	};
	Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Placeholder cost; replaced by the server's item_num in _LoadQuizInfo.
	/// </summary>
	int useDiaNum = 10;

	public override void Awake()
	{
		Debug.Log("*** PnlQuizControl.Awake()");

		base.Awake();

		objAnswer = null;
		objQstCard = null;

		// Starts in NONE so Update does nothing until Start has finished loading.
		SetPhase(QuizPhase.NONE);

		wgtTitle.SetActive(false);
		wgtStart.SetActive(false);
	}

	private IEnumerator Start()
	{
		Debug.Log("*** PnlQuizControl.Start()");

		init();

		self = this;

		// 広告IDを取得
		con = GetConnect().Post(ConnectConfig.ApiType.ADMOB, Connect.ResultType.JSON, true, false, CB_RESULT_ADMOB_MANAGE);
		while (con.isActive)
		{
			yield return null;
		}
		if (con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}

		// 広告IDを取得
		if (((IDictionary)jsonData["data"]).Contains("ad_code"))
		{
			if (jsonData["data"]["ad_code"] != null)
			{
				unit = jsonData["data"]["ad_code"].ToString();
			}
		}

		SoundManager.self.PlaySE(SoundManager.SE.BTN_OK);

		startFlag = false;

		// Answer and question objects must exist before Update reaches any card phase.
		InstantiateCardObject();

		objQuizEffect = Instantiate(wgtQuizEffect) as GameObject;
		objQuizEffect.transform.parent = transform.parent;
		objQuizEffect.transform.localScale = Vector3.one;
		objQuizEffect.transform.localPosition = new Vector3( 0.0f, 0.0f, 1.0f);

		wgtTimer.GetComponent<WgtTimer>().InitTimer(QUIZ_TIME);

		objRetry = Instantiate(wgtRetry) as GameObject;
		objRetry.SetActive(false);

		soundManager = GetSoundManager();

		// The sound clips download before the quiz info load, and the seDic_ entries are filled
		// from the finished download in seList_ order.
		DownLoadManager.self.SetResource(seList_, DownLoadManager.SIZE.MAX);
		DownLoadManager.self.LoadStart();
		while (!DownLoadManager.self.GetLoadEnd())
		{
			yield return null;
		}

		for(int i = 0; i < seList_.Length; i++)
		{
			AudioClip audio_ = DownLoadManager.self.GetAudioClip(seList_[i], DownLoadManager.SIZE.MAX);
			seDic_.Add(seList_[i], audio_);
		}


		// The loading overlay stays up until quiz info, cost and event text are set.
		LoadQuizInfo();
		while(!flgLoadQuizInfo)
		{
			yield return null;
		}

		PnlLoading.self.EndLoad();

		SetPhase(QuizPhase.TITLE_00);

		yield return null;
	}

	void Update()
	{
		// Elapsed seconds since the current phase began; each case compares it with fixed delays.
		phaseTime = Time.realtimeSinceStartup - phaseStartTime;

		// フェーズ毎の処理
		switch (quizPhase)
		{
		case QuizPhase.NONE:
			break;

		case QuizPhase.TITLE_00:
			// Title appears 0.4 s into the phase, the return and start buttons and the tutorial at
			// 1.5 s.
			if (phaseStep == 0 && 0.4f < phaseTime)
			{
				wgtTitle.SetActive(true);

				if (flgEventShow == true)
				{
					wgtEventInfo.SetActive(true);
				}

				PlayVoice(SoundConfig.VOICE_Type.QUIZ_STRAT);


				phaseStep++;
			}
			else if (phaseStep == 1 && 1.5f < phaseTime)
			{
				buttonIn(btnReturn);

				btnQuizStart.SetActive(true);
				wgtCost.SetActive(true);

				m_PageBaseMenuControl.OpenTutorial(AppConfig.TUTORIAL_ID.QUIZ, null);

				phaseStep++;
			}

			break;

		case QuizPhase.TITLE_01:
			break;

		// The setup block runs on the first frame, and the phase switches to card entry once 0.5 s
		// have passed.
		case QuizPhase.START_00:
			if (phaseStep == 0)
			{
				startFlag = false;

				MenuControl.self.TweenScreenOut();

				wgtEventInfo.SetActive(false);
				// Reads quiz_count from jsonData, which LoadQuizData has just filled with the quiz
				// data response.
				InitQuizData();

				wgtTitle.SetActive(false);

				btnQuizStart.SetActive(false);
				wgtCost.SetActive(false);

				buttonOut(btnReturn);

				TweenAlpha.Begin(wgtTitle, 0.1f, 0.0f);
				wgtTimer.SetActive(true);

				phaseStep++;
			}

			if (0.5f < phaseTime)
			{
				SetPhase(QuizPhase.Q_CARD_IN);
			}

			break;

		case QuizPhase.Q_CARD_IN:
			// Step 0 fills the card and plays the question effect; at 1.0 s the cards slide in,
			// and at 1.5 s answering opens.
			if (phaseStep == 0)
			{
				wgtTimer.GetComponent<WgtTimer>().InitTimer(QUIZ_TIME);

				InitQuizCard(quizNum);
				objQuizEffect.GetComponent<WgtQuizEffect>().EffctStart(WgtQuizEffect.QuizEffectID.START_Q, quizNum);

				phaseStep++;
			}
			if(phaseStep == 1 && 1.0f < phaseTime)
			{
				objQuizEffect.GetComponent<WgtQuizEffect>().EffctStop();

				MoveInQuizCard();

				phaseStep++;
				// Timer is reset again just before Q_START starts it, so any time on it from
				// earlier is discarded.
				wgtTimer.GetComponent<WgtTimer>().InitTimer(QUIZ_TIME);
			}

			if (1.5f < phaseTime)
			{
				SetPhase(QuizPhase.Q_START);
			}

			break;

		case QuizPhase.Q_START:
			if (phaseStep == 0)
			{
				wgtTimer.GetComponent<WgtTimer>().StartTimer();
				seTime = 0.0f;

				SetAnsewrButtonActive(true);

				phaseStep++;
			}

			// The 0.1 s delay gives StartTimer a frame before time-up is checked. Time-up takes
			// precedence over an answer given in the same frame.
			if(0.1f < phaseTime)
			{
				if (QUIZ_TIME <= wgtTimer.GetComponent<WgtTimer>().GetTimer())
				{
					SetAnsewrButtonActive(false);
					SetPhase(QuizPhase.Q_ANSWER_CHECK);
				}
				else if(0 < answerId)
				{
					SetPhase(QuizPhase.Q_ANSWER_CHECK);
				}
			}
			// Plays at most one tick per frame, so the ticks trail the timer by up to one frame.
			if(seTime < wgtTimer.GetComponent<WgtTimer>().GetTimer())
			{
				PlaySE(SoundConfig.SE_Type.QZ_COUNT_DOWN);
				seTime += 1.0f;
			}

			break;

		case QuizPhase.Q_ANSWER_CHECK:
			if (phaseStep == 0)
			{
				// Records 0 on time-up, because answerId is still 0 when no choice was made.
				answerList[quizNum] = answerId;

				wgtTimer.GetComponent<WgtTimer>().StopTimer();

				SetAnsewrResult();

				WgtQuizEffect.QuizEffectID id;
				// Correctness is decided by comparing answerId with the answer field the server
				// sent for this question.
				if (answerId <= 0)
				{
					PlaySE(SoundConfig.SE_Type.QZ_INCORRECT_ANSWER);
					id = WgtQuizEffect.QuizEffectID.TIME_UP;
					resultList[quizNum] = -1;
				}
				else if (answerId == colectId)
				{
					correctCount++;
					getNumList[quizNum] = 1;

					PlaySE(SoundConfig.SE_Type.QZ_CORRECT_ANSWER);
					id = WgtQuizEffect.QuizEffectID.CORRECT;
					resultList[quizNum] = 1;
				}
				else
				{
					PlaySE(SoundConfig.SE_Type.QZ_INCORRECT_ANSWER);
					id = WgtQuizEffect.QuizEffectID.WRONG;
					resultList[quizNum] = 0;
				}
				objQuizEffect.GetComponent<WgtQuizEffect>().EffctStart(id, quizNum);

				phaseStep++;
			}

			// Cards leave at 0.8 s and the effect stops at 1.0 s, so the exit tween plays while
			// the result effect is still shown.
			if(phaseStep == 1 && 0.8f < phaseTime)
			{
				MoveOutQuizCard();

				phaseStep++;
			}
			if(phaseStep == 2 && 1.0f < phaseTime)
			{
				objQuizEffect.GetComponent<WgtQuizEffect>().EffctStop();

				SetPhase(QuizPhase.Q_NEXT);
			}

			break;

		case QuizPhase.Q_NEXT:
			// Runs once per entry: it increments and immediately changes phase, so quizNum
			// advances by exactly one per question.
			quizNum++;
			if (quizNum < quizMax)
			{
				SetPhase(QuizPhase.Q_CARD_IN);
			}
			else
			{
				SetPhase(QuizPhase.SEND_DATA);
			}

			break;

		case QuizPhase.SEND_DATA:
			if (phaseStep == 0)
			{
				// Started only at step 0; SendResultData itself switches to RESULT once the post
				// succeeds.
				StartCoroutine("SendResultData");

				phaseStep++;
			}

			break;

		case QuizPhase.RESULT:
			if (phaseStep == 0)
			{
				GetSoundManager().PlayBGM(SoundManager.SE.BGM_REZULT, -1.0f, 1.0f, 0.5f);
				
				WgtQuizEffect.QuizEffectID id;
				// Perfect means every question correct. Zero correct uses the normal effect with
				// the miss voice, and anything between uses the normal clear voice.
				if (correctCount == quizMax)
				{
					id = WgtQuizEffect.QuizEffectID.RSLT_PERFECT;

					PlayVoice(SoundConfig.VOICE_Type.QUIZ_REZULT_PERFECT_CLEAR);
				}
				else if (correctCount == 0)
				{
					id = WgtQuizEffect.QuizEffectID.RSLT_NORMAL;

					PlayVoice(SoundConfig.VOICE_Type.QUIZ_REZULT_PERFECT_MISS);
				}
				else
				{
					id = WgtQuizEffect.QuizEffectID.RSLT_NORMAL;

					PlayVoice(SoundConfig.VOICE_Type.QUIZ_REZULT_NORMAL_CLEAR);
				}
				objQuizEffect.GetComponent<WgtQuizEffect>().EffctStart(id, quizNum);

				wgtResult.SetActive(true);
				wgtResult.GetComponent<WgtResult>().SetResult();
				sprHearfFade.SetActive(true);
				wgtTimer.SetActive(false);

				phaseStep++;
			}

			// After 1.5 s, any correct answer leads to the reward dialog, whose OK button later
			// shows Next. With no correct answers, Next appears directly.
			if (phaseStep == 1 && 1.5f < phaseTime)
			{
				if (0 < correctCount)
				{
					OpenItemGetDialog(result_jsonData);
				}
				else
				{
					// リトライしない場合は「NEXT」ボタンだけ残す
					buttonIn(btnNext);
				}

				phaseStep++;
			}

			break;

		case QuizPhase.RETRY_CHECK:
			if (phaseStep == 0)
			{
				Debug.Log("*** PnlQuizControl.Update()  QuizPhase.RETRY_CHECK 1 ");
				// Reloads quiz info (cost and event) before the retry widget is shown; this
				// overwrites jsonData, and the retry button's LoadQuizData replaces it again.
				LoadQuizInfo();
				phaseStep++;
			}
			if (phaseStep == 1 && flgLoadQuizInfo == true)
			{
				Debug.Log("*** PnlQuizControl.Update()  QuizPhase.RETRY_CHECK 2 ");
				objRetry.SetActive(true);
				phaseStep++;
			}

			break;

		// Reached from LoadQuizData on a success code while in RETRY_CHECK; it hides the result
		// screen and restarts at START_00, which resets the quiz data.
		case QuizPhase.RETRY_START:
			GetSoundManager().PlayBGM(SoundManager.SE.BGM_QUIZ, -1.0f, 1.0f, 0.5f);

			wgtTimer.GetComponent<WgtTimer>().InitTimer(QUIZ_TIME);
			objRetry.SetActive(false);
			wgtResult.SetActive(false);
			sprHearfFade.SetActive(false);
			objQuizEffect.GetComponent<WgtQuizEffect>().EffctStop();

			btnNext.SetActive(false);

			SetPhase(QuizPhase.START_00);

			break;
		}
	}

	void OnDestroy()
	{
		destroy();
		// Answer objects are made together with the question card in InstantiateCardObject, so a
		// non-null card means all ANSWER_MAX answers exist.
		if (objQstCard != null)
		{
			for (int i = 0; i < ANSWER_MAX; i++)
			{
				Destroy(objAnswer[i]);
			}
			Destroy(objQstCard);
			objQstCard = null;
		}
		if (objQuizEffect != null)
		{
			Destroy(objQuizEffect);
			objQuizEffect = null;
		}
		if (objRetry != null)
		{
			Destroy(objRetry);
			objRetry = null;
		}

		GetSoundManager().VoiceStop(1.0f);

		seDic_.Clear();
		// DownLoadManager can already be gone when the scene is torn down.
		if (DownLoadManager.self != null)
		{
			DownLoadManager.self.ResetDic();
		}

		self = null;
	}

	public void PlaySE(SoundConfig.SE_Type se_)
	{
		// Looks the clip up in seDic_, so the SE type must be one of those in seList_, or the
		// lookup throws KeyNotFoundException.
		GetSoundManager().PlaySE(seDic_[SoundConfig.SE_ID[se_]]);
	}
	public void PlayVoice(SoundConfig.VOICE_Type voice_)
	{
		// Any voice still playing is stopped first, so voices never overlap.
		GetSoundManager().VoiceStop(0.0f);
		GetSoundManager().PlayVoice(seDic_[SoundConfig.GetVoice(voice_, -1)], -1.0f, 1.0f, 2.5f);
	}

	private void CB_RESULT_ADMOB_MANAGE(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
		case ConnectStatus.INIT:
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			string responseStr = container.www.text;
			jsonData = JsonMapper.ToObject(responseStr);
			break;
		case ConnectStatus.ERROR:
			LoadTransition.Load("Error");
			break;
		}
	}

	public void CB_QUIZ_INFO(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
		case ConnectStatus.INIT:
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			string responseStr = container.www.text;
			jsonData = JsonMapper.ToObject(responseStr);

			UpdateUserStatus(jsonData);

			int code = int.Parse(jsonData["response_code"].ToString());

			break;
		case ConnectStatus.ERROR:
			LoadTransition.Load("Error");
			break;
		}
	}

	public void CB_QUIZ_DATA(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
		case ConnectStatus.INIT:
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			string responseStr = container.www.text;
			jsonData = JsonMapper.ToObject(responseStr);

			UpdateUserStatus(jsonData);

			int code = int.Parse(jsonData["response_code"].ToString());

			break;
		case ConnectStatus.ERROR:
			LoadTransition.Load("Error");
			break;
		}
	}

	/// <summary>
	/// Resets both flags before the coroutine starts, so pollers wait for the new load and the
	/// event panel stays hidden unless the new response enables it.
	/// </summary>
	private void LoadQuizInfo()
	{
		flgLoadQuizInfo = false;
		flgEventShow = false;

		StartCoroutine("_LoadQuizInfo");
	}

	private IEnumerator _LoadQuizInfo()
	{
		DLM = GameObject.Find("Singleton/DownLoadManager").GetComponent<DownLoadManager>();

		con = GetConnect().Post(ConnectConfig.ApiType.QUIZ_INFO, Connect.ResultType.JSON, true, false, CB_QUIZ_INFO);
		while (con.isActive)
		{
			yield return null;
		}

		// Also waits for any DownLoadManager load in progress before the response is read.
		while (!DLM.GetLoadEnd())
		{
			yield return null;
		}

		int code = int.Parse(jsonData["response_code"].ToString());
		if (code != 1)
		{
			LoadTransition.Load("Error");
			yield return null;
		}

		// show_flag 1 fills and enables the event panel shown in TITLE_00; event_time may be null
		// and then keeps its previous label text.
		int show_flag = int.Parse(jsonData["data"]["show_flag"].ToString());
		if ( show_flag == 1 )
		{
			flgEventShow = true;

			lblEventTitle.text = jsonData["data"]["title"].ToString();

			if(jsonData["data"]["event_time"] != null)
			{
				lblEventTime.text = jsonData["data"]["event_time"].ToString();
			}

			lblEventComment.text = jsonData["data"]["message"].ToString();
		}

		useDiaNum = int.Parse(jsonData["data"]["item_num"].ToString()); 
		// Custom numeric format: the text before the 0 is literal and the 0 takes the number, so a
		// cost of 10 ends in 10.
		lblCostNum.text = useDiaNum.ToString("消費    0");

		flgLoadQuizInfo = true;
	}

	private IEnumerator LoadQuizData()
	{
		PnlLoadingShort.self.LoadStart();

		DLM = GameObject.Find("Singleton/DownLoadManager").GetComponent<DownLoadManager>();

		con = GetConnect().Post(ConnectConfig.ApiType.QUIZ_DATA, Connect.ResultType.JSON, true, false, CB_QUIZ_DATA);
		while (con.isActive)
		{
			yield return null;
		}

		while (!DLM.GetLoadEnd())
		{
			yield return null;
		}
		
		PnlLoadingShort.self.LoadEnd();
		
		// Reads the quiz data response that CB_QUIZ_DATA stored in jsonData.
		int code = int.Parse(jsonData["response_code"].ToString());
		// Code 1 starts or retries the quiz and frees the buttons. Code 2 frees the buttons and
		// clears startFlag. Code 3 also opens the purchase dialog.
		if (code == 1)
		{
			BtnManager.self.SetUsedBtn(false);

			if (quizPhase == QuizPhase.RETRY_CHECK)
			{
				SetPhase(QuizPhase.RETRY_START);
			}
			else
			{
				SetPhase(QuizPhase.START_00);
			}
			yield break;
		}
		else if (code == 2)
		{
			BtnManager.self.SetUsedBtn(false);
			startFlag = false;
			yield break;
		}
		else if (code == 3)
		{
			DiaPurchaseDialog.self.OpenDiaPurchaseDialog();
			startFlag = false;
			yield break;
		}
	}

	private IEnumerator SendResultData()
	{
		PnlLoadingShort.self.LoadStart();

		// Local container; the posted score is added by CB_QUIZ_RESULT_MANAGE at INIT.
		ConnectContainer con = GetConnect().Post(ConnectConfig.ApiType.QUIZ_RESULT, Connect.ResultType.JSON, true, false, CB_QUIZ_RESULT_MANAGE);
		while (con.isActive)
		{
			yield return null;
		}
		// On error the callback loads the Error scene, and the phase is left at SEND_DATA.
		if (con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}

		SetPhase(QuizPhase.RESULT);

		PnlLoadingShort.self.LoadEnd();
	}

	/// <summary>
	/// Every phase change goes through here so timing and steps restart from zero.
	/// </summary>
	private void SetPhase(QuizPhase phase)
	{
		quizPhase = phase;
		phaseStartTime = Time.realtimeSinceStartup;
		phaseStep = 0;
	}

	private void buttonIn(GameObject obj)
	{
		obj.SetActive(true);
		UIButton uib = obj.GetComponent<UIButton>();
		if (uib != null)
		{
			uib.isEnabled = true;
		}

		// Starts the button 21 units further from the centre than its resting x and tweens it back
		// in 0.15 s; for example, x = -100 starts at -121.
		Vector3 pos = obj.transform.localPosition;
		Vector3 f = pos;
		if (f.x < 0)
		{
			f.x -= 21f;
		}
		else
		{
			f.x += 21f;
		}
		obj.transform.localPosition = f;
		TweenPosition.Begin( obj, 0.15f, pos);

		TweenAlpha.Begin( obj, 0.15f, 1.0f);
		obj.GetComponent<TweenAlpha>().from = 0.0f;
		obj.GetComponent<TweenAlpha>().style = UITweener.Style.Once;
	}
	private void buttonOut(GameObject obj)
	{
		obj.SetActive(false);
	}

	public void InstantiateCardObject()
	{
		// Builds all ANSWER_MAX answers hidden and transparent off to the right at x 680, y = -148
		// - 160 * i (from -148 down to -628); InitQuizCard and MoveInQuizCard later place and show
		// them.
		objAnswer = new GameObject[ANSWER_MAX];
		for (int i = 0; i < ANSWER_MAX; i++)
		{
			objAnswer[i] = Instantiate(wgtAnswer) as GameObject;
			objAnswer[i].GetComponent<WgtAnswer>()._init(this);
			objAnswer[i].transform.parent = transform;
			objAnswer[i].transform.localScale = Vector3.one;
			objAnswer[i].transform.localPosition = new Vector3(680.0f, -148 - 160 * i, 1.0f);
			objAnswer[i].GetComponent<UIWidget>().alpha = 0.0f;
			objAnswer[i].SetActive(false);
		}

		objQstCard = Instantiate(wgtQstCard) as GameObject;
		objQstCard.transform.parent = transform;
		objQstCard.transform.localScale = Vector3.one;
		objQstCard.transform.localPosition = new Vector3(680.0f, 600.0f, 1.0f);
		objQstCard.transform.localRotation = Quaternion.AngleAxis(40.0f, Vector3.forward);
		objQstCard.GetComponent<UIWidget>().alpha = 0.0f;
		objQstCard.SetActive(false);
	}

	public void InitQuizData()
	{
		// answerMax 2 here is only a default; InitQuizCard replaces it for each question with
		// choices_count.
		quizMax = int.Parse(jsonData["data"]["quiz_count"].ToString());
		quizNum = 0;
		answerMax = 2;
		correctCount = 0;
		for (int i = 0; i < QUIZ_MAX; i++)
		{
			answerList[i] = 0;
			getNumList[i] = 0;
		}
	}

	public void InitQuizCard(int idx)
	{
		answerMax = int.Parse(jsonData["data"]["quiz_data"][idx]["choices_count"].ToString());
		colectId = int.Parse(jsonData["data"]["quiz_data"][idx]["answer"].ToString());

		objQstCard.GetComponent<WgtQstCard>().setText(idx + 1, jsonData["data"]["quiz_data"][idx]["question"].ToString());
		// Index table for placing choices; entries 0..answerMax-1 are swapped at random below.
		int[] answerRand = new int[ANSWER_MAX + 1];
		answerRand[0] = 0;
		answerRand[1] = 1;
		answerRand[2] = 2;
		answerRand[3] = 3;
		answerRand[4] = 4;

		// 選択肢の位置をランダムに変更する場合
		if (QUIZ_SHUFFLE == true)
		{
			// Four random swaps among the first answerMax slots; a swap of a slot with itself
			// leaves the order unchanged.
			for (int i = 0; i < 4; i++)
			{
				int rnd1 = UnityEngine.Random.Range(0, answerMax);
				int rnd2 = UnityEngine.Random.Range(0, answerMax);

				int tmp = answerRand[rnd1];
				answerRand[rnd1] = answerRand[rnd2];
				answerRand[rnd2] = tmp;
			}
		}

		for (int i = 0; i < answerMax; i++)
		{
			// Choice i from the data is written into the widget answerRand[i] and numbered i + 1,
			// with colectId passed along.
			objAnswer[answerRand[i]].GetComponent<WgtAnswer>().setText(i + 1, jsonData["data"]["quiz_data"][idx]["choices" + i].ToString(), colectId);
			objAnswer[answerRand[i]].SetActive(true);
			Debug.Log("answerRand = " + answerRand[i]);
		}

		objQstCard.SetActive(true);
		// Cleared last so the new question starts with no answer.
		answerId = 0;
	}

	public void MoveInQuizCard()
	{
		// 答えの坐標決定
		float infY = 0.0f;
		float diffY = 0.0f;
		// Fewer than four choices use wider spacing: answerMax 3 gives y -132, -292, -452, and
		// four gives -84, -222, -360, -498. Each later answer also tweens 0.1 s longer.
		if (answerMax < ANSWER_MAX)
		{
			infY = -132;
			diffY = 160;
		}
		else
		{
			infY = -84;
			diffY = 138;
		}

		// 表示登場
		for (int i = 0; i < answerMax; i++)
		{
			objAnswer[i].transform.localPosition = new Vector3(680.0f, infY - diffY * i, 1.0f);
			TweenPosition.Begin(objAnswer[i], 0.2f + 0.1f * i, new Vector3(0.0f, infY - diffY * i, 1.0f));
			objAnswer[i].GetComponent<UIWidget>().alpha = 0.0f;
			TweenAlpha.Begin(objAnswer[i], 0.2f + 0.1f * i, 1.0f);
			objAnswer[i].SetActive(true);
		}

		// 問題カードの位置補正
		infY = 328;
		// The card is reset to its start pose before each entry so the tween always runs from the
		// top right, angled 40 degrees.
		objQstCard.transform.localPosition = new Vector3(680.0f, 600.0f, 1.0f);
		objQstCard.transform.localRotation = Quaternion.AngleAxis(40.0f, Vector3.forward);
		TweenPosition.Begin(objQstCard, 0.2f, new Vector3(0.0f, infY, 1.0f));
		TweenRotation.Begin(objQstCard, 0.2f, Quaternion.Euler(0.0f, 0.0f, 0.0f));
		objQstCard.GetComponent<UIWidget>().alpha = 0.0f;
		TweenAlpha.Begin(objQstCard, 0.2f, 1.0f);
		objQstCard.SetActive(true);
	}

	public void MoveOutQuizCard()
	{
		// 表示退場
		for (int i = 0; i < answerMax; i++)
		{
			// Slides to x -600 using the spacing from InstantiateCardObject, not the spacing used
			// on entry.
			TweenPosition.Begin(objAnswer[i], 0.2f, new Vector3(-600.0f, -148 - 160 * i, 1.0f));
			objAnswer[i].GetComponent<UIWidget>().alpha = 1.0f;
			TweenAlpha.Begin(objAnswer[i], 0.2f, 0.0f);
			objAnswer[i].SetActive(true);
		}

		TweenPosition.Begin(objQstCard, 0.2f, new Vector3(-760.0f, 700.0f, 1.0f));
		TweenRotation.Begin(objQstCard, 0.2f, Quaternion.Euler(0.0f, 0.0f, -40.0f));
		TweenAlpha.Begin(objQstCard, 0.2f, 0.0f);
		objQstCard.SetActive(true);
	}

	public void SetAnsewrButtonActive(bool flg)
	{
		for (int i = 0; i < answerMax; i++)
		{
			objAnswer[i].GetComponent<WgtAnswer>().setButtonActive(flg);
		}
	}

	public void SetAnsewrResult()
	{
		Debug.Log("*** PnlQuizControl.SetAnsewrResult()");
		for (int i = 0; i < answerMax; i++)
		{
			objAnswer[i].GetComponent<WgtAnswer>().setResult(colectId);
		}
	}

	private void CB_QUIZ_RESULT_MANAGE(ConnectStatus stat, ref ConnectContainer container)
	{
		// 回答状態を設定
		string buff = string.Empty;
		string split = string.Empty;
		// Joins the first quizMax answers with commas, e.g. answers 2, 0, 1 give "2,0,1", then
		// sends it as base64 of its UTF-8 bytes.
		for (int i = 0; i < quizMax; i++)
		{
			int b = answerList[i];
			buff += split + b.ToString();
			split = ",";
		}

		switch (stat)
		{
		case ConnectStatus.INIT:
			var dt = System.Text.Encoding.UTF8.GetBytes(buff); 
			container.post.Add("score", System.Convert.ToBase64String(dt));
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			string responseStr = container.www.text;
			result_jsonData = JsonMapper.ToObject(responseStr);

			int code = int.Parse(result_jsonData["response_code"].ToString());
			Debug.Log("*** PnlQuizControl.CB_QUIZ_DATA() code = " + code);
			break;
		case ConnectStatus.ERROR:
			LoadTransition.Load("Error");
			break;
		}
	}

	// アイテム獲得発生
	private void OpenItemGetDialog(JsonData json)
	{
		int normal_item_count = 0;
		int perfect_item_count = 0;
		String text;
		String asset_name;
		
		try
		{
			// A missing or invalid count is logged and treated as 0.
			normal_item_count = int.Parse(json["data"]["normal_item_count"].ToString());
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
		if (0 < normal_item_count)
		{
			// Queues one reward entry per item; the dialog opens once after both lists are queued.
			for (int i = 0; i < normal_item_count; i++)
			{
				text = "正解報酬\n";
				text += json["data"]["normal_items"][i]["item_name"].ToString();
				text += "x" + json["data"]["normal_items"][i]["item_num"].ToString();
				asset_name = json["data"]["normal_items"][i]["item_asset_name"].ToString();
				CommonDialog.self.CreateGetItem(text, asset_name);
			}
		}

		try
		{
			perfect_item_count = int.Parse(json["data"]["perfect_item_count"].ToString());
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
		if (0 < perfect_item_count)
		{
			for (int i = 0; i < perfect_item_count; i++)
			{
				text = "全問正解報酬\n";
				text += json["data"]["perfect_items"][i]["item_name"].ToString();
				text += "x" + json["data"]["perfect_items"][i]["item_num"].ToString();
				asset_name = json["data"]["perfect_items"][i]["item_asset_name"].ToString();
				CommonDialog.self.CreateGetItem(text, asset_name);
			}
		}
		
		// With no rewards the Next button appears at once instead of after the dialog.
		if (normal_item_count + perfect_item_count > 0)
		{
			CommonDialog.self.InitItemGetDialog();
			CommonDialog.self.SetOkBtn(DialogItemGetOkBtn);
			CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "アイテムGET!", string.Empty);
		}
		else
		{
			// リトライしない場合は「NEXT」ボタンだけ残す
			buttonIn(btnNext);
		}
	}

	public void DialogItemGetOkBtn()
	{
		// リトライしない場合は「NEXT」ボタンだけ残す
		buttonIn(btnNext);
	}

	public void OnClick_QuizStartButton()
	{
		if (startFlag == true)
		{
			return;
		}

		// クイズの時は連打阻止
		if (BtnManager.self.GetUsedBtn() == false)
		{
			GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);

			BtnManager.self.SetUsedBtn(true);

			startFlag = true;
			StartCoroutine("LoadQuizData");
		}
	}

	public void OnClick_QuizRetryButton()
	{
		if (startFlag == true)
		{
			return;
		}

		// クイズの時は連打阻止
		if (BtnManager.self.GetUsedBtn() == false)
		{
			GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);

			BtnManager.self.SetUsedBtn(true);

			startFlag = true;
			StartCoroutine("LoadQuizData");
		}
	}
	public void OnClick_ReturnButton()
	{
		if (startFlag == true)
		{
			return;
		}

		// クイズの時は連打阻止
		if (BtnManager.self.GetUsedBtn() == false)
		{
			GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL);

			MenuControl.self.TweenScreenIn();
			gotoPage("MyPage");
		}
	}

	public void OnClick_NextButton()
	{
		// Ignored while the retry info reload is running, so the reload is not started twice.
		if (quizPhase == QuizPhase.RETRY_CHECK)
		{
			return;
		}

		GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);

		SetPhase(QuizPhase.RETRY_CHECK);
	}

	public void OnClick_ExitButton()
	{
		// クイズの時は連打阻止
		if (BtnManager.self.GetUsedBtn() == false)
		{
			GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);
			
			MenuControl.self.TweenScreenIn();
			
			// The interstitial is shown only when Start got an ad code.
			if( 0 < unit.Length )
			{
				GetAdMob().ShowInterstitial(unit);
			}
			
			gotoPage("MyPage");
		}
	}

	public void DecideAnser(int num)
	{
		answerId = num;
		// Buttons are disabled right after the first choice so a second tap cannot replace
		// answerId before Q_START reads it.
		SetAnsewrButtonActive(false);
	}
}
