using UnityEngine;
using System.Collections;

/// <summary>
/// Main of the quiz ("smart") race: a question shows, its answers stand on the track as boxes under
/// "/AnswerBoxRoot"; the car that drives through the correct box gets a coin, a wrong box stops and
/// stars the car. Rear-end hits steal coins (CarGameLogic), the board sorts by coins and the first
/// car with seven coins ends the race. AI cars drive the stage's node graph (AINetData under the
/// stage's "AI" object) along the routes ShortestPath gives them.
/// </summary>
public class SmartGameMain : BaseGameMain
{
	public RankingBoard m_RankingBoard;
	public AnswerPositionManager m_AnswerPosition;
	public GameObject m_AnswerBoxRoot;			// "/AnswerBoxRoot", parent of the answer boxes
	public UILabel m_QuestionLabel;
	public GameObject m_XMark;
	public GameObject m_CoinMarkPlus;
	public GameObject m_CoinMarkMinus;
	public GameObject m_RaderUI;
	public WaterHazardEff m_WaterHazardEff;
	public float m_NextMunjeDelay = 2;
	public float m_RespawnTime = 3;

	public ArrayList Nodes = new ArrayList();
	public AINetData m_AINet;
	public ShortestPath m_ShortestPath;
	public Hashtable m_Munje;					// the question row shown now
	public int m_CorrectPos = -1;				// AnswerPositionManager position of the correct box
	public bool gameOver;

	public override void Awake()
	{
		base.Awake();
		Transform AI = m_Stage.transform.FindChild("AI");
		for(int i = 0; i < AI.GetChildCount(); i++)
			if(AI.GetChild(i).name.Equals("NodePoint"))
				Nodes.Add(AI.GetChild(i));
		m_AINet = (AINetData)AI.GetComponent(typeof(AINetData));
		m_AINet.SetLinkLen(Nodes);
		m_ShortestPath = (ShortestPath)gameObject.AddComponent(typeof(ShortestPath));
		m_ShortestPath.SetNetData(m_AINet);
		m_AnswerBoxRoot = GameObject.Find("/AnswerBoxRoot");

		for(int i = 0; i < m_LoadedCar.transform.GetChildCount(); i++) {
			GameObject prefabCar = m_LoadedCar.transform.GetChild(i).gameObject;
			SetupCar(Instantiate(prefabCar, prefabCar.transform.position, prefabCar.transform.rotation) as GameObject);
		}
	}

	public override void SetupCar(GameObject car)
	{
		car.name = car.name.Replace("(Clone)", string.Empty);
		GameObject carChild = car.transform.FindChild("Car").gameObject;
		CarControl carControl = (CarControl)carChild.GetComponent(typeof(CarControl));
		CarGameLogic carLogic = (CarGameLogic)carChild.GetComponent(typeof(CarGameLogic));
		bool isMyCar = carLogic.m_Type == CarGameLogic.userType_MyCar;
		carControl.readUserInput = false;

		if(isMyCar) {
			myCar = carChild;
			myCarControl = carControl;
			myCarLogic = carLogic;
			carLogic.m_isMyCar = true;
			carControl.m_gameMain = this;
			if(MainCamera != null)
				MainCamera.Target = carChild.transform;
		}
		else if(carLogic.m_Type == CarGameLogic.userType_AICar) {
			carChild.AddComponent(typeof(CarExternalInput));
			CarExternalInputSMAI ai = (CarExternalInputSMAI)carChild.AddComponent(typeof(CarExternalInputSMAI));
			ai.m_ShortestPath = m_ShortestPath;
			ai.Nodes = Nodes;
			ai.m_FreeNodes = m_AINet.getFreeNodes();
			ai.m_CurNode = CarExternalInputAI.NearestNode(carChild.transform.position, Nodes);
		}

		carLogic.m_GameMode = 0;
		carLogic.smartGameMain = this;
		carLogic.rank = m_RankingBoard;
		carLogic.coinParent = (CoinParent)carChild.GetComponentInChildren(typeof(CoinParent));
		car.transform.parent = CarRoot.transform;
		Cars.Add(carChild);
		m_RankingBoard.AddUser(carChild, isMyCar);
	}

