/*
 * Runs a single-player lap race on top of BaseGameMain. Awake counts the track's checkpoints,
 * collects the AI path nodes and clones every car under LoadedCar, then registers each clone
 * through SetupCar into Cars, RankCompareArray and the ranking board. Start lays out the lap-time
 * HUD, and the countdown (StartTimerFire or StartCounterEnd) then sets GameStart and hands Nodes
 * to the AI cars. Each unpaused frame, Update shows the speed, flashes the reverse warning,
 * advances lap times, re-sorts the ranks and scales AI top speeds against the player's progress.
 * When the player finishes, gameClear hands the player's car to AI, and GameSceneOver later stores
 * the results and loads the result scene.
 */
using UnityEngine;
using System;
using System.Collections;


[System.Serializable]
public class SpeedGameMain : BaseGameMain
{
    /// <summary>
    /// Counted in Awake from Track children named "CheckPoint"; CheckPointMax + 1 is the per-lap
    /// unit of the progress score used by aiSpeedUpdate and updateRank.
    /// </summary>
    public int CheckPointMax;
    public SpeedRankingBoard m_RankingBoard;
    /// <summary>
    /// Set once by gameClear; it guards gameClear against running twice and stops the reverse,
    /// lap-time, rank and AI-speed work in Update.
    /// </summary>
    public bool gameOver;

    public GameObject Reverse;

    //--Lap Time
    public GameObject m_LapTime;
    public GameObject Minutes;
    private UILabel MinutesTextFontComponent;

    public GameObject Colon1;

    public GameObject Second;
    private UILabel SecondTextFontComponent;

    public GameObject Colon2;

    public GameObject Millisecond;
    private UILabel MillisecondTextFontComponent;

    //--Lap Counter
    public GameObject m_LapCounter;

    //--Rank
    public GameObject Rank;
    private UILabel RankTextFontComponent;
    public SMTimer LapTimer;
    public int CurrentLapCount = 0;
    /// <summary>
    /// Number of laps a car must complete; Start lowers it to 1 for two named stages, and
    /// increaseLapCount compares it with CarGameLogic.lapcount.
    /// </summary>
    public int MaxLapCount = 2;

    public MiniMap MiniMapCamera;
    /// <summary>
    /// Transforms of the NodePoint children under the stage's AI object, in child order; the same
    /// list object is handed to every AI input and to the player's free run after the race.
    /// </summary>
    public ArrayList Nodes = new ArrayList();
    public int nodesMax = -1;
    /// <summary>
    /// Stays false until the countdown ends; while false, Update does not advance lap times.
    /// </summary>
    public bool GameStart;
    public float StartTime;
    /// <summary>
    /// Holds one CompareRank per registered car; updateRank keeps it ordered with the leader at
    /// index 0, so a car's index here is its zero-based rank.
    /// </summary>
    public ArrayList RankCompareArray = new ArrayList();
    public AudioClip m_ReverseSound;
    public AudioClip m_FinalLapSound;
    public AudioClip m_GameWinnerSound;
    public AudioClip m_GameClearSound;
    protected GameObject m_FinalLap;  //남은 바퀴수
    /// <summary>
    /// Holds -1 while the player is not facing backwards, otherwise the Time.time at which backward
    /// driving began.
    /// </summary>
    public float ReverseTime = -1;

    /// <summary>
    /// Returns the shared list itself, so callers see later additions and share any changes they
    /// make.
    /// </summary>
    public override ArrayList getNodes()
    {
        return Nodes;
    }



    public override void Awake()
    {

        base.Awake();

        GameStart = false;
        GameObject Track = m_Stage.transform.FindChild("Track").gameObject;
        int childCount = Track.transform.GetChildCount();
        // Only direct children of Track whose name is exactly "CheckPoint" are counted; other
        // children are ignored here, although SetupCheckPoint takes Track's first child regardless
        // of its name.
        for (int i = 0; i < childCount; i++)
        {
            GameObject go = Track.transform.GetChild(i).gameObject;
            if (go.name.Equals("CheckPoint"))
                CheckPointMax += 1;
        }

        GameObject AI = m_Stage.transform.FindChild("AI").gameObject;
        childCount = AI.transform.GetChildCount();
        for (int i = 0; i < childCount; i++)
        {
            GameObject go = AI.transform.GetChild(i).gameObject;
            // Node order follows the hierarchy's child order, and AI cars drive the nodes in that
            // order.
            if (go.name.Equals("NodePoint"))
                Nodes.Add(go.transform);
        }

        boostScreenEff = GameObject.Find("BoosterScreenEff");

        m_LoadedCar = GameObject.Find("LoadedCar");
        // Each clone goes through SetupCar, which appends its "Car" child to Cars, so Cars grows
        // by one per prefab.
        childCount = m_LoadedCar.transform.GetChildCount();

        for (int i = 0; i < childCount; i++)
        {
            GameObject prefabCar = m_LoadedCar.transform.GetChild(i).gameObject;
            GameObject Car = Instantiate(prefabCar, prefabCar.transform.position, prefabCar.transform.rotation) as GameObject;
            SetupCar(Car);
        }

        // This second pass runs after every car is set up because myCarControl is only known once
        // SetupCar has met the player's car; it also assumes Cars[i] lines up with the i-th
        // prefab.
        for (int i = 0; i < childCount; i++)
        {
            GameObject Car = Cars[i] as GameObject;
            // The integer Random.Range excludes its upper bound, so the factor is 0.95 to 1.04;
            // with a player maxSpeed of 50 and a roll of -3, an AI car gets 48.5, stored both as
            // its current and as its AI base speed.
            float maxSpeed = myCarControl.maxSpeed * (100 + UnityEngine.Random.Range(-5, 5)) * 0.01f;
            CarControl carControl = Car.GetComponent<CarControl>();
            CarGameLogic carLogic = Car.GetComponent<CarGameLogic>();
            if (carLogic.m_Type != CarGameLogic.userType_MyCar)
            {
                carControl.maxSpeed = maxSpeed;
                carControl.maxSpeedForAI = maxSpeed;
            }
        }

    }


