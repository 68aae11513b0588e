/*
 * Runs one racing car's game state: its beads (coins), lap times, checkpoint progress, face
 * decorations and wrong-answer effects. Answers and car-to-car collisions change the bead count.
 * On WIFI games only the server acts, and on online games only the host; they broadcast the change
 * through the network loader instead of applying it. Each change then calls the Smart or WSmart
 * game main, chosen by m_GameMode, to update the ranking, show coin marks or end the game. Update
 * runs the hammer and star effects timed from WrongAnswerAnimation, and checkpoint setters feed
 * the distance and reverse-direction checks.
 */
using UnityEngine;

[System.Serializable]
public class CarGameLogic : MonoBehaviour {
	private const int DECO_HAPPY = 1;
	private const int DECO_SICK = 2;
	private const int DECO_SAD = 3;
	private const int DECO_SURPRISE = 4;
	
	public int m_GameMode = 0;		// 0: Smart. 1: Speed. 2:WSmart.
	public int m_Type = 0;			// 0 => player: 1 => ai: 2 => easy_ai: 3 => real_ai
	public const int userType_MyCar = 0, userType_OthersCar = 1, userType_AICar = 2;
	
	public GUIText		beadCount;
	/// <summary>
	/// Bead count, kept between 0 and 7 by increaseBeads and decreaseBeads; reaching 7 ends a Smart
	/// or WSmart game.
	/// </summary>
	public int 			Beads = 0;
	
	public bool			interceptAvable = true;
	
	public RankingBoard	rank	= null;
	public int			checkpoint	= 0;
	public int			lapcount = 0;
	public SpeedGameMain	speedGameMain = null;
	public SmartGameMain	smartGameMain = null;		// smartGameMain = the interface to SMAIScene.
	public WSmartGameMain	wsmartGameMain = null;		// wsmartGameMain = the interface to WSMAIScene.
	public WSpeedGameMain	wspeedGameMain = null;		// Speed Mission
	public System.Collections.ArrayList lapTimeRecord  = new System.Collections.ArrayList();		// 각 랩 시간.
	
	public float lapTime = 0;								// 현재까지의 랩 시간.
	public float oldLapTime = 0;							// 이전 랩 시간.
	public float totalLapTime = 0;							// 총 시간.
	public float coinLapTime = 120;							// 코인을 가지고 있는 시간.	
	
	public bool m_isMyCar	= false;
	public SMTimer m_WrongAnswerTimer;

	public CoinParent coinParent;
	
	public GameObject m_PassedCheckPoint;
	public GameObject m_ReverseDirCheckPoint;
		
	public bool			m_CoconutDelay	= false;
	
	public GameObject	hammerGObject	= null;		// Hammer 효과 게임 오브젝트.
	/// <summary>
	/// Pool of star objects built by showStar; it only grows, and unused entries are deactivated
	/// rather than destroyed.
	/// </summary>
	System.Collections.ArrayList starList = new System.Collections.ArrayList();
	float fallStarTime = 0;
	public int maxStarNum = 10;
	float wrongTime = 0;				// 오답 시 행동 별 이펙트들을 띄우기 시작한 시간. 후에 Hammer, starFalling 관리함. 본 값이 0이면 어느 것도 하지 않음.
	public AudioClip m_HammerAudio;
	
	public bool m_GameClear;
	public bool m_SpeedGameRetire;
	public int m_SpeedGameRank;
	
	public int m_CarType;
	
	private GameObject StarOrigin = null;
	private GameObject CoinMoving = null;
	
	public GameObject m_CarDecoEye = null;
	public GameObject m_CarDecoMouth = null;
	
	private CarDecorate m_DecoEye = null;
	private CarDecorate m_DecoMouth = null;
	
	public bool		m_BoosterEnable = true;
	
	private NetworkLevelLoad m_NetComp = null;
	private SharedData	m_SharedData = null;
	public int m_SpawnIdx = 0;
	
	public bool m_Connected = true;
	public double m_FirstBeadGetTime = -1;
	public bool m_MissionHit = false;
	public bool m_NoSteal = false;
	public bool isMSmart = false;
	public bool isMSteel = false;
	
	public void setSpawnIdx(int spawnIdx) {
		m_SpawnIdx = spawnIdx;
	}
	
	public int getSpawnIdx() {
		return m_SpawnIdx;
	}
	