	public override void StartTimerFire(Hashtable timerStruct)
	{
		int timeLeft = (int)timerStruct["TimeLeft"];
		if(timeLeft > 0) {
			SMUtil.PlayOneTime(gameObject, m_CountSound, new Vector3(), 0.2f);
			MainTextFontComponent.text = timeLeft.ToString();
			timerStruct["TimeLeft"] = timeLeft - 1;
			((SMTimer)timerStruct["Timer"]).Reset(1, "StartTimerFire", timerStruct);
		}
		else {
			Destroy((SMTimer)timerStruct["Timer"]);
			StartCounterEnd();
		}
	}

	public override void StartCounterEnd()
	{
		SMUtil.PlayOneTime(gameObject, m_GameStartSound, new Vector3(), 0.2f);
		SetCarSound(true);
		myCarControl.readUserInput = true;
		m_IsStartInput = true;
		pauseBtn.active = true;
		MainText.active = false;
		MakeMunje();
	}

	// ---- questions ----
	/// <summary>
	/// Shows a random question of question_tbl with its answers (answer1..3, the right one numbered
	/// by correct) as boxes on the positions of one pattern, plus the pattern's shield items. The AI
	/// cars head for the correct box.
	/// </summary>
	public virtual void MakeMunje()
	{
		if(gameOver)
			return;
		m_Munje = DrawMunje();
		m_QuestionLabel.text = LangText(m_Munje["question"]);

		Vector3[] positions = m_AnswerPosition.GetPositions();
		int correct = (int)m_Munje["correct"] - 1;
		for(int i = 0; i < positions.Length && m_Munje.ContainsKey("answer" + (i + 1)); i++) {
			GameObject box = Instantiate(Resources.Load("AnswerBox"), positions[i], Quaternion.identity) as GameObject;
			box.transform.parent = m_AnswerBoxRoot.transform;
			UILabel label = (UILabel)box.GetComponentInChildren(typeof(UILabel));
			if(label != null)
				label.text = LangText(m_Munje["answer" + (i + 1)]);
			AnswerBoxCollision2 col = (AnswerBoxCollision2)box.GetComponentInChildren(typeof(AnswerBoxCollision2));
			col.setGameMain(gameObject);
			if(i == correct)
				col.SetCoinCount(1);
		}
		m_CorrectPos = int.Parse(m_AnswerPosition.GetPattern()[correct]);

		Vector3[] shields = m_AnswerPosition.GetShieldPositions();
		if(shields != null)
			foreach(Vector3 pos in shields)
				(Instantiate(Resources.Load("ShieldItem"), pos, Quaternion.identity) as GameObject).transform.parent = m_AnswerBoxRoot.transform;

		foreach(GameObject car in Cars) {
			CarExternalInputSMAI ai = (CarExternalInputSMAI)car.GetComponent(typeof(CarExternalInputSMAI));
			if(ai != null && m_CorrectPos < m_AINet.answerList.Length)
				ai.SetTarget(m_AINet.answerList[m_CorrectPos]);
		}
	}

	/// <summary>
	/// A random question of question_tbl.
	/// </summary>
	public virtual Hashtable DrawMunje()
	{
		kRacingDB db = (kRacingDB)sharedData.GetComponent(typeof(kRacingDB));
		ArrayList munjeList = db.readQuestionTable(string.Empty);
		return munjeList[Random.Range(0, munjeList.Count)] as Hashtable;
	}

	/// <summary>
	/// Texts hold one entry per language split by ':'.
	/// </summary>
	public static string LangText(object text)
	{
		string[] langs = ((string)text).Split(':');
		return langs[Mathf.Min((int)ChangeLanguagePack.language, langs.Length - 1)];
	}