    //-----------------------------------------------
    //START
    //-----------------------------------------------
    public override void Start()
    {
        base.Start();
        sharedData.setData("prevLevel", "SpeedMode");
        // When Screen.height / 800 * 0.9 is at most 1 (screens up to about 888 pixels high), the
        // GUI height is 800 units; taller screens divide 800 by the GUI root's x scale instead.
        float screenMaxWidth = (float)UnityEngine.Screen.height / 800 * 0.9f <= 1.0f ? 800 : 800 / m_GameGui.transform.localScale.x;

        // Converts pixels to GUI units; on a 1280x720 screen with 800 units, rateWidth is about
        // 1.111, the GUI width about 1422, halfWidth about 711 and halfHeight 400.
        float rateWidth = screenMaxWidth / Screen.height;
        float gameGUIWidth = Screen.width * rateWidth;

        float gameGUIHeight = screenMaxWidth;
        float halfHeight = gameGUIHeight * 0.5f;
        float halfWidth = gameGUIWidth * 0.5f;

        SMDebug.Log("halfWidth : " + halfWidth);
        SMDebug.Log("halfWidth : " + halfWidth);

        ////GAME START
        Vector3 textPos = MainText.transform.localPosition;
        textPos.x = 0;
        // Places MainText against the top edge by subtracting half its own height from halfHeight.
        textPos.y = halfHeight - MainText.transform.localScale.y * 0.5f;
        textPos.z = 0;
        MainText.transform.localPosition = textPos;

        // The lap-time digits start from the pause button's position, fixed at x = 90 and moved 5
        // units closer in z.
        textPos = pauseBtn.transform.localPosition;
        textPos.z -= 5;
        textPos.x = 90;
        ////LAP TIME
        //--LAP TIME
        //Minute
        Minutes.transform.localPosition = textPos;
        MinutesTextFontComponent = Minutes.GetComponent<UILabel>();
        //Colon1
        textPos.x += Colon1.transform.localScale.x * 0.7f;
        Colon1.transform.localPosition = textPos;
        //Second
        textPos.x += Second.transform.localScale.x * 0.7f;
        Second.transform.localPosition = textPos;
        SecondTextFontComponent = Second.GetComponent<UILabel>();
        //Colon2
        textPos.x += Colon2.transform.localScale.x * 0.7f;
        Colon2.transform.localPosition = textPos;
        //MilliSecond
        textPos.x += Millisecond.transform.localScale.x * 0.7f;
        Millisecond.transform.localPosition = textPos;
        MillisecondTextFontComponent = Millisecond.GetComponent<UILabel>();

        // All three fields start at "00" until the race clock runs.
        MinutesTextFontComponent.text = string.Format("{0:00}", 0);
        SecondTextFontComponent.text = string.Format("{0:00}", 0);
        MillisecondTextFontComponent.text = string.Format("{0:00}", 0);

        //LAP COUNTER
        textPos = m_LapCounter.transform.localPosition;
        // The lap counter is pinned at (114, -85), and the rank label goes 40 units below it with
        // the same x and z.
        textPos.x = 114;
        textPos.y = -85;
        m_LapCounter.transform.localPosition = textPos;

        //RANK
        textPos.y -= 40;
        Rank.transform.localPosition = textPos;
        this.RankTextFontComponent = Rank.GetComponent<UILabel>();

        // Update shows this warning only after sustained backward driving.
        Reverse.active = false;

        //Final Lap
        m_FinalLap = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Offset - Effect/FinalLap");
        if (m_FinalLap != null)
        {
            FinalLapEff finalLapEff = m_FinalLap.GetComponent<FinalLapEff>();
            // The banner starts 80 units below the top centre. Its target shifts the lap counter's
            // position by (-halfWidth, halfHeight - 60) because, by the paths used here, the
            // counter lives under the top-left anchor while the banner lives under the centre
            // anchor.
            finalLapEff.fromPos = new Vector3(0, halfHeight - 80, 0);
            finalLapEff.toPos = m_LapCounter.transform.localPosition + new Vector3(-halfWidth, halfHeight - 60, 0);
            m_FinalLap.active = false;
        }
        else
        {
            SMDebug.LogWarning("can't find /InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Offset - Effect/FinalLap!!");
        }



        SharedData sharedDataScript = (SharedData)sharedData.GetComponent("SharedData");
        string selectedStage = (string)sharedDataScript.getData("selectedStage");

        // These two stages are one-lap races, and the visible maximum on the lap counter is
        // updated to match.
        if ((selectedStage.Equals("DreamThemePark") == true) || (selectedStage.Equals("TortuousDesertRally") == true))
        {
            UILabel maxlabel = (UILabel)GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - TopLeft/LapCounter/maxcount").GetComponent("UILabel");
            MaxLapCount = 1;
            if (maxlabel != null)
                maxlabel.text = MaxLapCount.ToString();
        }

    }


    /// <summary>
    /// The banner's animation runs both when showing and when hiding; the sound plays only when
    /// showing and only if a clip is assigned.
    /// </summary>
    public override void showFinalLap(bool val)
    {
        if (null != m_FinalLap)
        {
            m_FinalLap.active = val;
            FinalLapEff finalLapEff = m_FinalLap.GetComponent<FinalLapEff>();
            finalLapEff.animate();
            if (val && m_FinalLapSound)
            {
                SMUtil.PlayOneTime(gameObject, m_FinalLapSound, new Vector3(), 1.0f);
            }
        }
        else
        {
            SMDebug.LogWarning("Can't find /InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Offset - Effect/FinalLap!!");
        }
    }