	/// <summary>
	/// Applies the cap before SetCoinLapTime, the ranking sort and the coin display. Example: Beads
	/// 5 with count 3 gives 8, clamped to 7, and since 7 &gt; 6 the game main is told the game is
	/// cleared. Any m_GameMode other than 0 goes to wsmartGameMain.
	/// </summary>
	public void increaseBeads(int count) {
		SetDeco(DECO_HAPPY);
		Beads += count;

		if (Beads > 7) 
			Beads = 7;
		
		SetCoinLapTime();
		
		rank.Sort(gameObject);
		
		coinParent.increaseCoin(count);
		
		if (Beads > 6) {
			if(m_GameMode == 0)
				smartGameMain.CalldGameClear(m_isMyCar);
			else
				wsmartGameMain.CalldGameClear(m_isMyCar);
		}
	}
	
	/// <summary>
	/// Does nothing at zero beads, so a loser can never go negative; unlike increaseBeads it
	/// refreshes the board through the game main instead of rank.Sort.
	/// </summary>
	public void decreaseBeads() {
		if(Beads > 0) {
			SetDeco(DECO_SAD);
			Beads--;
			coinParent.decreaseCoin(1);
			SetCoinLapTime();
			
			if(m_GameMode == 0)
				smartGameMain.RankingBoardUpdate();
			else
				wsmartGameMain.RankingBoardUpdate();
		}
	}
	
	public void setInterceptAvable(bool val) {
		interceptAvable = val;
	}
	
	/// <summary>
	/// Time.time of this car's last loss in transferCoin; OnCollisionEnter will not take another
	/// bead from this car within 3 seconds of it.
	/// </summary>
	public float lastDecreaseTime = 0;
	
	/// <summary>
	/// Called on the winner with the loser's object. The loser loses its bead through SendMessage
	/// and its lastDecreaseTime is stamped, which holds off further steals for 3 seconds. The
	/// winner's gain goes through SMUtil.MakeTimer naming increaseBeadsCB rather than a direct
	/// increaseBeads call.
	/// </summary>
	public void transferCoin(GameObject loserGO) {
		
		GameObject winnerGO = gameObject;
		
		CarGameLogic winner = winnerGO.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
		CarGameLogic loser = loserGO.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
		
		loserGO.SendMessage("decreaseBeads");
		loser.lastDecreaseTime = Time.time;
		SMUtil.MakeTimer(winnerGO, 1f, "increaseBeadsCB", 1);
		
		// In the MSmart scene the SteelCoin counter also moves: -1 on the loser now and +1 on the
		// winner through the same kind of timer.
		if (isMSmart) {
			loserGO.SendMessage("SteelCoin",  -1);
			SMUtil.MakeTimer(winnerGO, 1f, "SteelCoin", 1);
			SMDebug.Log(string.Format("transferCoin {0}", transform.parent.name));
		}
		
		coinMoveAnimation(winnerGO, loserGO);
		
		if(m_GameMode == 0) {	// Smart Game.
			if(winner.m_Type == userType_MyCar)
				smartGameMain.ActiveCoinMark(1);
			
			if(loser.m_Type == userType_MyCar)
				smartGameMain.ActiveCoinMark(-1);
		}
		else {	// WSmart Game.
			if(winner.m_Type == userType_MyCar)
				wsmartGameMain.ActiveCoinMark(1);
			
			if(loser.m_Type == userType_MyCar)
				wsmartGameMain.ActiveCoinMark(-1);
		}
	}
	
	/// <summary>
	/// Spawns the collision effect under the car's CollidersBody/Trigger child. It only spawns when
	/// that child has no children, so a car shows at most one effect at a time.
	/// </summary>
	public void colCar(GameObject winnerGO) {
		Transform trigger = winnerGO.transform.FindChild("CollidersBody").FindChild("Trigger");
		
		if(trigger != null && m_ColAnimPrefab != null) {
			if(trigger.childCount == 0) {
				GameObject effect = NGUITools.AddChild(trigger.gameObject, m_ColAnimPrefab);
				effect.transform.localPosition = new Vector3(0.0007065362f, -1.43f, -0.4014586f);
			}
		}
	}
	
	private GameObject m_ColAnimPrefab;
	public string m_MyCarName;
	
	public KRacerClient m_KRacerClient = null;	//KRacer Server
	
	public string m_NetUID;
	