	/// <summary>
	/// A car drove through the correct box (the boxes are gone): mark it on the board and show the
	/// next question shortly.
	/// </summary>
	public virtual void clearMunje(GameObject car)
	{
		m_RankingBoard.CurrectAnswer(car);
		m_QuestionLabel.text = string.Empty;
		SMUtil.Callback(gameObject, m_NextMunjeDelay, "MakeMunje");
	}

	/// <summary>
	/// A wrong box that was hit disappears for a while, so the car cannot hit it again at once.
	/// </summary>
	public virtual void RespawnAnser(GameObject box)
	{
		box.SetActiveRecursively(false);
		StartCoroutine(Respawn(box));
	}

	public virtual IEnumerator Respawn(GameObject box)
	{
		yield return new WaitForSeconds(m_RespawnTime);
		if(box != null && !gameOver)
			box.SetActiveRecursively(true);
	}

	public virtual void SetActiveXMark(GameObject car)
	{
		if(car == myCar && m_XMark != null) {
			m_XMark.active = true;
			SMUtil.Callback(gameObject, 1, "HideMarks");
		}
	}

	public virtual void ActiveCoinMark(int count)
	{
		GameObject mark = count > 0 ? m_CoinMarkPlus : m_CoinMarkMinus;
		if(mark != null) {
			mark.active = true;
			SMUtil.Callback(gameObject, 1, "HideMarks");
		}
	}

	public virtual void HideMarks()
	{
		foreach(GameObject mark in new GameObject[] { m_XMark, m_CoinMarkPlus, m_CoinMarkMinus })
			if(mark != null)
				mark.active = false;
	}

	/// <summary>
	/// A car lost a coin: every row moves up past the rows it now beats.
	/// </summary>
	public virtual void RankingBoardUpdate()
	{
		for(int i = 0; i < RankingBoard.MAX_SIZE; i++)
			if(m_RankingBoard.rankTest[i].myUser != null)
				m_RankingBoard.Sort(m_RankingBoard.rankTest[i].myUser);
	}

	public virtual void WaterHazard()
	{
		m_WaterHazardEff.EffStart();
	}

	public virtual void EnterRaderArea()
	{
		m_RaderUI.SetActiveRecursively(true);
	}

	public virtual void ExitRaderArea()
	{
		m_RaderUI.SetActiveRecursively(false);
	}

	// ---- end of the race ----
	/// <summary>
	/// A car has seven coins: the race ends, the cars stop and the result follows.
	/// </summary>
	public virtual void CalldGameClear(bool isMyCar)
	{
		if(gameOver)
			return;
		gameOver = true;
		myCarControl.readUserInput = false;
		foreach(GameObject car in Cars) {
			CarControl carControl = (CarControl)car.GetComponent(typeof(CarControl));
			carControl.motorInput = 0;
			carControl.brakeInput = 1;
			if(car.GetComponent(typeof(CarExternalInputSMAI)) != null)
				Destroy(car.GetComponent(typeof(CarExternalInputSMAI)));
			((CarGameLogic)car.GetComponent(typeof(CarGameLogic))).interceptAvable = false;
		}
		m_AnswerBoxRoot.BroadcastMessage("setGameOver", SendMessageOptions.DontRequireReceiver);
		showResult(isMyCar);
		SMUtil.MakeTimer(gameObject, 3, "StageClearTimerFire", null);
	}

	public override void showResult(bool isMyCar)
	{
		GameObject result = isMyCar ? m_ResultWinner : m_ResultRaceOver;
		if(result != null)
			result.active = true;
		if(m_BGM_Sound != null)
			m_BGM_Sound.Stop();
	}

	public override void StageClearTimerFire()
	{
		m_GameGui.SetActiveRecursively(false);
		SMUtil.cancelDialog();
		m_ResultGui.SetActiveRecursively(true);
		((GameResultGUI)m_ResultGui.GetComponent(typeof(GameResultGUI))).SetRank();
	}

	/// <summary>
	/// The result's OK: back to the lounge.
	/// </summary>
	public override void GameSceneOver()
	{
		Destroy(m_LoadedCar);
		Application.LoadLevel("KLounge");
	}
}