    //-----------------------------------------------
    // UPDATE
    //-----------------------------------------------
    public override void Update()
    {
        base.Update();

        // Skips the whole frame when no time has passed, for instance while Time.timeScale is
        // zero.
        if (Time.deltaTime == 0)
            return;

        if (myCar != null)
        {
            float carSpeed;

            // Speed is taken from the forward and sideways velocity only, ignoring vertical
            // motion, and 3.6 turns metres per second into kilometres per hour.
            float speed = new Vector2(Vector3.Dot(myCar.rigidbody.velocity, myCar.transform.forward), Vector3.Dot(myCar.rigidbody.velocity, myCar.transform.right)).magnitude;
            carSpeed = speed * 3.6f;
            // The display is inflated: below 100 it is multiplied by 1.3, and from 100 on it gets
            // +30, so both sides meet at 130; 20 m/s (72) shows 93 and 30 m/s (108) shows 138.
            if (carSpeed < 100)
                carSpeed = carSpeed * 1.3f;
            else if (100 <= carSpeed)
                carSpeed += 30;

            // The readout only changes while the bottom HUD is active; the cast truncates the
            // value.
            if (!IsPause && bottom.active)
                SpeedFontComponent.SetNumber((int)carSpeed);
        }

        if (!gameOver && !IsPause)
        {
            if (myCarLogic.isReverseDir(myCar.transform.position, myCar.transform.forward))
            {
                // The start time is recorded only on the first backward frame, so it measures
                // continuous backward driving.
                if (0 > ReverseTime)
                    ReverseTime = Time.time;

                // After 1.5 s of continuous backward driving, the warning blinks, showing in the
                // first half of each whole second of Time.time; starting at 10.2, at 11.8 it is
                // hidden (fraction 0.8) and at 12.3 it is shown.
                if (0 < ReverseTime && Time.time - ReverseTime > 1.5f)
                {
                    if (Time.time - Mathf.FloorToInt(Time.time) < 0.5f)
                    {
                        Reverse.active = true;
                    }
                    else
                    {
                        Reverse.active = false;
                    }
                }
            }
            else
            {
                // Any frame facing the right way hides the warning and restarts the 1.5 s wait.
                Reverse.active = false;
                ReverseTime = -1;
            }


            if (GameStart)
            {
                // Every unfinished car's lap time is advanced before the player's time is read for
                // display.
                updateLapTime(Time.deltaTime);

                //--Time Update
                float time = myCarLogic.lapTime;
                // For a time of 83.456 this gives minute 1, second 23 and (83.456 - 83) * 100 =
                // 45.6, truncated to 45, shown as 01:23:45; the third field holds hundredths.
                int minute = (int)(time / 60);
                int second = (int)(time % 60);
                int millisecond = (int)((time - (minute * 60 + second)) * 100);
                MinutesTextFontComponent.text = string.Format("{0:00}", minute);
                SecondTextFontComponent.text = string.Format("{0:00}", second);
                MillisecondTextFontComponent.text = string.Format("{0:00}", millisecond);
            }
            //--Rank Update
            if (!IsPause)
                updateRank();

            if (!IsPause)
                aiSpeedUpdate();

        }

        // F1 to F4 pick camera indices 0 to 3, and this keeps working after the race ends.
        if (MainCamera != null)
        {
            if (Input.GetKeyDown(KeyCode.F1))
                switchCam(0);
            if (Input.GetKeyDown(KeyCode.F2))
                switchCam(1);
            if (Input.GetKeyDown(KeyCode.F3))
                switchCam(2);
            if (Input.GetKeyDown(KeyCode.F4))
                switchCam(3);
        }
    }

    /// <summary>
    /// Each call adds a new SMTimer component to the parent, so several timers can exist side by
    /// side; gameClear uses it with the method names myAIStart and StageClearTimerFire.
    /// </summary>
    public static SMTimer MakeTimer(GameObject parent, float time, string msg, object obj)
    {
        SMTimer timer = null;
        timer = parent.transform.gameObject.AddComponent<SMTimer>();
        timer.time = time;
        timer.sendMsg = msg;
        timer.sendObj = obj;
        timer.finish = false;
        return timer;
    }


    public override void StartTimerFire(Hashtable timerStruct)
    {
        // timerStruct carries the remaining count under "TimeLeft" and the driving SMTimer under
        // "Timer".
        int timerLeft = (int)timerStruct["TimeLeft"];

        // While count remains, the number is shown, the count drops by one and the same timer is
        // re-armed for one second with the same table; starting at 3, it shows 3, 2, 1 and starts
        // the race on the following tick.
        if (timerLeft > 0)
        {
            SMUtil.PlayOneTime(gameObject, m_CountSound, new Vector3(), 0.2f);

            MainTextFontComponent.text = timerLeft.ToString();

            timerStruct["TimeLeft"] = timerLeft - 1;
            SMTimer timer = (SMTimer)timerStruct["Timer"];
            timer.time = 1;
            timer.sendObj = timerStruct;
            timer.finish = false;
        }
        else
        {
            // The countdown timer component is removed once it reaches zero, so it does not fire
            // again.
            Destroy((UnityEngine.Object)timerStruct["Timer"]);
            SMUtil.PlayOneTime(gameObject, m_GameStartSound, new Vector3(), 0.2f);

            myCarControl.readUserInput = true; // 내차
            GameStart = true;

            // Only cars of the AI type are given this manager, their own object and the node path,
            // and are started; the player's and other players' cars are skipped.
            for (int i = 0; i < Cars.Count; i++) // ai들
            {
                GameObject AICar = Cars[i] as GameObject;
                if (((CarGameLogic)AICar.GetComponent(typeof(CarGameLogic))).m_Type == CarGameLogic.userType_AICar)
                {
                    CarExternalInputAI carInput = (CarExternalInputAI)AICar.GetComponent(typeof(CarExternalInputAI));
                    carInput.speedGameMain = this;
                    carInput.m_AICarObj = AICar;
                    carInput.Nodes = Nodes;
                    carInput.SetNodes(Nodes);
                    carInput.GameStart();
                }
            }
            MainText.active = false;
        }
    }