	/// <summary>
	/// Loads the player nickname, which is later compared with the parent object's name to decide
	/// whether to vibrate. It also prepares the collision effect template inactive and flags MSmart
	/// mode from the scene name.
	/// </summary>
	public void Awake() {
		GameObject sd = GameObject.Find("/SharedData");
		if(sd)
			m_SharedData = (SharedData)sd.GetComponent(typeof(SharedData));
			
		if(m_SharedData) {
			m_MyCarName = m_SharedData.getData("NickName") as string;
		}
		else
			SMDebug.LogWarning("sharedData is NULL!");
		
		m_ColAnimPrefab = Object.Instantiate(Resources.Load("Ef_Event_CarCol_01")) as GameObject;
		if(m_ColAnimPrefab == null)
			SMDebug.Log("Cannot Find (Assets/Resources/Ef_Event_CarCol_01)");
		
		m_ColAnimPrefab.SetActiveRecursively(false);
		string nextScene = string.Empty;
		if ( m_SharedData )
			nextScene = m_SharedData.getData("nextScene") as string;
		
		if (nextScene != null && nextScene.Equals("MSmart")) {
			isMSmart = true;
			
			// m_isMyCar is read here in Awake, so it only enables isMSteel if it is already true
			// by then.
			if (m_isMyCar) {
				isMSteel = true;
			}
		}
	}
	
