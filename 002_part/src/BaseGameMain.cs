using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the race mains (the script on the race scene's object "Main"): the HUD and car fields
/// they share, the start countdown, pause / resume / restart / quit (messages from PauseDialog,
/// ConfirmDialog and QuitDialog), and the race steps each mode overrides.
/// </summary>
public class BaseGameMain : MonoBehaviour
{
	public GameObject m_Stage;				// "LoadedStage", kept from the loading scene
	public GameObject m_LoadedCar;			// "LoadedCar": the loaded cars, templates of the race cars
	public GameObject CarRoot;				// parent of the race cars
	public ArrayList Cars = new ArrayList();	// the "Car" object of each race car
	public GameObject myCar;
	public CarControl myCarControl;
	public CarGameLogic myCarLogic;
	public SharedData sharedData;

	public GameObject m_GameGui;
	public GameObject m_ResultGui;
	public GameObject m_RankedCar;
	public GameObject m_Map;
	public GameObject m_ResultWinner;
	public GameObject m_ResultRaceOver;
	public GameObject MainText;
	public UILabel MainTextFontComponent;
	public GameObject pauseBtn;
	public GameObject m_PauseDlg;
	public GameObject bottom;
	public ImageNumber SpeedFontComponent;
	public GameObject driftGage;
	public GameObject boostScreenEff;
	public CarCamera MainCamera;
	public AnimateCounterManager m_CounterManager;	// without one the countdown runs on a timer
	public int m_CountFrom = 3;

	public GameObject leftBtn;
	public GameObject breakBtn;
	public GameObject oldPressedSteerBtn;
	public GameObject oldPressedVelocityBtn;
	public float steer;
	public bool m_TiltMode;
	public float m_TiltSensitivity = 0.5f;
	public float GEARSPEEDMIN = 0.1f;		// compared with squared speeds

	public AudioClip m_CountSound;
	public AudioClip m_GameStartSound;
	public AudioSource m_BGM_Sound;

	public bool IsPause;
	public bool m_IsStartInput;
	public bool m_FireOn;

	/// <summary>
	/// The loaded cars (if the race has them) wake up, so the race cars the mode clones from them in
	/// its Awake are live.
	/// </summary>
	public virtual void Awake()
	{
		sharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		m_Stage = GameObject.Find("LoadedStage");
		m_LoadedCar = GameObject.Find("LoadedCar");
		if(m_LoadedCar != null)
			foreach(Transform car in m_LoadedCar.transform)
				car.gameObject.SetActiveRecursively(true);
	}

	/// <summary>
	/// The loaded cars go back to sleep as templates (kept for a restart and the result), then the
	/// countdown starts.
	/// </summary>
	public virtual void Start()
	{
		if(m_LoadedCar != null)
			foreach(Transform car in m_LoadedCar.transform)
				car.gameObject.SetActiveRecursively(false);
		pauseBtn.active = false;
		if(m_PauseDlg != null)
			m_PauseDlg.SetActiveRecursively(false);
		if(m_BGM_Sound != null)
			m_BGM_Sound.Play();

		if(m_CounterManager != null)
			m_CounterManager.StartCounter();
		else {
			Hashtable timerStruct = new Hashtable();
			timerStruct["TimeLeft"] = m_CountFrom;
			timerStruct["Timer"] = SMUtil.MakeTimer(gameObject, 1, "StartTimerFire", timerStruct);
		}
	}

	public virtual void Update()
	{
		// The device's back key pauses a running race.
		if(Input.GetKeyUp(KeyCode.Escape) && m_IsStartInput && !IsPause)
			pause();
	}

	public virtual ArrayList getNodes() { return null; }
	public virtual void showFinalLap(bool val) {}
	public virtual void StartTimerFire(Hashtable timerStruct) {}
	public virtual void StartCounterEnd() {}
	public virtual void updateLapTime(float waitTime) {}
	public virtual void SetupCheckPoint(CarGameLogic carLogic) {}
	public virtual void SetupCar(GameObject car) {}
	public virtual int GetRankState(GameObject ai) { return 1; }
	public virtual void gameClear() {}
	public virtual void myAIStart() {}
	public virtual void StageClearTimerFire() {}
	public virtual void ResSendSingleRank(string data) {}
	public virtual void GameSceneOver() {}
	public virtual void increaseLapCount(GameObject car) {}
	public virtual void aiSpeedUpdate() {}
	public virtual void updateRank() {}
	public virtual void showResult(bool isMyCar) {}

	/// <summary>
	/// The player's inputs for this physics step (CarControl asks while readUserInput is on): plain
	/// keys and axes here; the speed race reads its on-screen buttons and tilt.
	/// </summary>
	public virtual bool SendInput(CarControl Car, bool reverseRequiresStop, bool brakeRelease)
	{
		float v = Input.GetAxis("Vertical");
		Car.steerInput = Mathf.Clamp(Input.GetAxis("Horizontal"), -1, 1);
		Car.gearInput = v < 0 ? -1 : 1;
		Car.motorInput = Mathf.Abs(v);
		Car.brakeInput = 0;
		Car.handbrakeInput = Mathf.Clamp(Input.GetAxis("Jump"), 0, 1);
		return brakeRelease;
	}
	// ---- pause menu ----
	public virtual void pause()
	{
		IsPause = true;
		Time.timeScale = 0;
		SetCarSound(false);
		bottom.SetActiveRecursively(false);
		pauseBtn.active = false;
		m_PauseDlg.SetActiveRecursively(true);
	}

	public virtual void resume()
	{
		IsPause = false;
		Time.timeScale = 1;
		SetCarSound(true);
	}

	public virtual void SetControlUI()
	{
		bottom.SetActiveRecursively(true);
		pauseBtn.active = true;
	}

	/// <summary>
	/// The confirm dialog was cancelled: back to the pause menu.
	/// </summary>
	public virtual void cancel()
	{
		m_PauseDlg.SetActiveRecursively(true);
	}

	/// <summary>
	/// The race scene loads again; the kept cars and stage make the new race.
	/// </summary>
	public virtual void restart()
	{
		Time.timeScale = 1;
		Application.LoadLevel(Application.loadedLevelName);
	}

	public virtual void quit()
	{
		Time.timeScale = 1;
		Destroy(m_LoadedCar);
		Application.LoadLevel("KLounge");
	}

	public virtual void quitFromPopup()
	{
		quit();
	}

	// ---- helpers the modes share ----
	public virtual void SetCarSound(bool on)
	{
		foreach(GameObject car in Cars) {
			CarSound sound = car.GetComponent(typeof(CarSound)) as CarSound;
			if(sound != null)
				sound.m_enable = on;
		}
	}

	public virtual void switchCam(int view)
	{
		MainCamera.m_View = view;
	}

	public virtual void hideResult()
	{
		if(m_ResultWinner != null)
			m_ResultWinner.active = false;
		if(m_ResultRaceOver != null)
			m_ResultRaceOver.active = false;
	}

	public virtual void BoosterDisable()
	{
		m_FireOn = false;
		myCarControl.motorPerformancePeak = myCarControl.orgMotorPerformancePeak;
		BoosterScrEffOff();
	}

	public virtual void BoosterScrEffOff()
	{
		if(boostScreenEff != null)
			boostScreenEff.SetActiveRecursively(false);
	}
}