    /// <summary>
    /// Another way to start the race. Besides what StartTimerFire does, it enables car sounds, the
    /// start-input flag, the pause button and the lap-time HUD, and it rewinds every Animation in
    /// the scene.
    /// </summary>
    public override void StartCounterEnd()
    {
        SetCarSound(true);
        myCarControl.readUserInput = true;
        m_IsStartInput = true;

        pauseBtn.active = true;
        GameStart = true;

        m_LapTime.SetActiveRecursively(true);

        for (int i = 0; i < Cars.Count; i++)
        {
            GameObject AICar = Cars[i] as GameObject;
            if (((CarGameLogic)AICar.GetComponent(typeof(CarGameLogic))).m_Type == CarGameLogic.userType_AICar)
            {
                CarExternalInputAI carInput = (CarExternalInputAI)AICar.GetComponent(typeof(CarExternalInputAI));
                carInput.speedGameMain = this;
                carInput.m_AICarObj = AICar;
                carInput.Nodes = Nodes;
                carInput.SetNodes(Nodes);
                carInput.GameStart();
            }
        }
        MainText.active = false;

        // FindObjectsOfType returns the active Animation components in the scene, and each is
        // reset to its first frame.
        Animation[] aniArr = (Animation[])GameObject.FindObjectsOfType(typeof(Animation));
        foreach (Animation anim in aniArr)
        {
            anim.Rewind();
        }

    }



    //-----------------------------------------------
    //-----------------------------------------------
    public override void updateLapTime(float waitTime)
    {

        // Finished cars (m_GameClear) stop accumulating, which freezes their lap time at the
        // finish.
        for (int i = 0; i < Cars.Count; i++)
        {
            CarGameLogic carGameLogic = (CarGameLogic)((GameObject)Cars[i]).GetComponent(typeof(CarGameLogic));

            if (carGameLogic.m_GameClear == false)
                carGameLogic.UpdateLapTime(waitTime);
        }
    }


    //-----------------------------------------------
    //-----------------------------------------------
    public override void SetupCheckPoint(CarGameLogic carLogic)
    {
        GameObject Track = m_Stage.transform.FindChild("Track").gameObject;

        // The first child of Track, whatever its name, is treated as the start checkpoint and must
        // carry a CheckPoint component.
        GameObject checkPoint1 = Track ? Track.transform.GetChild(0).gameObject : null;
        if (checkPoint1)
        {
            CheckPoint checkPointScript = checkPoint1.GetComponent(typeof(CheckPoint)) as CheckPoint;

            if (checkPointScript)
            {
                // Marking the start checkpoint as already passed gives every car the same starting
                // point for checkpoint counting.
                carLogic.m_PassedCheckPoint = checkPoint1;
            }
            else
            {
                SMDebug.LogError("CheckPoint component not exist!");
            }
        }
        else
        {
            SMDebug.LogError("StartCheckPoint is null");
        }

    }

    public override void SetupCar(GameObject car)
    {
        // The argument is the clone's root; its "Car" child carries the sound, control and logic
        // components, and it is the child that is stored in Cars, myCar and the rank lists.
        GameObject carChild = car.transform.FindChild("Car").gameObject;
        CarSound carSound = carChild.GetComponent<CarSound>();
        carSound.m_enable = true;
        CarControl carControl = carChild.GetComponent<CarControl>();

        bool isMyCar = false;

        // Stripping "(Clone)" keeps the clone's name the same as its prefab's.
        car.transform.name = car.transform.name.Replace("(Clone)", string.Empty);

        CarGameLogic carLogic = (CarGameLogic)carChild.GetComponent(typeof(CarGameLogic));

        // The player's car feeds telemetry, the main camera, the minimap and the booster gauge,
        // and its user input stays off until the countdown ends.
        if (carLogic.m_Type == CarGameLogic.userType_MyCar)
        {
            CarTelemetry carTelemetry = (CarTelemetry)this.GetComponent(typeof(CarTelemetry));
            carTelemetry.Target = carControl;

            MainCamera.Target = carChild.transform;
            myCar = carChild;
            myCarControl = carControl;
            myCarLogic = (CarGameLogic)carChild.GetComponent(typeof(CarGameLogic));
            carControl.m_gameMain = this;
            carControl.m_gameMode = 1;
            carControl.readUserInput = false;
            isMyCar = true;
            MiniMapCamera.m_Target = myCar;
            carLogic.m_isMyCar = true;

            BoosterGauge boosterGauge = (BoosterGauge)driftGage.GetComponent(typeof(BoosterGauge));
            boosterGauge.m_CarControl = carControl;

            CarParts carParts = (CarParts)carChild.GetComponent(typeof(CarParts));
            Hashtable carInfoData = (Hashtable)sharedData.getData("CarInfo");

            // The visible parts come from the shared CarInfo table; its "carid" and "p_decalID"
            // entries must be boxed ints for these casts to succeed.
            carParts.SetParts((int)carInfoData["carid"], (int)carInfoData["p_decalID"], true);
        }
        else if (carLogic.m_Type == CarGameLogic.userType_OthersCar)
        {
            MiniMapCamera.AddOtherCar(carChild);
        }
        else if (carLogic.m_Type == CarGameLogic.userType_AICar)
        {
            // AI cars get an external-input component plus the AI driver, which is wired to this
            // manager and the node path before the race starts.
            carControl.readUserInput = false;
            car.transform.FindChild("Car").gameObject.AddComponent(typeof(CarExternalInput));
            CarExternalInputAI aic = (CarExternalInputAI)car.transform.FindChild("Car").gameObject.AddComponent(typeof(CarExternalInputAI));

            aic.speedGameMain = this;
            aic.m_AICarObj = carChild;
            aic.Nodes = Nodes;
            aic.SetNodes(Nodes);
            MiniMapCamera.AddOtherCar(carChild);
        }

        // Every car type then gets the start checkpoint, is parented under CarRoot and is set to
        // game mode 1.
        SetupCheckPoint(carLogic);
        car.transform.parent = CarRoot.transform;
        carLogic.m_GameMode = 1;
        carLogic.speedGameMain = this;
        Cars.Add(carChild);

        // A CompareRank is appended for each car added to Cars, so both lists always have the same
        // length, which updateRank's index access relies on.
        CompareRank compareRank = new CompareRank();
        compareRank.car = carChild;
        compareRank.clear = false;
        RankCompareArray.Add(compareRank);

        // The board is told which row belongs to the player.
        m_RankingBoard.AddUser(carChild, isMyCar);
    }


