/*
 * Checks the session services through the game's own scripts. It covers shared data, the racing
 * database, calls to the web server, language switching, dialogs, popups and timers. Each test
 * gets a fresh session object holding SharedData and kRacingDB, and a database file in its own
 * data folder. Spy stands in for the scripts that receive messages and records every callback by
 * name or reply text, so a test can check which calls arrived and in what order.
 * ChangeLanguagePack.language is static, so Dispose puts it back to Korean before the base class
 * resets the engine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shared data, database, web services, languages and dialogs (J3, J4, J5, J6, J9) and their rules.</summary>
    public class ServicesTests : EngineTest
    {
        readonly SharedData shared;
        readonly kRacingDB db;

        public ServicesTests()
        {
            // SharedData and kRacingDB sit on one object that survives scene loads, so tests that
            // load KLounge or Login keep the same database component.
            shared = Session();
            db = shared.GetComponent<kRacingDB>();
            // Runs one frame so the session components made here have started before a test uses
            // them.
            EngineHost.Frame();
        }

        public override void Dispose()
        {
            // Static language state would otherwise carry into the next test, which expects Korean
            // texts.
            ChangeLanguagePack.language = Language.KOR;
            base.Dispose();
        }

        // Receives the callbacks of SMwww and the messages of the dialogs.
        public class Spy : BaseGameMain
        {
            /// <summary>
            /// Records one entry per callback in arrival order; tests compare it to exact sequences
            /// or use Contains where replies may arrive in any order.
            /// </summary>
            public List<string> Got = new List<string>();
            /// <summary>
            /// Empty overrides keep BaseGameMain's own lifecycle from running, so only the recorded
            /// calls have effects.
            /// </summary>
            public override void Awake() { }
            public override void Start() { }
            public override void Update() { }
            public void OnReply(string s) { Got.Add(s); }
            /// <summary>
            /// Replies sent through PostWWW2 arrive as a Hashtable whose "www" entry is the
            /// finished request; only its text is kept.
            /// </summary>
            public void OnHash(Hashtable h) { Got.Add(((WWW)h["www"]).text); }
            public override void resume() { Got.Add("resume"); }
            public override void SetControlUI() { Got.Add("SetControlUI"); }
            public override void quitFromPopup() { Got.Add("quitFromPopup"); }
            public void goTryChallenge() { Got.Add("goTryChallenge"); }
            public void Yes() { Got.Add("Yes"); }
            public void No() { Got.Add("No"); }
        }

        /// <summary>
        /// Sets the four SharedData entries the web scripts read. The user must already exist,
        /// since GetUserInfo returns an empty ArrayList for unknown ids and indexing it at 0 would
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        void LogIn(string id, string session)
        {
            shared.setData("Name", id);
            shared.setData("SessionKey", session);
            shared.setData("UserInfo", db.GetUserInfo(id)[0]);
            // Domain is host and port joined by a colon, the same address StartWebServer listens
            // on.
            shared.setData("Domain", WebAddress());
        }

        /// <summary>
        /// Registers a popup under the path the network scripts load, with a label and m_UI set so
        /// the popup has somewhere to put its text.
        /// </summary>
        static GameObject NetErrorPrefab()
        {
            GameObject prefab = new GameObject("Panel-PopupNetError");
            PopupUI popup = prefab.AddComponent<PopupUI>();
            popup.m_PopupLabel = prefab.AddComponent<UILabel>();
            popup.m_UI = prefab;
            EngineHost.RegisterPrefab("PopupUI/Panel-PopupNetError", prefab);
            return prefab;
        }

        static GameObject Dialog<T>(string name, params string[] buttons) where T : Component
        {
            GameObject dlg = new GameObject(name);
            // Buttons are made as children before the dialog script is added, so the script can
            // find them by name when it is attached.
            foreach (string b in buttons) new GameObject(b).transform.parent = dlg.transform;
            dlg.AddComponent<T>();
            return dlg;
        }

        [Fact]
        public void J3_DataSetByOneScriptIsReadByAnotherThroughSharedDataAcrossScenes()
        {
            shared.setData("Name", "user1");
            // Writing the key twice checks that the later value replaces the earlier one.
            shared.setData("Name", "user2");
            // Loading a level and running a frame shows the value survives a scene change, because
            // the session object is kept across loads.
            Application.LoadLevel("KLounge");
            EngineHost.Frame();
            SMwww reader = Make<SMwww>("Main");
            Assert.Equal("user2", reader.GetID());
            shared.removeData("Name");
            // With Name removed, GetID falls back to "Unknown" rather than returning null.
            Assert.Equal("Unknown", reader.GetID());
            shared.setData("Name", "user1");
            shared.clear();
            Assert.Null(shared.getData("Name"));
        }

        [Fact]
        public void J4_UserIsAddedLogsInGainsLevelPassesMissionKeepsBestTimeAndReadsQuestions()
        {
            db.AddUser("newbie", "Newbie", "pw");
            Assert.True(db.CheckUserid("newbie"));
            Hashtable car = (Hashtable)db.GetDefaultCarInfo("newbie")[0];
            // A new user starts with car 2 and colour 421.
            Assert.Equal(2, car["carid"]);
            Assert.Equal(421, car["p_colorID"]);

            db.SetDefaultUser("newbie", "pw");
            Assert.Equal("newbie", db.GetDefaultUser()["userid"]);
            LogIn("newbie", "s1");

            // Worked number: 250 exp from level 1 passes the 200 needed for level 2 and leaves 250
            // − 200 = 50. The true result reports that the level changed, and the 700 points are
            // stored as given.
            Assert.True(db.UpdateKPointExp("newbie", 700, 250));
            Hashtable user = (Hashtable)db.GetUserInfo("newbie")[0];
            Assert.Equal(2, user["level"]);
            Assert.Equal(50, user["exp"]);
            Assert.Equal(700, user["kpoint"]);

            db.MissionPassed("newbie", 1);
            // The current mission comes back as a string, one past the mission just passed.
            Assert.Equal("2", db.GetCurrentMission("newbie"));

            db.UpdateSingleRank("newbie", "Stage1", "01:05:20");
            db.UpdateSingleRank("newbie", "Stage2", "02:00:00");
            // A slower time for Stage1 is ignored and a faster one replaces it, so the 00:59:10
            // run wins over 01:05:20.
            db.UpdateSingleRank("newbie", "Stage1", "00:59:10");
            Assert.Equal("00:59:10", db.GetSingleRank("newbie", "Stage1"));
            // The rank string joins stage and time with "|", separates stages with "/" and ends
            // with ";;;".
            Assert.Equal("Stage1|00:59:10/Stage2|02:00:00;;;", db.GetSingleRankStr("newbie"));
            // Setting Stage11 first checks that Stage1 is found by its whole name, not matched
            // inside Stage11, so it reads 01:00:00 and not 03:00:00.
            db.UpdateSingleRank("other", "Stage11", "03:00:00");
            db.UpdateSingleRank("other", "Stage1", "01:00:00");
            Assert.Equal("01:00:00", db.GetSingleRank("other", "Stage1"));

            // The argument is a condition on the table's columns; here it selects the three level
            // 1 questions.
            ArrayList questions = db.readQuestionTable("level = 1");
            Assert.Equal(3, questions.Count);
            Assert.Equal("1 + 1 = ?:1 + 1 = ?", ((Hashtable)questions[0])["question"]);
        }

        [Fact]
        public void LevelFollowsArrayLevelExpAtTheBoundary()
        {
            LogIn("user1", "s1");
            // 199 exp is one short of level 2, so the call returns false and the level stays at 1.
            Assert.False(db.UpdateKPointExp("user1", 0, 199));
            Assert.Equal(1, ((Hashtable)db.GetUserInfo("user1")[0])["level"]);
            // Exactly 200 reaches level 2 with nothing left over, so exp is 0.
            Assert.True(db.UpdateKPointExp("user1", 0, 200));
            Hashtable user = (Hashtable)db.GetUserInfo("user1")[0];
            Assert.Equal(2, user["level"]);
            Assert.Equal(0, user["exp"]);
            // 412 more reaches level 3 and 424 beyond that level 4, in one step.
            Assert.True(db.UpdateKPointExp("user1", 0, 412 + 424 + 5));
            // The new level is also written to the UserInfo entry in SharedData, not only to the
            // database.
            Assert.Equal(4, ((Hashtable)shared.getData("UserInfo"))["level"]);
            // Worked number: 412 + 424 + 5 = 841 exp crosses two levels in one call, and the 5
            // left over is kept as exp.
            Assert.Equal(5, ((Hashtable)db.GetUserInfo("user1")[0])["exp"]);
        }

        [Fact]
        public void DbAccessGivesTypedRowsEmptyListsAndRunsSeveralStatements()
        {
            Hashtable car = (Hashtable)db.GetCarInfo("user1")[0];
            // Rows come back with typed values: ints, floats and strings, not raw text.
            Assert.IsType<int>(car["carid"]);
            Assert.IsType<float>(car["speed"]);
            Assert.IsType<string>(car["carColor"]);
            Assert.Empty(db.GetUserInfo("nobody"));
            // An empty condition reads the whole table.
            Assert.Equal(3, db.g_DB.ReadFullTable("question_tbl", string.Empty).Count);
            db.UpgradeSoul();
            // After UpgradeSoul the twelfth car attribute row reads a special speed of 105.
            Assert.Equal(105f, ((Hashtable)db.GetCarAttr()[11])["spSpeed"]);
        }

        [Fact]
        public void MissingRowsAreHandledAsTheCodeDoes()
        {
            // A missing stage reads as the string "0", and a user with no ranks as an empty
            // string.
            Assert.Equal("0", db.GetSingleRank("user1", "NoStage"));
            Assert.Equal(string.Empty, db.GetSingleRankStr("user1"));
            // GetDefaultUser returns null when no default user row exists.
            Assert.Null(db.GetDefaultUser());
            // No car 7 for user1: the user's other cars come back, with a warning.
            Assert.Equal(2, ((Hashtable)db.GetDefaultCarInfo("user1", 7)[0])["carid"]);
            Assert.True(Logged("SQL no result"));
            // An unknown colour name makes UpdateCarColor throw rather than store anything.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => db.UpdateCarColor("user1", 2, "NOCOLOR"));
        }

        [Fact]
        public void AgreementsTutorialOptionsAndLogoutAreKept()
        {
            // With no agreement row yet, SetTutorial only logs "No agree data", and all three
            // checks below stay false.
            db.SetTutorial();
            Assert.True(Logged("No agree data"));
            Assert.False(db.CheckPolicyAgree() || db.CheckInviteAgree() || db.CheckTutorial());
            db.AddPolicyAgree();
            db.AddInviteAgree("010-1234-5678");
            db.SetTutorial();
            Assert.True(db.CheckPolicyAgree() && db.CheckInviteAgree() && db.CheckTutorial());
            // The phone number given with the invite agreement is what SMUtil reads back as the
            // player's own.
            Assert.Equal("010-1234-5678", SMUtil.GetMyPhoneNo());

            db.SetDefaultUser("user1", "pw");
            db.SetUserOption("bgm=0");
            // Logout turns auto-login off by storing the string "false", and keeps the stored
            // option text.
            db.SetLogoutUser("user1");
            Hashtable me = db.GetDefaultUser();
            Assert.Equal("false", me["auto"]);
            Assert.Equal("bgm=0", me["option"]);
            db.SetDefaultUser("guest1@game.example", "pw");
            // For this id, logout is expected to remove the myinfo row entirely rather than only
            // clear auto-login.
            db.SetLogoutUser("guest1@game.example");
            Assert.Empty(db.excuteQuery("SELECT * FROM myinfo_tbl", true));
            db.SetSignoutUser("user1");
            // Signing out removes the policy agreement along with the user.
            Assert.False(db.CheckPolicyAgree());
        }

        [Fact]
        public void MissionFailedMarksTheLatestMissionOnce()
        {
            db.MissionFailed("user1", 1);
            // A failed mission appends a " 1" mark to the current mission value.
            Assert.Equal("1 1", db.GetCurrentMission("user1"));
            // A second failure on a different mission number leaves the mark unchanged, so it is
            // added only once.
            db.MissionFailed("user1", 0);
            Assert.Equal("1 1", db.GetCurrentMission("user1"));
        }

        [Fact]
        public void J5_RankVersionAndLoungeSyncComeBackFromTheWebServer()
        {
            StartWebServer();
            LogIn("user1", "s1");
            Spy spy = Make<Spy>("Main");
            SMwww www = spy.gameObject.AddComponent<SMwww>();
            // The first reply is awaited on its own so that Got[0] is known to be the multi-rank
            // answer; the next three are sent together and checked with Contains, because their
            // order is not fixed.
            www.SendMultiRank("2:1", spy.gameObject, "OnReply");
            Assert.True(EngineHost.RunUntil(() => spy.Got.Count == 1, 10));
            www.getRank(spy.gameObject, "OnReply");
            www.getVersion("1.0.3", "android", spy.gameObject, "OnReply");
            www.SendUserInfo(spy.gameObject, "OnReply");
            Assert.True(EngineHost.RunUntil(() => spy.Got.Count == 4, 10));
            // A leading "0#" marks success here, as "-1#" marks failure in the server-down test.
            Assert.Equal("0#1:1:0", spy.Got[0]);
            Assert.Contains("[{\"index\":0,\"rank\":0,\"carID\":2,\"userID\":\"user1\",\"userWin\":1,\"userLose\":0}]", spy.Got);
            Assert.Contains("1:1.0.3", spy.Got);
            Assert.Contains("0#1:user1", spy.Got);
            NetErrorPrefab();                                   // the lounge's sync form holds id and token, PostWWW2 adds them again
            var form = new WWWForm();
            form.AddField("id", SMUtil.Encoding64("user1"));
            form.AddField("token", SMUtil.Encoding64(""));
            // An empty session key is sent so the server rejects the sync, which comes back as
            // "-1:-1".
            shared.setData("SessionKey", "");
            www.StartCoroutine(www.PostWWW2("http://" + WebAddress() + "/app/updateKLounge.php", new Hashtable { { "form", form } }, spy.gameObject, "OnHash"));
            Assert.True(EngineHost.RunUntil(() => spy.Got.Count == 5, 10));
            Assert.Equal("-1:-1", spy.Got[4]);
        }

        [Fact]
        public void WithTheServerDownTheNetworkErrorPopupShows()
        {
            NetErrorPrefab();
            LogIn("user1", "s1");
            Spy spy = Make<Spy>("Main");
            spy.gameObject.AddComponent<SMwww>().SendUserInfo(spy.gameObject, "OnReply");
            // No server is started here, so the wait limit is longer to let the request fail.
            Assert.True(EngineHost.RunUntil(() => spy.Got.Count == 1, 40));
            Assert.StartsWith("-1#", spy.Got[0]);
            PopupUI popup = Object.FindObjectOfType<PopupUI>();
            Assert.Equal(ChangeLanguagePack.GetText(TextType.NETERROR), popup.m_PopupLabel.text);
            // The network error popup is set to quit as well as show NETERROR.
            Assert.True(popup.m_Quit);
        }

        [Fact]
        public void ExpiredSessionShowsItsPopupAndReturnsToLoginAfterThreeSeconds()
        {
            StartWebServer();
            NetErrorPrefab();
            db.SetDefaultUser("user1", "pw");
            // A null session key makes the server treat the session as expired.
            LogIn("user1", null);
            Application.LoadLevel("KLounge");
            EngineHost.Frame();
            Spy spy = Make<Spy>("Main");
            spy.gameObject.AddComponent<SMwww>().SendLogOut(spy.gameObject, "OnHash");
            Assert.True(EngineHost.RunUntil(() => spy.Got.Count == 1, 10));
            Assert.Equal("-1:-1", spy.Got[0]);
            Assert.Equal(ChangeLanguagePack.GetText(TextType.MESSAGE93), Object.FindObjectOfType<PopupUI>().m_PopupLabel.text);
            // At 2.5 seconds the scene is still KLounge; by 3.5 seconds it is Login, so the return
            // happens at about three seconds.
            EngineHost.RunSeconds(2.5f);
            Assert.Equal("KLounge", Application.loadedLevelName);
            EngineHost.RunSeconds(1f);
            Assert.Equal("Login", Application.loadedLevelName);
            // Back at Login the session objects are gone and auto-login is off.
            Assert.Null(GameObject.Find("SharedData"));
            // A new dbAccess on the same file shows the auto-login change was saved to disk, not
            // only held in the destroyed session object.
            dbAccess file = new dbAccess();
            file.OpenDB("kRacingDB");
            Assert.Equal("false", ((Hashtable)file.ExcuteQueryTable("SELECT auto FROM myinfo_tbl", true)[0])["auto"]);
            file.CloseDB();
        }

        [Fact]
        public void J6_EnglishChangesTextsLabelsAndAtlasesAndBack()
        {
            UIAtlas kor = new GameObject("Lang_KOR").AddComponent<UIAtlas>();
            UIAtlas eng = new GameObject("Lang_ENG").AddComponent<UIAtlas>();
            kor.spriteList.Add(new UIAtlas.Sprite { name = "btn_start" });
            eng.spriteList.Add(new UIAtlas.Sprite { name = "btn_start" });
            // Both atlases are registered under the paths ChangeLanguagePack loads, and each holds
            // a sprite named like the button's.
            EngineHost.RegisterPrefab("LanguagePack/Kor/Lang Atlas/Lang_KOR", kor.gameObject);
            EngineHost.RegisterPrefab("LanguagePack/Eng/Lang Atlas/Lang_ENG", eng.gameObject);
            UISprite button = Make<UISprite>("Start");
            button.spriteName = "btn_start";
            GameObject title = new GameObject("Title");
            UILabel label = title.AddComponent<UILabel>();
            // SetTextType makes the label show the text for NETERROR in the current language.
            title.AddComponent<SetTextType>().m_TextType = TextType.NETERROR;
            Make<ChangeLanguagePack>("LanguagePack").m_IsMain = true;
            EngineHost.Frame();
            Assert.Same(kor, button.atlas);
            Assert.Equal("네트워크 연결에 실패했습니다.", label.text);

            // Switching language swaps the button's atlas and rewrites labels at once, with no
            // extra frame.
            ChangeLanguagePack.ChangeLanguage(Language.ENG);
            Assert.Same(eng, button.atlas);
            Assert.Equal("Network connection failed.", label.text);
            Assert.Equal("Rookie E", ChangeLanguagePack.GetLevelString(1));
            Assert.Equal("Speed Map 1", ChangeLanguagePack.GetText((TextType)70));
            ControlLongText longText = Make<ControlLongText>("LongText");
            longText.text0 = new GameObject("Text0");
            longText.text1 = new GameObject("Text1");
            longText.text2 = new GameObject("Text2");
            EngineHost.Frame();
            // The long text pieces are placed and shown only after a frame, and the English layout
            // fixes these values.
            Assert.Equal(-7048f, longText.text1.transform.localPosition.y);
            Assert.True(longText.text0.activeSelf && !longText.text2.activeSelf);

            // Switching back restores the Korean atlas and texts.
            ChangeLanguagePack.ChangeLanguage(Language.KOR);
            Assert.Same(kor, button.atlas);
            Assert.Equal("네트워크 연결에 실패했습니다.", label.text);
            Assert.Equal("루키E", ChangeLanguagePack.GetLevelString(1));
        }

        [Fact]
        public void PartTextsFollowThePartTypeInOrder()
        {
            ChangeLanguagePack.language = Language.ENG;
            // Part texts are consecutive enum values, so adding 2 to the first gives the third
            // part's text.
            Assert.Equal("Muffler: {0}", ChangeLanguagePack.GetText(TextType.kLounge_PartText0 + 2));
            Assert.Equal("No decal", ChangeLanguagePack.GetText(TextType.kLounge_DefaultPartText0 + 5));
            // An unknown text id gives an empty string, not an exception.
            Assert.Equal(string.Empty, TextList.GetText(9999, Language.ENG));
        }

        // The pause and confirm dialogs are followed to the race main by RacingTests.J23.
        [Fact]
        public void J9_QuitButtonsReachTheGameMainAndTheLoginQuitsTheApplication()
        {
            Spy main = Make<Spy>("Main");
            GameObject quit = Dialog<QuitDialog>("QuitDlg", "QuitOK", "QuitCancel");
            EngineHost.Frame();
            quit.GetComponent<QuitDialog>().show();
            quit.SendMessage("OnBtnClick", quit.transform.Find("QuitCancel").gameObject);
            // Cancel hides the dialog and sends nothing to Main, as the recorded calls below show.
            Assert.False(quit.activeSelf);
            quit.GetComponent<QuitDialog>().show();
            quit.SendMessage("OnBtnClick", quit.transform.Find("QuitOK").gameObject);
            // OK sends these three calls to the object named Main, in this order.
            Assert.Equal(new[] { "resume", "SetControlUI", "quitFromPopup" }, main.Got);

            Make<LoginQuit>("Login").quitFromPopup();
            Assert.True(EngineHost.QuitCalled);
        }

        [Fact]
        public void PopupsAnswerYesNoAndOkTheBackKeyClosesThemAndTryChallengeGoes()
        {
            Spy target = Make<Spy>("Target");
            PopupUIYN yn = Make<PopupUIYN>("PopupYN");
            yn.m_UI = yn.gameObject;
            yn.m_Target = target.gameObject;
            yn.m_Yes = "Yes";
            yn.m_No = "No";
            // OK sends the m_Yes message to m_Target.
            yn.OnOKBtnClick();
            // escapeKey returns the popup it closes; after the next frame the target has also
            // received No and the popup object is destroyed.
            Assert.Same(yn.gameObject, SMUtil.escapeKey());
            EngineHost.Frame();
            Assert.Equal(new[] { "Yes", "No" }, target.Got);
            // A destroyed engine object compares as false.
            Assert.False(yn);

            PopupInfo info = Make<PopupInfo>("PopupInfo");
            info.m_Content = info.gameObject.AddComponent<UILabel>();
            info.SetContent(TextType.MESSAGE114);
            Assert.Equal("구매가 완료되었습니다.", info.m_Content.text);
            Assert.Same(info.gameObject, SMUtil.escapeKey());
            EngineHost.Frame();
            // Once the info popup has closed, escapeKey has nothing to close and returns null.
            Assert.Null(SMUtil.escapeKey());

            PopupDialog dialog = Make<PopupDialog>("PopupDialog");
            dialog.m_PopupText = new GameObject("Text");
            dialog.m_PopupTitle = new GameObject("Title");
            dialog.m_PopupText.AddComponent<ExText>();
            dialog.m_PopupTitle.AddComponent<ExText>();
            EngineHost.Frame();
            dialog.PopupOn("Notice", "Hello");
            Assert.Equal("Hello", dialog.m_PopupText.GetComponent<ExText>()._userStr);
            // PopupOn brings the dialog to y 0 and PopupOff sends it to y −1000, so it is shown
            // and hidden by moving, not by deactivating.
            Assert.Equal(0f, dialog.transform.position.y);
            dialog.PopupOff();
            Assert.Equal(-1000f, dialog.transform.position.y);

            Spy camera = Make<Spy>("Main Camera");
            GameObject tryDlg = Dialog<TryChallengeDialog>("TryChallengeDlg", "TryOK", "TryCancel");
            tryDlg.GetComponent<TryChallengeDialog>().show();
            tryDlg.SendMessage("OnBtnClick", tryDlg.transform.Find("TryOK").gameObject);
            // OK on the try-challenge dialog calls goTryChallenge on the object named "Main
            // Camera".
            Assert.Equal(new[] { "goTryChallenge" }, camera.Got);
            // The default of 5 proves PlayNumber was written as 0.
            Assert.Equal(0, PlayerPrefs.GetInt("PlayNumber", 5));
        }

        [Fact]
        public void UserAndCarStringsReadBackAsTokenAndThroughLoginSync()
        {
            db.AddUser("u2", "a:b/c#d", "pw");
            db.UpdateCarInfo(101, "u2", 2, true);
            db.UpdateCarColor("u2", 2, "BLUE");
            string token = SMUtil.GetStrUserCarInfo("u2");
            // The nickname holds ":", "/" and "#", and none of them may appear raw in the token,
            // since they act as separators.
            Assert.DoesNotContain(":", token);
            Assert.DoesNotContain("/", token);
            Assert.DoesNotContain("#", token);
            Hashtable info = SMUtil.SetStrUserCarInfo(token, true);
            Hashtable user = (Hashtable)info["htUserInfo"], car = (Hashtable)info["htCarInfo"];
            Assert.Equal("a:b/c#d", user["nickname"]);
            Assert.Equal("a:b/c#d", user["Nick"]);
            Assert.Equal(101, car["p_bumperID"]);
            // Colour BLUE is stored as id 422 with its colour string.
            Assert.Equal(422, car["p_colorID"]);
            Assert.Equal("0 0 1", car["carColor"]);

            // The server hands back what was sent; the login stores it under the id it names.
            string[] data = SMUtil.GetStrUserInfo2("u2").Split(';');
            // The first field is the user id, so replacing it stores the same data under u3.
            data[0] = "u3";
            Assert.True(db.AddLoginUser("u3", "pw3", data));
            Assert.True(db.AddLoginCars("u3", SMUtil.GetStrCarInfo2("u2", 2)));
            Assert.Equal("a:b/c#d", ((Hashtable)db.GetUserInfo("u3")[0])["nickname"]);
            Hashtable sent = (Hashtable)db.GetCarInfo("u2")[0], got = (Hashtable)db.GetCarInfo("u3")[0];
            foreach (DictionaryEntry column in sent)
                if ((string)column.Key != "userid") Assert.Equal(column.Value, got[column.Key]);
            Assert.Equal(3f, got["add_speed"]);
        }

        [Fact]
        public void TimersFireAfterTheirTimeAndCallbacksRemoveThemselves()
        {
            Spy spy = Make<Spy>("Main");
            SMTimer timer = SMUtil.MakeTimer(spy.gameObject, 0.1f, "OnReply", "tick");
            SMUtil.Callback(spy.gameObject, 0.1f, "resume");
            // At 0.08 seconds neither 0.1 second timer has fired.
            EngineHost.RunSeconds(0.08f);
            Assert.Empty(spy.Got);
            EngineHost.RunSeconds(0.04f);
            // Both fire by 0.12 seconds, in the order they were made.
            Assert.Equal(new[] { "tick", "resume" }, spy.Got);
            EngineHost.Frame();
            // The Callback timer has removed itself, while the MakeTimer one stays and can be
            // reused.
            Assert.Single(spy.GetComponents(typeof(SMTimer)));
            // Reset rearms the same timer with a new delay, message and argument.
            timer.Reset(0.1f, "OnReply", "again");
            EngineHost.RunSeconds(0.12f);
            Assert.Equal("again", spy.Got[2]);
        }
    }
}