	/// <summary>
	/// Looks up the hammer effect and decoration components. It finds the online client once;
	/// OnCollisionEnter and CorrectAnswer look it up again if it is still missing.
	/// </summary>
	public void Start() {
		if(hammerGObject)
			hammerGObject.SetActiveRecursively(false);
		else {
			hammerGObject = GameObject.Find("Ef_Obj_Squeaky_01full");
			if(hammerGObject)
				hammerGObject.SetActiveRecursively(false);
		}
		
		if(m_CarDecoEye != null)
			m_DecoEye = m_CarDecoEye.GetComponent(typeof(CarDecorate)) as CarDecorate;
		
		if(m_CarDecoMouth != null)
			m_DecoMouth = m_CarDecoMouth.GetComponent(typeof(CarDecorate)) as CarDecorate;
		
		GameObject onlineNetworkObject = GameObject.Find("/NetConnection/OnlineNetwork");
		if(null != onlineNetworkObject)
			m_KRacerClient = onlineNetworkObject.GetComponent(typeof(KRacerClient)) as KRacerClient;
		
		// In observer mode the network rigidbody interpolates 0.5 seconds back.
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(m_SharedData.getData("ObserverMode"))) {
			NetworkRigidbody netRigidbody = (NetworkRigidbody)GetComponent(typeof(NetworkRigidbody));
			if(null != netRigidbody) {
				SMDebug.Log("observer mode set interpolation: 0.5f");
				netRigidbody.m_InterpolationBackTime = 0.5f;
			}
			else
				SMDebug.Log("NOT observer mode interpolation: 0.1f");
		}
	}
	
	/// <summary>
	/// Both eye and mouth updates depend on m_CarDecoEye being assigned; a mouth without an eye
	/// object gets no face change.
	/// </summary>
	public void SetDeco(int idx) {
		if(m_CarDecoEye != null) {
			if(m_DecoEye != null)
				m_DecoEye.SetCarDeco(idx);
			else
				SMDebug.LogWarning("m_DecoEye not exist!");
			
			if(m_DecoMouth != null)
				m_DecoMouth.SetCarDeco(idx);
			else
				SMDebug.LogWarning("m_DecoMouth not exist!");
		}
	}
	
	public void SetDecoTime(int idx, float time) {
		if(m_CarDecoEye != null) {
			if(m_DecoEye != null)
				m_DecoEye.SetCarDecoTime(idx, time);
			
			if(m_DecoMouth != null)
				m_DecoMouth.SetCarDecoTime(idx, time);
		}
	}
	
	public void ResetDecoTime() {
		if(m_CarDecoEye != null) {
			if(m_DecoEye != null)
				m_DecoEye.ResetTime();
			
			if(m_DecoMouth != null)
				m_DecoMouth.ResetTime();
		}
	}
					
	public bool lowShieldMode = false;
	
	/// <summary>
	/// Bead steals and bump effects are decided by the machine with authority only. That is the
	/// server on WIFI, and the host online, or any machine when no online client can be found.
	/// Other machines return early and wait for the broadcast messages.
	/// </summary>
	public void OnCollisionEnter(Collision collision) {
		
		bool transferAllowed = true;
		
		SetDeco(DECO_SURPRISE);
		
		// transferAllowed is always true, so this returns whenever m_NoSteal is set, after the
		// surprised face is shown.
		if (	m_NoSteal == transferAllowed) {
			return;
		}
		
		//server must excute this method
		if( SMUtil.isWIFIGame() && !Network.isServer )
			return;
		
		if (SMUtil.isONLINEGame())
		{
			if(null == m_KRacerClient)
			{
				SMDebug.LogWarning("m_KRacerClient is null, so find it again!");
				
				//findout KRacerClient in OnlineNetwork
				GameObject onlineNetworkObject = GameObject.Find("/NetConnection/OnlineNetwork");
				if(null != onlineNetworkObject)
				{
					m_KRacerClient = onlineNetworkObject.GetComponent(typeof(KRacerClient)) as KRacerClient;
				}
				
				if(null == m_KRacerClient)
					SMDebug.LogWarning("m_KRacerClient is null: Failed to find KRacerClient!");
			}
			
			if( (null != m_KRacerClient) && !m_KRacerClient.isHost)
				return;
		}
		
		if(interceptAvable == false)
			return;
		
		bool isRegularCollision = false;
		GameObject winnerGO		= null;
		GameObject loserGO		= null;
		CarGameLogic loser		= null;
		bool isTransferCoin = true;
		Vector3 contactPoint = new Vector3();
		int contactCnt = 0;
		
		int contactIdx=default(int);
		
		// A contact counts when this car's collider is tagged Player or named Trigger, and its
		// grandparent is this car. If the other collider matches the same way, the collision is
		// regular. Loser and contactIdx come from the last such contact, and the contact points
		// are summed for averaging.
		for( int i=0 ; i < collision.contacts.Length ; i++ ) {
			if(collision.contacts[i].thisCollider.tag != "Player" && collision.contacts[i].thisCollider.name != "Trigger")
				continue;
			
			winnerGO = collision.contacts[i].thisCollider.transform.parent.transform.parent.gameObject;

			if(winnerGO != gameObject)
				continue;
			
			if( collision.contacts[i].otherCollider.tag == "Player" || collision.contacts[i].otherCollider.name == "Trigger" ) {
				isRegularCollision = true;
				loserGO = collision.contacts[i].otherCollider.transform.parent.transform.parent.gameObject;
				loser = loserGO.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
				contactPoint += collision.contacts[i].point;
				
				contactIdx = i;
				
				contactCnt++;
			}
			
			
			if(winnerGO.transform.parent.name == m_MyCarName) {	// 내 차일 경우엔 핸드폰 진동.
				if(collision.contacts[i].otherCollider.tag == "Vibrator") {
					SMUtil.VibrateDevice();
				}
			}
		}
		
		// When no contact matched, contactCnt is 0 and the result is NaN, but the next line
		// returns before it is used.
		contactPoint /= contactCnt;
		
		if(!isRegularCollision) return;
		
		// Rigidbody speed in m/s times 3.6 gives km/h; 5 m/s is 18 km/h, which passes the 10 km/h
		// threshold below.
		float winnerKmh = winnerGO.rigidbody.velocity.magnitude * 3.6f;
		float loserKmh = loserGO.rigidbody.velocity.magnitude * 3.6f;
		
		Vector3 winnerPos = winnerGO.rigidbody.position;
		Vector3 loserPos = loserGO.rigidbody.position;
		float winnerDot = Vector3.Dot((contactPoint - winnerPos).normalized, transform.forward);
		float loserDot = Vector3.Dot((contactPoint - loserPos).normalized, loserGO.transform.forward);
		
		// A dot product above 0.707 (cos 45°) means the average contact lies within about 45° of
		// the car's forward axis, so side 0 is the front and side 1 is anything else.
		int winnerSide = winnerDot > 0.707f ? 0 : 1;
		int loserSide = loserDot > 0.707f ? 0 : 1;
		
		NetworkLevelLoad netWifi = null;
		NetworkLevelLoad_Online netOnline = null;
		
		// A steal needs all of these: this car hits with its front while the loser is struck
		// elsewhere, at over 10 km/h, with the loser not robbed in the last 3 seconds and holding
		// at least one bead. If the loser's FrontEffectRenderer is rendered, the shield is
		// destroyed instead of a bead being taken.
		if (winnerSide == 0 && loserSide == 1) {
			if (winnerKmh > 10) {
				if ( (Time.time - loser.lastDecreaseTime) > 3 ) {
					if (loser.Beads > 0) {
						if (SMUtil.isWIFIGame()) {
							netWifi = (NetworkLevelLoad)GameObject.Find("/NetConnection/WifiNetwork").gameObject.GetComponent(typeof(NetworkLevelLoad));
							
							if (((FrontEffectRenderer)loserGO.GetComponentInChildren(typeof(FrontEffectRenderer))).isRendered) {
								netWifi.wifi_broadcastMsg("wifi_destroyShield", getSpawnIdx().ToString(), loser.getSpawnIdx().ToString(), true);
							}
							else {
								netWifi.wifi_broadcastMsg("wifi_transferCoin", getSpawnIdx().ToString(), loser.getSpawnIdx().ToString(), true);
							}
						}
						else if (SMUtil.isONLINEGame()) {
							netOnline = (NetworkLevelLoad_Online)GameObject.Find("/NetConnection/OnlineNetwork").gameObject.GetComponent(typeof(NetworkLevelLoad_Online));
							
							if (((FrontEffectRenderer)loserGO.GetComponentInChildren(typeof(FrontEffectRenderer))).isRendered) {
								netOnline.wifi_broadcastMsg("wifi_destroyShield", getSpawnIdx().ToString(), loser.getSpawnIdx().ToString(), true);
							}
							else {
								netOnline.wifi_broadcastMsg("wifi_transferCoin", getSpawnIdx().ToString(), loser.getSpawnIdx().ToString(), true);
							}
						}
						else {
							// Local game: every shield renderer on the loser is switched off at
							// once, so a single hit removes the whole shield.
							if (((FrontEffectRenderer)loserGO.GetComponentInChildren(typeof(FrontEffectRenderer))).isRendered) {
								Component[] shields = loserGO.GetComponentsInChildren(typeof(FrontEffectRenderer));
								
								foreach(FrontEffectRenderer shield in shields)
									shield.isRendered = false;
							}
							else {
								transferCoin(collision.gameObject);
							}
							
						}
					}
					
				}
			}
		}
		
		// Runs for any front hit over 10 km/h, whether or not a steal happened. It vibrates for
		// the local player's car and broadcasts or plays the bump effect.
		if (winnerSide == 0) {
			if (winnerKmh > 10) {
				if(isRegularCollision == true) {
					
					if(transform.parent.name == m_MyCarName) {	// 내 차일 경우엔 핸드폰 진동.
						SMUtil.VibrateDevice();
					}
					
					if (SMUtil.isWIFIGame()) {
						if(null == netWifi)
							netWifi = (NetworkLevelLoad)GameObject.Find("/NetConnection/WifiNetwork").gameObject.GetComponent(typeof(NetworkLevelLoad));
						netWifi.wifi_broadcastMsg("wifi_colCar", getSpawnIdx().ToString(), loser.getSpawnIdx().ToString(), true);
					}
					else if (SMUtil.isONLINEGame()) {
						if(null == netOnline)
							netOnline = (NetworkLevelLoad_Online)GameObject.Find("/NetConnection/OnlineNetwork").gameObject.GetComponent(typeof(NetworkLevelLoad_Online));
						netOnline.wifi_broadcastMsg("wifi_colCar", getSpawnIdx().ToString(), loser.getSpawnIdx().ToString(), true);
					}
					else {
						// In mission-hit mode the last matching contact is passed to the MSmart
						// main at most once per collision.
						if (m_MissionHit) {
							if (isTransferCoin) {
								MSmartGameMain msmart = (MSmartGameMain)smartGameMain;
								msmart.HitUpdate(collision.contacts[contactIdx]);
								isTransferCoin = false;
							}
						}
						
						colCar(gameObject);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Target of the timer set up in transferCoin; the int argument is the bead count to add.
	/// </summary>
	public void increaseBeadsCB(int count) {
		increaseBeads(count);
		SetDeco(DECO_HAPPY);
	}
	
	/// <summary>
	/// Only the car flagged isMSteel in Awake forwards the count to the MSmart main.
	/// </summary>
	public void SteelCoin(int num) {
		if (isMSteel) {
			MSmartGameMain msmart = (MSmartGameMain)smartGameMain;
			msmart.SteelCoin(num);
		}
	}
	
	public string getUserInfo() {
		return this.transform.parent.name;
	}
	
	/// <summary>
	/// Stores the split for the lap just finished. Example: lapTime 95 and oldLapTime 40 records
	/// 55, and the next lap is measured from 95. Ignored once the race is cleared or retired.
	/// </summary>
	public void increaseLapCount() {
		if(m_GameClear == false) {
			lapcount++;
			lapTimeRecord.Add(lapTime - oldLapTime);
			oldLapTime = lapTime;
			if(speedGameMain != null) {
				speedGameMain.increaseLapCount(gameObject);
			}
			else if(wspeedGameMain != null) {
				wspeedGameMain.increaseLapCount(gameObject);
			}
		}
	}
	
	public void endLapTime() {
		
		totalLapTime = lapTime;	
	}
	
	/// <summary>
	/// Setting m_GameClear stops UpdateLapTime from adding, so totalLapTime and lapTime stay equal
	/// from here on.
	/// </summary>
	public void GameClear() {
		m_GameClear = true;
		m_SpeedGameRetire = false;
		endLapTime();
	}
	
	public void Retire() {
		m_GameClear = true;
		m_SpeedGameRetire = true;
		endLapTime();
	}
	
	public void SetSpeedRank(int speedRank) {
		m_SpeedGameRank = speedRank;
	}
	
	/// <summary>
	/// Only game modes 0 and 2 react, and only for the local player's car; mode 1 ignores water
	/// hazards.
	/// </summary>
	public void FireWaterHazard() {
		
		if(m_GameMode == 0 && m_Type == userType_MyCar && smartGameMain != null)
			smartGameMain.WaterHazard();
		
		if(m_GameMode == 2 && m_Type == userType_MyCar && wsmartGameMain != null)
			wsmartGameMain.WaterHazard();
	}
	
	/// <summary>
	/// Any mode other than 0 is sent to wsmartGameMain; non-player cars are ignored.
	/// </summary>
	public void EnterRaderArea() {
		if(m_isMyCar) {
			if(m_GameMode == 0) {	// Smart Game.
				smartGameMain.SendMessage("EnterRaderArea");
			}
			else {	// WSmart Game.
				wsmartGameMain.SendMessage("EnterRaderArea");
			}
		}
	}
	
	public void ExitRaderArea() {
		if(m_isMyCar) {
			if(m_GameMode == 0) {	// Smart Game.
				smartGameMain.SendMessage("ExitRaderArea");
			}
			else {	// WSmart Game.
				wsmartGameMain.SendMessage("ExitRaderArea");
			}
		}			
	}
	
	// --------------------------- Illness. ---------------------------
	public void WrongAnswerAnimation() {
		SetDecoTime(DECO_SICK, 4);
		wrongTime = Time.time;
		if(hammerGObject) {
			hammerGObject.SetActiveRecursively(true);
			hammerGObject.animation.Play();
		}
		else
			SMDebug.LogWarning("Car's hammer game object is NULL!");
		
		WrongAnswerStop stop = gameObject.AddComponent("WrongAnswerStop") as WrongAnswerStop;
		stop.FreezeTime = 1;
	}

	/// <summary>
	/// When the car is not touching the ground, the animation is handed to SMUtil.Callback with 1f
	/// instead of starting now; vibration happens either way for the local car.
	/// </summary>
	public void WrongAnswer() {
		CarControl carControl = (CarControl)gameObject.GetComponent(typeof(CarControl));
		if(carControl.isGroundHit()) {
			WrongAnswerAnimation();
		}
		else {
			SMUtil.Callback(gameObject, 1f, "WrongAnswerAnimation");
		}

		if(transform.parent.name == m_MyCarName) {	// 내 차일 경우엔 핸드폰 진동.
			SMUtil.VibrateDevice();
		}
	}
	
	/// <summary>
	/// Applies beads locally; this is the path used by local games. AI cars of type 2 or 3 notify
	/// their input component. The player's own car in MSmart also reports the count to the Smart
	/// main.
	/// </summary>
	public void doIncreaseCoin(int count) {
		increaseBeads(count);
		
		if(m_isMyCar == false) {
			if(m_Type == userType_AICar || m_Type == 3) {	
				CarExternalInputSMAI carInput = gameObject.GetComponent(typeof(CarExternalInputSMAI)) as CarExternalInputSMAI;
				if(carInput)
					carInput.Touched();
				else {
					SharedData sd = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
						
					if( !Boo.Lang.Runtime.RuntimeServices.ToBool(sd.getData("ObserverMode")) )
						SMDebug.LogWarning("carInput is NULL!");
				}
			}
		}
		
		if(m_isMyCar == true) {
			if (isMSmart) {
				smartGameMain.SendMessage("AnswerCoin", count);
				SMDebug.Log(string.Format("AnswerCoin {0} => {1}", transform.parent.name, count));
			}
		}
	}
	
	/// <summary>
	/// The first-bead timestamp is taken on every machine, before the authority checks. After that
	/// only the WIFI server or online host goes on: network games broadcast a buffered increaseCoin
	/// message, and local games apply doIncreaseCoin directly.
	/// </summary>
	public void CorrectAnswer(int count) {
		
		if (m_FirstBeadGetTime < 0) m_FirstBeadGetTime = Network.time;
		
		SharedData sd = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		
				
		if( SMUtil.isWIFIGame() && !Network.isServer) return;
			
		if( SMUtil.isONLINEGame() && null == m_KRacerClient)
			m_KRacerClient = GameObject.Find("/NetConnection/OnlineNetwork").GetComponent(typeof(KRacerClient)) as KRacerClient;
		
		if( SMUtil.isONLINEGame() && !m_KRacerClient.isHost) return;
					
		CarGameLogic cgl = (CarGameLogic)gameObject.GetComponent(typeof(CarGameLogic));
		
		if (SMUtil.isWIFIGame()) {
			SMDebug.Log("WIFI correctAnswer event fired! : " + gameObject.name);
			NetworkLevelLoad netWifi = (NetworkLevelLoad)GameObject.Find("/NetConnection/WifiNetwork").gameObject.GetComponent(typeof(NetworkLevelLoad));
			netWifi.wifi_broadcastBufMsg("wifi_increaseCoin", cgl.getSpawnIdx().ToString(), count.ToString(), true);
		}
		else if (SMUtil.isONLINEGame()) {
			SMDebug.Log("ONLINE correctAnswer event fired! : " + gameObject.name);
			NetworkLevelLoad_Online netWifi = (NetworkLevelLoad_Online)GameObject.Find("/NetConnection/OnlineNetwork").gameObject.GetComponent(typeof(NetworkLevelLoad_Online));
			netWifi.wifi_broadcastBufMsg("wifi_increaseCoin", cgl.getSpawnIdx().ToString(), count.ToString(), true);
		}
		else {
			doIncreaseCoin(count);
		}
	}
	
	/// <summary>
	/// Timeline from wrongTime T: once T+0.9 s has passed, the stars appear and the hammer sound
	/// plays. The fallStarTime guard makes this happen once. After T+1 s the hammer is hidden and
	/// wrongTime is cleared, and 3 s after the stars appeared they are hidden. Example: T = 10
	/// gives stars near 10.9, hammer gone after 11, stars gone after about 13.9.
	/// </summary>
	public void Update() {
		if(hammerGObject && 0 < wrongTime) {
			if((Time.time - wrongTime) > 1) {	// 1 초가 지나면 망치를 감추고 타이머를 클리어.			
				hammerGObject.animation.Stop();
				hammerGObject.SetActiveRecursively(false);
				wrongTime = 0;
			}
			else {
				if (fallStarTime <= 0.01f && (Time.time - wrongTime) > 0.9f) {
					showStar(maxStarNum);
					fallStarTime = Time.time;
					SMUtil.PlayOneTime(gameObject, m_HammerAudio, new Vector3(), 0.2f);
				}
			}
		}
		
		if( 0 < fallStarTime && (Time.time - fallStarTime) > 3 ) {	// 3초뒤에 일순 별을 감춤.			
			showStar(0);
			fallStarTime = 0;
		}
	}
	
	/// <summary>
	/// A forward crossing moves both the progress checkpoint and the direction reference.
	/// </summary>
	public void setPassedCheckPoint(GameObject cp) {
		m_PassedCheckPoint = cp;
		m_ReverseDirCheckPoint = cp;
	}
	
	/// <summary>
	/// Always moves the direction reference to cp. It also moves the progress checkpoint only when
	/// the old reference is a crossroads, or lists the current passed point among its next points,
	/// and the passed point is not the start. Relies on m_PassedCheckPoint having been set
	/// alongside the reference.
	/// </summary>
	public void setReverseDirCheckPoint(GameObject cp) {
		bool doit = false;
				
		if(m_ReverseDirCheckPoint) {
			CheckPoint passed = m_PassedCheckPoint.GetComponent(typeof(CheckPoint)) as CheckPoint;
			CheckPoint reverse = m_ReverseDirCheckPoint.GetComponent(typeof(CheckPoint)) as CheckPoint;
			if(passed.startPoint == true) {
				doit = false;
			}
			else if(reverse.m_Crossroads == true) {
				doit = true;
			}
			else {
				foreach(GameObject pointGO in reverse.m_Next) {
					if(pointGO == m_PassedCheckPoint) {
						doit = true;
						break;
					}
				}
			}
		}
		
		if(doit) {
			m_PassedCheckPoint = cp;
		}
		
		m_ReverseDirCheckPoint = cp;
	}
	
	public GameObject getPassedCheckPoint() {
		return m_PassedCheckPoint;
	}
	
	public GameObject getReverseDirCheckPoint() {
		return m_ReverseDirCheckPoint;
	}
	
	/// <summary>
	/// Straight-line distance to the nearest next checkpoint after the passed one; returns 5000
	/// when there is no passed checkpoint or it has no next points.
	/// </summary>
	public float GetNextDistance() {
		float shortestDist = 5000;
		
		if(m_PassedCheckPoint) {
			CheckPoint pcp = m_PassedCheckPoint.GetComponent(typeof(CheckPoint)) as CheckPoint;
			
			for(var i = 0 ; i < pcp.m_Next.Length ; i++) {
				float dist = Vector3.Distance(transform.position, (pcp.m_Next[i] as GameObject).transform.position);
				if(dist < shortestDist) {
					shortestDist = dist;
				}
			}
		}
		
		return shortestDist;
	}
	
	/// <summary>
	/// The direction is flattened to the horizontal plane. It returns true only when a reference
	/// checkpoint exists, has next points, and every next point lies more than 90° from the car's
	/// heading. One point with a dot product of 0 or more makes it false.
	/// </summary>
	public bool isReverseDir(Vector3 carPos, Vector3 carDir) {
		carDir.y = 0; bool ret = true;
		
		if(m_ReverseDirCheckPoint) {
			CheckPoint rcp = m_ReverseDirCheckPoint.GetComponent(typeof(CheckPoint)) as CheckPoint;
			
			for(var i = 0 ; i < rcp.m_Next.Length ; i++) {
				Vector3 checkPointDir = (rcp.m_Next[i] as GameObject).transform.position - carPos; checkPointDir.y = 0;
				
				if(Vector3.Dot(carDir.normalized, checkPointDir.normalized) >= 0){
					ret = false;
				}
			}
			
			if(rcp.m_Next.Length == 0)
				ret = false;
		}
		else {
			ret = false;
		}
		
		return ret;
	}
	/// <summary>
	/// Adds a Hump component with humpTime 2 and bounceRate 3.5 for the bounce effect.
	/// </summary>
	public void Hump() {
		Hump hump = gameObject.AddComponent("Hump") as Hump;
		hump.humpTime = 2;
		hump.bounceRate = 3.5f;
	}
	
	/// <summary>
	/// 0 hides every pooled star. Any other count first grows the pool to that size, then places
	/// the stars evenly on a 0.4 radius ring around CoinParent and hides the rest. Example: 10
	/// stars are 36° apart, the second at (0.324, 0, 0.235) from the centre.
	/// </summary>
	public void showStar(int starNum) {
		if(StarOrigin == null) {
			StarOrigin = Object.Instantiate(Resources.Load("Star")) as GameObject;
			StarOrigin.active = false;
		}
		
		int i = 0;
		
		if(starNum == 0) {
			for(i = 0 ; i < starList.Count ; i++) {
				(starList[i] as GameObject).active = false;
			}
		}
		else {
			int countStarNum = starNum - starList.Count;
			if(countStarNum > 0) {
				for(i = 0 ; i < countStarNum ; i++) {
					GameObject star = (GameObject)Object.Instantiate(StarOrigin);
					starList.Add(star);
				}
			}
			
			float angle = (Mathf.PI * 2) / starNum;
			float radius = 0.4f;
			Vector3 coinParentPos = gameObject.transform.Find("CoinParent").gameObject.transform.position;
			
			for(i = 0 ; i < starNum ; i++) {
				(starList[i] as GameObject).transform.localPosition = coinParentPos + new Vector3(radius * Mathf.Cos(i * angle), 0, radius * Mathf.Sin(i * angle));
				(starList[i] as GameObject).active = true;
			}
			
			for(i = starNum ; i < starList.Count ; i++) {
				(starList[i] as GameObject).active = false;
			}
		}
	}
	
	// CoinParent좌표를 구함.
	public void coinMoveAnimation(GameObject winner, GameObject loser) {
		if(null == CoinMoving) {
			CoinMoving = Object.Instantiate(Resources.Load("CoinMoving")) as GameObject;
		}
		CoinMove coinMAnim = CoinMoving.GetComponent(typeof(CoinMove)) as CoinMove;
		if(coinMAnim) {
			coinMAnim.targetPosDelta = winner.transform.Find("CoinParent").gameObject.transform.localPosition;
			coinMAnim.targetObj = winner.gameObject;
			coinMAnim.fromObj = loser.gameObject;
			coinMAnim.startTime = Time.time;
			coinMAnim.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Accumulates frame time into the current lap only while the race is not cleared or retired.
	/// </summary>
	public void UpdateLapTime(float time) {
		if(m_GameClear == false)
			lapTime += time;
	}
	
	public void CoconutDelayOff() {
		m_CoconutDelay = false;
	}
	
	public void CoconutStarOut() {
		showStar(0);
	}
	
	/// <summary>
	/// coinLapTime becomes lapTime, capped at 120. It also clears the clear and retire flags, so
	/// any bead change lets lap time run again.
	/// </summary>
	public void SetCoinLapTime() {
		if(lapTime <= 120)
			coinLapTime = lapTime;
		else
			coinLapTime = 120;
		
		m_GameClear = false;
		m_SpeedGameRetire = false;
	}
}