    //-----------------------------------------------
    //-----------------------------------------------
    public override int GetRankState(GameObject ai)
    {
        // Compares the stored progress scores (first) of the player's car and the given car,
        // returning 0 when the player's score is larger, 1 when equal and 2 when smaller. Distance
        // (second) is ignored, so cars at the same checkpoint compare as equal. ai must be one of
        // the registered "Car" objects.
        CompareRank my = null;
        CompareRank rival = null;
        CompareRank targetRank = null;
        int rankState = 0;

        for (int i = 0; i < RankCompareArray.Count; i++)
        {
            targetRank = RankCompareArray[i] as CompareRank;
            if (targetRank.car == myCar)
                my = targetRank;
            else if (targetRank.car == ai)
                rival = targetRank;
        }

        if (my.first > rival.first)
            rankState = 0; // my win	
        else if (my.first == rival.first)
            rankState = 1; // same
        else
            rankState = 2; // my lose

        return rankState;
    }

    public override void gameClear()
    {
        // gameOver makes the whole shutdown run only once, on the player's finish.
        if (gameOver == false)
        {
            gameOver = true;
            BoosterScrEffOff();
            // The player loses control; an AI driver added to the player's car runs the shared
            // node path in free-run mode.
            myCarControl.readUserInput = false;
            myCar.AddComponent(typeof(CarExternalInput));
            CarExternalInputAI ai = (CarExternalInputAI)myCar.AddComponent(typeof(CarExternalInputAI));
            ai.StartFreeRun(Nodes);

            switchCam(3);

            StopCoroutine("updateLapTime");

            for (int i = 0; i < Cars.Count; i++)
            {
                // Every car loses its engine sound and becomes AI type with boosters off, and any
                // car not yet finished is retired.
                Destroy(((GameObject)Cars[i]).GetComponent(typeof(CarSound)) as CarSound);
                CarGameLogic carGameLogic = (CarGameLogic)((GameObject)Cars[i]).GetComponent(typeof(CarGameLogic));
                carGameLogic.m_Type = CarGameLogic.userType_AICar; //어차피 전부 다 ai로 전환시킬 것,
                carGameLogic.m_BoosterEnable = false;
                if (carGameLogic.m_GameClear == false)
                    carGameLogic.Retire();

                // Another player's car in a network race has no AI input.
                CarExternalInputAI userControl = (CarExternalInputAI)((GameObject)Cars[i]).GetComponent(typeof(CarExternalInputAI));
                if (userControl != null)
                    userControl.m_UserCarFallow = false;
            }

            // The result screen receives cars in the current ranking order, leader first;
            // StageClearTimerFire later calls SetRank on it.
            SpeedGameResultGUI guiScript = (SpeedGameResultGUI)m_ResultGui.GetComponent(typeof(SpeedGameResultGUI));
            for (int i = 0; i < RankCompareArray.Count; i++)
                guiScript.AddRank((RankCompareArray[i] as CompareRank).car);

            // After 0.05 s myAIStart starts the AI just added to the player's car, and after 3 s
            // StageClearTimerFire swaps to the result GUI.
            MakeTimer(gameObject, 0.05f, "myAIStart", null);

            // BroadcastMessage calls setInterceptAvable(false) on every component under CarRoot.
            CarRoot.BroadcastMessage("setInterceptAvable", false);

            MakeTimer(gameObject, 3, "StageClearTimerFire", null);


            showFinalLap(false);
        }
    }


    /// <summary>
    /// Relies on gameClear having added CarExternalInputAI to myCar before this timer fires.
    /// </summary>
    public override void myAIStart()
    {
        CarExternalInputAI ai = (CarExternalInputAI)myCar.GetComponent(typeof(CarExternalInputAI));
        ai.GameStart();
    }

    //-----------------------------------------------
    //-----------------------------------------------
    public override void StageClearTimerFire()
    {
        // Hides the race HUD, closes any open dialog, shows the result GUI and lets it lay out the
        // ranks gathered in gameClear.
        m_GameGui.SetActiveRecursively(false);
        SMUtil.cancelDialog();
        m_ResultGui.SetActiveRecursively(true);
        SpeedGameResultGUI guiScript = (SpeedGameResultGUI)m_ResultGui.GetComponent(typeof(SpeedGameResultGUI));
        guiScript.SetRank();
    }

    //-----------------------------------------------
    //-----------------------------------------------
    public override void ResSendSingleRank(string data)
    {
        SMDebug.Log("ResSendSingleRank response = " + data);
    }


    public override void GameSceneOver()
    {

        SharedData sharedDataScript = (SharedData)sharedData.GetComponent("SharedData");
        // object.Equals with a boxed int matches only a stored int 1; a long or the string "1"
        // would take the normal path.
        if (Equals(sharedDataScript.getData("trialMode"), 1))
        {
            Application.LoadLevel("KLounge");
            Destroy(m_LoadedCar);
        }
        else
        {
            showFinalLap(false);

            int rank;
            // The player's zero-based rank is its index in RankCompareArray; if the player's car
            // is not found, rank ends equal to the list's length.
            for (rank = 0; rank < RankCompareArray.Count; rank++)
                if ((RankCompareArray[rank] as CompareRank).car == myCar)
                    break;

            sharedDataScript.setData("Rank", rank);

            string selectedStageStr = (string)sharedDataScript.getData("selectedStage");
            float playData_BestTime = 0;

            kRacingDB dbScript = (kRacingDB)sharedDataScript.GetComponent(typeof(kRacingDB));

            string accountID = (string)sharedDataScript.getData("Name");
            // A stored best of 0 counts as no record; otherwise the new total replaces it only
            // when faster, so a best of 95.2 is replaced by 93.8.
            float bestTime = System.Convert.ToSingle(dbScript.GetSingleRank(accountID, selectedStageStr));
            playData_BestTime = bestTime;

            //내 랭킹저장
            if (playData_BestTime == 0 || playData_BestTime > myCarLogic.totalLapTime)
            {
                dbScript.UpdateSingleRank(accountID, selectedStageStr, myCarLogic.totalLapTime.ToString());
                sharedDataScript.setData(selectedStageStr, myCarLogic.totalLapTime);

                SMwww kracewww = gameObject.AddComponent<SMwww>();
                kracewww.SendSingleRank(gameObject, "ResSendSingleRank");
            }


            int loadedCarIndex, cnt = Cars.Count;

            // Each race car's root is cloned under m_RankedCar for the result scene, with its AI
            // input removed and wheel colliders turned off, and the clone's index is stored on the
            // race car's CarControl.
            for (loadedCarIndex = 0; loadedCarIndex < cnt; loadedCarIndex++)
            {
                {
                    GameObject Car = Cars[loadedCarIndex] as GameObject;
                    GameObject prefabCar = Car.transform.parent.gameObject;

                    CarControl carcontrol = Car.GetComponent("CarControl") as CarControl;
                    carcontrol.loadedCarIndex = loadedCarIndex;

                    GameObject loadedPrefabCar = Instantiate(prefabCar, prefabCar.transform.position, prefabCar.transform.rotation) as GameObject;
                    loadedPrefabCar.transform.parent = m_RankedCar.transform;

                    loadedPrefabCar.transform.name = loadedPrefabCar.transform.name.Replace("(Clone)", string.Empty);
                    Car = loadedPrefabCar.transform.FindChild("Car").gameObject;

                    Destroy(Car.GetComponent("CarExternalInputAI"));
                    Destroy(Car.GetComponent("CarExternalInput"));

                    SMUtil.SetActiveCarWheelCollider(loadedPrefabCar, false);

                    // The key is "car_0" plus the index, so index 10 gives "car_010"; the value is
                    // that car's rank from the ranking board.
                    sharedDataScript.setData("car_0" + loadedCarIndex, m_RankingBoard.GetRankByLoadeCarIndex(loadedCarIndex));
                }
            }

            // The map is moved under the stage before the result scene loads.
            m_Map.transform.parent = m_Stage.transform;
            Application.LoadLevel("SpeedResult");
        }
    }


    //-----------------------------------------------
    //-----------------------------------------------
    public override void increaseLapCount(GameObject car)
    {
        CarGameLogic carLogic = (CarGameLogic)car.GetComponent(typeof(CarGameLogic));

        // Reaching MaxLapCount finishes the car and fixes its current list index as its final
        // rank, which updateRank then keeps in place.
        if (MaxLapCount <= carLogic.lapcount)
        {
            carLogic.GameClear();
            for (int rank = 0; rank < RankCompareArray.Count; rank++)
            {
                if ((RankCompareArray[rank] as CompareRank).car == car)
                {
                    carLogic.SetSpeedRank(rank);
                    break;
                }
            }

            // Only the player's finish ends the race and shows the result banner; AI finishes just
            // lock their rank.
            if (myCar == car)
            {
                gameClear();
                showResult(true);
            }
        }
        else
        {
            if (myCar == car)
            {
                LapCounter lapCountScript = (LapCounter)m_LapCounter.GetComponent(typeof(LapCounter));
                lapCountScript.IncreseLapCount();
                // The banner appears when one lap remains, and never in one-lap races; with
                // MaxLapCount 2 it shows when lapcount is 1.
                if (MaxLapCount != 1 && MaxLapCount == carLogic.lapcount + 1)
                {
                    showFinalLap(true);
                }
            }
        }
    }

    public override void aiSpeedUpdate()
    {
        int carIndex;

        int myRank = 0;

        int[] calRankArray = new int[Cars.Count];

        for (carIndex = 0; carIndex < Cars.Count; carIndex++)
        {
            CarGameLogic carGameLogic = (CarGameLogic)((GameObject)Cars[carIndex]).GetComponent(typeof(CarGameLogic));

            // The score counts remaining work, so lower means further ahead: with CheckPointMax 4,
            // MaxLapCount 2, lapcount 0 and checkpoint 2, it is 2 * 5 + (5 - 2) = 13.
            int lapCount = MaxLapCount - carGameLogic.lapcount;
            int checkPointCount = carGameLogic.checkpoint;
            int checkPointTotal = CheckPointMax + 1 - checkPointCount;

            calRankArray[carIndex] = lapCount * (CheckPointMax + 1) + checkPointTotal;

            if (carGameLogic.m_Type == CarGameLogic.userType_MyCar)
            {
                myRank = calRankArray[carIndex];

            }
        }

        // The player's own car scores exactly myRank, reaches the final branch and, not being AI
        // type, keeps its speed.
        for (carIndex = 0; carIndex < Cars.Count; carIndex++)
        {
            CarControl carControl = (CarControl)((GameObject)Cars[carIndex]).GetComponent(typeof(CarControl));

            // Gaps are measured against the player's score. A car more than 4 behind gets 1.5x its
            // base speed, more than 1 behind 1.2x, more than 4 ahead 0.6x and more than 1 ahead
            // 0.9x; an AI car within 1 of it runs at its base speed again. With myRank 9, a car
            // scoring 15 gets 1.5x.
            if (calRankArray[carIndex] > myRank + 4)
                carControl.maxSpeed = carControl.maxSpeedForAI * 1.5f;
            else if (calRankArray[carIndex] > myRank + 1)
                carControl.maxSpeed = carControl.maxSpeedForAI * 1.2f;
            else if (calRankArray[carIndex] < myRank - 4)
                carControl.maxSpeed = carControl.maxSpeedForAI * 0.6f;
            else if (calRankArray[carIndex] < myRank - 1)
                carControl.maxSpeed = carControl.maxSpeedForAI * 0.9f;
            else if (((CarGameLogic)((GameObject)Cars[carIndex]).GetComponent(typeof(CarGameLogic))).m_Type == CarGameLogic.userType_AICar)
                carControl.maxSpeed = carControl.maxSpeedForAI;
        }

    }

    //-----------------------------------------------
    //-----------------------------------------------
    public override void updateRank()
    {
        int carIndex;

        for (carIndex = 0; carIndex < Cars.Count; carIndex++)
        {
            CarGameLogic carGameLogic = (CarGameLogic)((GameObject)Cars[carIndex]).GetComponent(typeof(CarGameLogic));

            // Same remaining-progress score as aiSpeedUpdate; lower is better.
            int lapCount = MaxLapCount - carGameLogic.lapcount;
            int checkPointCount = carGameLogic.checkpoint;
            int checkPointTotal = CheckPointMax + 1 - checkPointCount;

            int score = lapCount * (CheckPointMax + 1) + checkPointTotal;
            float nextDistance = carGameLogic.GetNextDistance();

            // Slots are rewritten from Cars by index, so after the sort below, each entry's car
            // and values are refreshed together and no entry stays tied to one car.
            CompareRank compareRank = RankCompareArray[carIndex] as CompareRank;
            compareRank.car = (GameObject)Cars[carIndex];
            (RankCompareArray[carIndex] as CompareRank).first = score;
            (RankCompareArray[carIndex] as CompareRank).second = nextDistance;

        }

        //--Finished cars keep their final rank
        CompareRank tempRank;
        // A finished, non-retired car is swapped into its locked rank slot; for example, a car at
        // index 3 with m_SpeedGameRank 0 trades places with index 0.
        for (carIndex = 0; carIndex < RankCompareArray.Count; carIndex++)
        {
            CarGameLogic carGameLogic = (CarGameLogic)(RankCompareArray[carIndex] as CompareRank).car.GetComponent(typeof(CarGameLogic));
            if (carGameLogic.m_GameClear && !carGameLogic.m_SpeedGameRetire)
            {
                tempRank = (CompareRank)RankCompareArray[carGameLogic.m_SpeedGameRank];
                RankCompareArray[carGameLogic.m_SpeedGameRank] = RankCompareArray[carIndex];
                RankCompareArray[carIndex] = tempRank;
            }
        }

        //--Sort the cars still racing
        int prevIndex;
        // Insertion sort over unfinished cars: a lower score moves a car forward, and ties go to
        // the smaller next distance.
        for (carIndex = 1; carIndex < RankCompareArray.Count; carIndex++)
        {
            if (((CarGameLogic)(RankCompareArray[carIndex] as CompareRank).car.GetComponent(typeof(CarGameLogic))).m_GameClear == true)
                continue;

            prevIndex = carIndex;
            tempRank = (CompareRank)RankCompareArray[carIndex];
            while (--prevIndex >= 0)
            {
                CompareRank prevRank = RankCompareArray[prevIndex] as CompareRank;
                // The backward scan stops at a finished car, so locked ranks are never shifted by
                // cars still racing.
                if (((CarGameLogic)prevRank.car.GetComponent(typeof(CarGameLogic))).m_GameClear)
                    break;

                if (tempRank.first < prevRank.first)
                    RankCompareArray[prevIndex + 1] = prevRank;
                else if (tempRank.first == prevRank.first && tempRank.second < prevRank.second)
                    RankCompareArray[prevIndex + 1] = prevRank;
                else
                    break;
            }
            RankCompareArray[prevIndex + 1] = tempRank;
        }

        m_RankingBoard.UpdateRanking(RankCompareArray);
    }

    public override bool SendInput(CarControl Car, bool reverseRequiresStop, bool brakeRelease)
    {

        // These keyboard steering values are replaced below by the button ramp or the tilt value.
        float h = Mathf.Clamp(Input.GetAxis("Horizontal") * 3, -1, 1);
        float v = Mathf.Clamp(Input.GetAxis("Vertical"), 0, 1); //W
        float back = -1 * Mathf.Clamp(Input.GetAxis("Vertical"), -1, 0); //S
        float handBrake = Mathf.Clamp(Input.GetAxis("Jump"), 0, 1); //Spacebar

        // While a steer button is held and the car is grounded, steer moves 0.9 per second toward
        // that side and is held within -1 to 1; half a second of left from 0 gives -0.45.
        if (oldPressedSteerBtn != null && Car.IsGrounded2())
        {
            if (oldPressedSteerBtn == leftBtn)
            {
                steer -= Time.deltaTime * 0.9f;
                if (steer < -1)
                    steer = -1;
            }
            else
            {
                steer += Time.deltaTime * 0.9f;
                if (steer > 1)
                    steer = 1;
            }
        }

        h = steer;

        // With no pedal button held the car gets full throttle; the brake button gives full
        // reverse or brake and no throttle, and any other pedal button leaves the keyboard values.
        if (oldPressedVelocityBtn != null)
        {
            if (oldPressedVelocityBtn == breakBtn)
            {
                back = 1;
                v = 0;
            }
        }
        else
        {
            v = 1;
        }

        if (m_TiltMode == true)
        {
            float tilt = Input.acceleration.y;
            // Tilt is cubed and multiplied by a gain of 1 + 9 * sensitivity; with sensitivity 0.5
            // (gain 5.5), a tilt of 0.4 gives 0.352, and steering becomes -0.352.
            float tiltCons = m_TiltSensitivity * 9.0f + 1.0f;

            if (Mathf.Abs(tilt) > 0.01f)
            {
                if (tilt > 0)
                    tilt = tilt * tilt * tilt * tiltCons;
                else
                    tilt = tilt * tilt * tilt * tiltCons;

                h = -Mathf.Clamp(tilt, -1, 1);
            }
        }

        //스티어 증폭
        if (h > 1)
            h = 1;

        if (h < -1)
            h = -1;

        // The square root keeps the sign but boosts small inputs: 0.25 becomes 0.5, and -0.352
        // becomes about -0.593, while full lock stays 1.
        if (h > 0)
            h = Mathf.Sqrt(h);
        else
            h = -Mathf.Sqrt(-h);

        // Holding Z starts a drift and feeds the gauge; releasing it ends drift mode.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            driftGage.SendMessage("TouchDown");
            myCarControl.driftStart();
        }

        if (Input.GetKeyUp(KeyCode.Z))
        {
            driftGage.SendMessage("TouchUp");
            myCarControl.setDriftMode(false);
        }

        if (Input.GetKeyDown(KeyCode.B) && m_FireOn)
        {
            BoosterDisable();
        }

        float velocityZ = Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward);
        float velocityX = Vector3.Dot(Car.rigidbody.velocity, Car.transform.right);
        float angularVelocity = Car.rigidbody.angularVelocity.magnitude;

        // The forward and sideways speeds are squared here, and the stop-required branch compares
        // these squares with GEARSPEEDMIN.
        float speedZ = velocityZ * velocityZ;
        float speedX = velocityX * velocityX;

        float fInput = 0, bInput = 0;

        // With reverseRequiresStop, the gear only changes near a stop: with no pedal input the
        // gear goes to neutral and the brake latch opens.
        if (reverseRequiresStop)
        {
            if (speedZ < GEARSPEEDMIN && v == 0 && back == 0)
            {
                brakeRelease = true;
                Car.gearInput = 0;
            }

            if (brakeRelease == true)
            {
                // Once released and nearly stopped, back selects reverse and forward selects
                // drive, with forward winning if both are pressed; when rolling with little
                // sideways slip or spin, any pedal sets the gear to match the direction of travel.
                if (speedZ < GEARSPEEDMIN)
                {
                    if (back > 0)
                        Car.gearInput = -1;
                    if (v > 0)
                        Car.gearInput = 1;
                }
                else if (speedX < GEARSPEEDMIN && angularVelocity < GEARSPEEDMIN)
                {
                    if (velocityZ > 0 && Car.gearInput <= 0)
                    {
                        if (v > 0 || back > 0)
                            Car.gearInput = 1;
                    }

                    if (velocityZ < 0 && Car.gearInput >= 0)
                    {
                        if (v > 0 || back > 0)
                            Car.gearInput = -1;
                    }
                }
            }

            // In reverse the pedals swap, so back drives the motor and forward brakes; any brake
            // input closes the latch again.
            if (Car.gearInput < 0)
            {
                fInput = back;
                bInput = v;
            }
            else
            {
                fInput = v;
                bInput = back;
            }

            if (bInput > 0)
                brakeRelease = false;
        }
        else
        {
            // Without the stop rule, moving forward above GEARSPEEDMIN means drive, and slow plus
            // back means reverse with back as the motor. Otherwise only forward without back
            // applies throttle, while the remaining cases just set the gear with no motor or
            // brake.
            if (velocityZ > GEARSPEEDMIN)
            {
                Car.gearInput = 1;
                fInput = v;
                bInput = back;
            }
            else if (velocityZ <= GEARSPEEDMIN && back > GEARSPEEDMIN)
            {
                Car.gearInput = -1;
                fInput = back;
                bInput = 0;
            }
            else
            {
                if (v > GEARSPEEDMIN && back <= 0)
                {
                    Car.gearInput = 1;
                    fInput = v;
                    bInput = 0;
                }
                else if (v > GEARSPEEDMIN)
                    Car.gearInput = 1;
                else if (back > GEARSPEEDMIN)
                    Car.gearInput = -1;
                else
                    Car.gearInput = 0;
            }

            brakeRelease = false;
        }

        Car.steerInput = h;
        Car.motorInput = fInput;
        Car.brakeInput = bInput;
        Car.handbrakeInput = handBrake;

        // The latch state is returned so the caller can pass it back on the next call.
        return brakeRelease;
    }

    public override void showResult(bool isMyCar)
    {
        // The winner banner needs both the player's finish and the player's car at index 0 of the
        // current ranking; every other case shows the race-over banner. Either banner is hidden by
        // the hideResult callback after 3 s.
        if (isMyCar == true && ((RankCompareArray[0] as CompareRank).car == myCar))
        {
            if (m_ResultWinner)
            {
                SMUtil.PlayOneTime(gameObject, m_GameWinnerSound, new Vector3(), 0.2f);
                m_ResultWinner.active = true;
                SMUtil.Callback(gameObject, 3.0f, "hideResult");
            }
            else
                SMDebug.LogWarning("m_ResultWinner(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Result_winner) not exist!");
        }
        else
        {
            if (m_ResultRaceOver)
            {
                SMUtil.PlayOneTime(gameObject, m_GameClearSound, new Vector3(), 0.2f);
                m_ResultRaceOver.active = true;
                SMUtil.Callback(gameObject, 3.0f, "hideResult");
            }
            else
                SMDebug.LogWarning("m_ResultWinner(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Result_raceover) not exist!");
        }

        // Background music stops whichever banner is shown, even when the banner object is
        // missing.
        m_BGM_Sound.Stop();
    }
}
