/*
 * Drives the lounge scripts through the engine host on the seed database's user1, checking both
 * what they show and the rows they write. The constructor sets an 800 by 480 screen and fills the
 * shared session data each scene script reads. Builders such as Lounge, Tuning, Hud, Upgrades and
 * Gallery then assemble the scene objects and public fields a screen needs, before Open starts it.
 * Each test presses controls by message, simulated mouse or touch, then asserts through small
 * readers of the database, the body colour, the front decal slot and the popup text. Builders must
 * run before Open, and Upgrades must run before Press.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lounge: collection, car browsing and buying, tuning (NGUI and the older HUD), upgrades, car
    /// display, gallery and invites (J10-J17), on user1 of the seed database (car 2, 10000 K-points, level 1).</summary>
    public class LoungeTests : EngineTest
    {
        /// <summary>
        /// Session data store the scene scripts read; the user's keys are written into it before
        /// any scene opens.
        /// </summary>
        readonly SharedData shared;
        /// <summary>
        /// Database component on the session object; tests read and change user1's rows through it
        /// directly.
        /// </summary>
        readonly kRacingDB db;

        public LoungeTests()
        {
            // Click, the gallery's Mouse helper and the drag tests turn world positions into
            // pixels assuming this 800 by 480 size, so changing it moves every simulated press.
            Screen.width = 800;
            Screen.height = 480;
            shared = Session();
            db = shared.GetComponent<kRacingDB>();
            // One frame runs before the session keys are set, and the user row below is read from
            // the database only after it.
            EngineHost.Frame();
            shared.setData("Name", "user1");
            shared.setData("NickName", "Player1");
            shared.setData("SessionKey", "s1");
            // The first user1 row is stored whole and is not re-read; the user-info-bar test
            // stores it again after changing the K-points.
            shared.setData("UserInfo", db.GetUserInfo("user1")[0]);
            // GalleryId picks the car the lounge and gallery open on; 2 is the car user1 owns in
            // the seed.
            shared.setData("GalleryId", 2);
            shared.setData("Domain", WebAddress());
        }

        /// <summary>
        /// Reads the balance straight from the database, so it shows a purchase at once, unlike the
        /// stored UserInfo row.
        /// </summary>
        int Kpoint() { return Convert.ToInt32(((Hashtable)db.GetUserInfo("user1")[0])["kpoint"]); }
        /// <summary>
        /// Indexing row 0 assumes user1 owns the car; tests that expect no purchase check the query
        /// with Assert.Empty instead.
        /// </summary>
        Hashtable CarRow(int car) { return (Hashtable)db.GetSelectedCarInfo(car, "user1")[0]; }
        /// <summary>
        /// True when user1's parts list holds the part number, whether or not the part is fitted on
        /// a car.
        /// </summary>
        bool Owns(int pid) { return db.GetPartInfo("user1").Cast<Hashtable>().Any(r => (int)r["partsno"] == pid); }
        /// <summary>
        /// Colour of material 0 on the Body, the material Car names Car_Body.
        /// </summary>
        static Color BodyColor(CarParts car) { return car.m_Parts.transform.Find("Body").gameObject.renderer.materials[0].color; }
        /// <summary>
        /// Counts only direct children with exactly that name, so a clone nested deeper is not
        /// counted.
        /// </summary>
        static int Count(GameObject parent, string name) { return parent.transform.Cast<Transform>().Count(t => t.name == name); }
        /// <summary>
        /// Parses three space-separated floats with the invariant culture, so "0 1 1" gives cyan
        /// even where the locale uses a decimal comma.
        /// </summary>
        static Color Rgb(string s) { float[] v = s.Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray(); return new Color(v[0], v[1], v[2]); }
        /// <summary>
        /// Fails the test when any logged line starts with "Exception", catching script errors that
        /// never reach the test's own calls.
        /// </summary>
        static void NoScriptErrors() { Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception")); }
        // The decal art a scene's assets hold at the seed's decal path (Decal_Star!front:star), and the car's front slot.
        static Texture Star() { var star = new Texture2D(16, 16); EngineHost.RegisterPrefab("CarModel/decal/star", star); return star; }
        /// <summary>
        /// Slot 2 of the body's decal textures is the front slot the seed's star decal goes into.
        /// </summary>
        static Texture Front(CarParts car) { return car.m_Parts.transform.Find("Body").GetComponent<DecalRenderer>().m_DecalTex[2]; }
        /// <summary>
        /// Matches colours by a summed RGB difference below 0.01, with alpha ignored; for example
        /// (0, 0.004, 1) passes against blue.
        /// </summary>
        static void Near(Color want, Color got) { Assert.True(Mathf.Abs(want.r - got.r) + Mathf.Abs(want.g - got.g) + Mathf.Abs(want.b - got.b) < 0.01f, got.ToString()); }

        // The scene object at this path, made asleep with its parents where missing.
        GameObject At(string path)
        {
            // Leading and trailing slashes are dropped, so "/HUD/TuneUI" and "HUD/TuneUI/" split
            // into the same parts.
            string[] p = path.Trim('/').Split('/');
            // An existing scene root is reused before a new one is made, so builders that share a
            // prefix such as "/HUD" share one object.
            GameObject g = SceneRoot(p[0]) ?? Root(p[0]);
            // Each segment is looked up among the current object's direct children and made only
            // when absent, so repeating a path returns the same object.
            for (int i = 1; i < p.Length; i++) { Transform t = g.transform.Find(p[i]); g = t != null ? t.gameObject : Child(g, p[i]); }
            return g;
        }
        /// <summary>
        /// Adds a new component on every call, so using it twice on one path gives two components
        /// of that type.
        /// </summary>
        T At<T>(string path) where T : Component { return At(path).AddComponent<T>(); }
        // Each public field still unset whose type is an object or an engine or UI component gets a child of that name.
        static T Fill<T>(T c) where T : Component
        {
            // Only public instance fields are considered; private fields and properties are left
            // alone.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                // Fields the builder set before calling Fill are kept, so special wiring must come
                // first.
                if (f.GetValue(c) != null) continue;
                // A GameObject field gets a child named after the field, for example m_PopupBox
                // becomes child "m_PopupBox"; a component field gets such a child carrying its
                // type, except types from the assembly holding CarParts, which stay null for the
                // builder to wire.
                if (t == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
                else if (typeof(Component).IsAssignableFrom(t) && t.Assembly != typeof(CarParts).Assembly) f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(t));
            }
            // Returns its argument, so a builder can fill and then read a field in one expression.
            return c;
        }

        // A car as the lounge holds it: "Car" with its parts root and painted, decal-carrying body (tagged CarBody).
        static CarParts Car(GameObject parent)
        {
            // The hierarchy is Car, Parts, Body; BodyColor, Front and the part counts all look
            // under m_Parts, so Body must stay a direct child of Parts.
            GameObject car = Child(parent, "Car");
            GameObject parts = Child(car, "Parts");
            GameObject body = Child(parts, "Body");
            // Tagged here, so the body already carries CarBody when Open starts the scene.
            body.tag = "CarBody";
            // eight decal slots, one material and submesh each; the first is the painted body
            body.AddComponent<Renderer>().materials = Enumerable.Range(0, 8).Select(i => new Material("Car") { name = i == 0 ? "Car_Body" : "Glass" + i }).ToArray();
            // One empty triangle list per material keeps the eight submeshes in step with the
            // eight materials.
            body.AddComponent<MeshFilter>().mesh.subMeshTriangles = Enumerable.Range(0, 8).Select(i => new int[0]).ToArray();
            var decal = body.AddComponent<DecalRenderer>();
            // All four decal arrays hold eight entries, one per slot; textures start null, and
            // scales start at 1 so an untouched slot is unscaled.
            decal.m_DecalTex = new Texture[8];
            decal.offsetT = new Vector2[8];
            decal.scaleT = Enumerable.Repeat(new Vector2(1, 1), 8).ToArray();
            decal.rotateT = new Vector3[8];
            // m_Parts must be set before returning, because every helper that inspects the car
            // reaches the body through it.
            CarParts carParts = car.AddComponent<CarParts>();
            carParts.m_Parts = parts;
            car.AddComponent<CarVisuals>();
            return carParts;
        }
        /// <summary>
        /// Builds /Mesh/Wheels/W0/Rim/RimModel with a renderer; every car builder calls it before
        /// Open.
        /// </summary>
        void Wheels() { Child<Renderer>(Child(At("/Mesh/Wheels/W0"), "Rim"), "RimModel"); }

        // The NGUI lounge (scene "KLounge"): KLounge_MainUI on "Main" with the twelve car models.
        KLounge_MainUI Lounge()
        {
            // Everything here exists before Open, so the scene's start code finds the background
            // audio, LoadedStage and the experience bar at the paths it uses.
            Wheels();
            At<AudioSource>("/KLounge_bgm");
            At("/LoadedStage");
            string bar = "/Main UI Root (2D)/UICamera/Panel - InfoBar UI/Anchor - ScreenTopLeft/Offset - ExpBar/ExpBar";
            At<UISlider>(bar);
            At<UILabel>(bar + "/ExpBarLabel");
            GameObject main = Root("Main");
            var ui = main.AddComponent<KLounge_MainUI>();
            ui.m_MainUI = Child<ActiveObjManager>(main, "MainUI").gameObject;
            ui.m_Cars = Child<SphereCollider>(main, "Cars").gameObject;
            ui.m_CarName = Child<UISprite>(main, "CarName").gameObject;
            // All three name arrays are the same "Speed0".."Speed11" list, so car index 3 maps to
            // "Speed3", the TrialModel value the trial test expects.
            ui.m_CarNameSprites = ui.m_SmartCarType = ui.m_SpeedCarType = Enumerable.Range(0, 12).Select(i => "Speed" + i).ToArray();
            // Each model slot holds a full car; Car returns the CarParts on "Car", and its parent
            // is the "Model{i}" object stored here.
            ui.m_CarModels = Enumerable.Range(0, 12).Select(i => Car(Child(ui.m_Cars, "Model" + i)).transform.parent.gameObject).ToArray();
            ui.m_BuyCarUI = Child(main, "BuyCarUI");
            // Buy and Lock are children of BuyCarUI, so hiding BuyCarUI hides both.
            ui.m_BuyBtn = Child(ui.m_BuyCarUI, "Buy");
            ui.m_BuyLockBtn = Child(ui.m_BuyCarUI, "Lock");
            // Fill makes m_PopupBox and every other unset object field; the Label added under the
            // popup box is what Popup reads.
            Child<UILabel>(Fill(ui).m_PopupBox, "Label");
            return ui;
        }
        // Keeps the web server's answer to the lounge's sync, beside KLounge_MainUI's own ResSendInfo.
        public class SyncAnswer : MonoBehaviour { public string text; public void ResSendInfo(Hashtable para) { text = ((WWW)para["www"]).text; } }
        /// <summary>
        /// Reads the text of the Label child that Lounge puts under the popup box.
        /// </summary>
        static string Popup(KLounge_MainUI ui) { return ((UILabel)ui.m_PopupBox.transform.Find("Label").GetComponent(typeof(UILabel))).text; }

        // ---- J10
        [Fact]
        public void J10_ChoosingACarInTheCollectionStoresItAndOpensTheLounge()
        {
            GameObject cam = Root("Camera");
            var collection = cam.AddComponent<KCollectionMain>();
            // Button i of m_CarBtns belongs to car id i, so index 2 is user1's owned car and index
            // 3 is one not owned.
            collection.m_CarID = new[] { 0, 1, 2, 3 };
            collection.m_CarBtns = collection.m_CarID.Select(id => Fill(Child<ButtonCar>(cam, "CarBtn" + id))).ToArray();
            // Open starts the scene, which sets each button from user1's owned cars.
            Open();
            // user1 owns car 2 only: its button is lit, the others are off.
            Assert.True(collection.m_CarBtns[2].m_onButton.active);
            Assert.False(collection.m_CarBtns[2].m_offImage.active);
            Assert.False(collection.m_CarBtns[3].m_onButton.active);
            // Clicking a car that is not owned still opens the lounge, storing that car's id as
            // GalleryId.
            collection.m_CarBtns[3].SendMessage("OnClick");
            EngineHost.Frame();
            Assert.Equal("KLounge", Application.loadedLevelName);
            Assert.Equal(3, shared.getData("GalleryId"));
            NoScriptErrors();
        }

        // ---- J11
        [Fact]
        public void J11_BrowseAndBuyACarThenLeaveWithTheChangesPostedToTheServer()
        {
            // The web server answers the sync the lounge posts on leaving.
            StartWebServer();
            KLounge_MainUI ui = Lounge();
            Open();
            // The lounge opens on GalleryId 2.
            Assert.Equal(2, ui.m_CurSelectedCar);
            // Top speed 100 maps onto the slider as (100 − 40) / 105 ≈ 0.571; the Ray's 98 gives ≈
            // 0.552 by the same formula.
            Assert.Equal((100f - 40) / 105, ui.m_TopSpSlider.sliderValue, 3);
            Assert.Equal("10000", ui.m_Kpoint.text);
            Assert.False(ui.m_BuyCarUI.active);
            ui.SendMessage("OnRightArrowBtnClick");     // the Ray: not owned, its model's stats and price show
            Assert.Equal(3, ui.m_CurSelectedCar);
            Assert.Equal((98f - 40) / 105, ui.m_TopSpSlider.sliderValue, 3);
            // Handling 13 over a 0 to 40 range gives 0.325.
            Assert.Equal((13f - 0) / 40, ui.m_HandlingSlider.sliderValue, 3);
            Assert.True(ui.m_BuyCarUI.active);
            // The leading space is part of the price label's text.
            Assert.Equal(" 2000", ui.m_KPointLabel.text);
            // The buy writes the car row at once: 10000 − 2000 leaves 8000 in both the database
            // and the K-point label.
            ui.SendMessage("OnBuyCarBtnClick");
            Assert.Equal(98f, CarRow(3)["speed"]);
            Assert.Equal(8000, Kpoint());
            Assert.Equal("8000", ui.m_Kpoint.text);
            Assert.False(ui.m_BuyCarUI.active);
            // The popup begins with the car's name in NGUI colour markup; the rest of the message
            // is not checked.
            Assert.StartsWith("[FFB922]레이[-]", Popup(ui));
            ui.SendMessage("OnRightArrowBtnClick");
            ui.SendMessage("OnRightArrowBtnClick");     // the Soul: bought with its default colour, red
            ui.SendMessage("OnBuyCarBtnClick");
            // Colour part 449 is stored for the bought car, and the current model is painted red.
            Assert.Equal(449, CarRow(11)["p_colorID"]);
            Near(new Color(1, 0, 0), BodyColor(ui.m_CurParts));
            // Added only now, so it catches just the answer to the sync sent on leaving.
            var answer = ui.gameObject.AddComponent<SyncAnswer>();
            ui.SendMessage("OnMainBtnClick");           // leave: the bought cars go to the server, then mode select
            // RunUntil keeps frames going until the scene is selectMode or its limit of 10 runs
            // out.
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "selectMode", 10));
            Assert.True(Logged("Buy CarInfo = "));
            // The server's reply body as SyncAnswer kept it.
            Assert.Equal("1:user1", answer.text);
            // The last bought car becomes user1's default car in the database.
            Assert.Equal(11, ((Hashtable)db.GetUserInfo("user1")[0])["defaultcarid"]);
            NoScriptErrors();
        }

        [Fact]
        public void ACarIsNotSoldForTooFewKPointsNorAboveThePlayersLevel()
        {
            // 1500 is below the Ray's price of 2000.
            db.UpdateKPoint("user1", 1500);
            KLounge_MainUI ui = Lounge();
            Open();
            ui.SendMessage("OnRightArrowBtnClick");     // the Ray costs 2000
            ui.SendMessage("OnBuyCarBtnClick");
            Assert.Equal("K포인트가 부족합니다", Popup(ui));
            // A refused buy writes no car row.
            Assert.Empty(db.GetSelectedCarInfo(3, "user1"));
            // Stepping right from the Ray lands on car 6.
            ui.SendMessage("OnRightArrowBtnClick");     // the Pride needs level 2
            Assert.Equal(6, ui.m_CurSelectedCar);
            // The level label shows the level-2 requirement through the MESSAGE55 template.
            Assert.Equal(string.Format(ChangeLanguagePack.GetText(TextType.MESSAGE55), 2, ChangeLanguagePack.GetLevelString(2)), ui.m_LevelLabel.text);
            // The buy button is hidden for a car above the player's level.
            Assert.False(ui.m_BuyBtn.active);
            // With K-points raised again, the level rule alone refuses the buy: nothing is written
            // and the balance stays 10000.
            db.UpdateKPoint("user1", 10000);
            ui.SendMessage("OnBuyCarBtnClick");
            Assert.Empty(db.GetSelectedCarInfo(6, "user1"));
            Assert.Equal(10000, Kpoint());
        }

        [Fact]
        public void TrialDriveOfACarNotYetTriedSetsUpTheTrialRaceAndGoesToLoading()
        {
            StartWebServer();
            KLounge_MainUI ui = Lounge();
            Open();
            ui.SendMessage("OnRightArrowBtnClick");
            // The trial button shows for the Ray, which user1 has not yet tried in the seed.
            Assert.True(ui.m_TrialRacingBtn.active);
            ui.SendMessage("OnTrialBtnClick");
            // The trial sets these session keys before the scene changes; the model name comes
            // from m_SpeedCarType.
            Assert.Equal(1, shared.getData("trialMode"));
            Assert.Equal("Speed3", shared.getData("TrialModel"));
            Assert.Equal("DreamThemePark", shared.getData("selectedStage"));
            Assert.Equal("SpeedMode", shared.getData("nextScene"));
            // OldLoadedStage exists right after the click, before the loading level comes up.
            Assert.NotNull(GameObject.Find("OldLoadedStage"));
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "loading", 10));
            // The trial is stored in the database and logged.
            Assert.Equal(3, ((Hashtable)db.GetTrialInfo("user1")[0])["carid"]);
            Assert.True(Logged("TrialInfo = 3"));
        }

        [Fact]
        public void TheUserInfoBarShowsNameLevelKPointsAndExperience()
        {
            // Sets 1234 K-points and 50 experience, then stores the refreshed row so the bar reads
            // the new values.
            db.UpdateKPointExp("user1", 1234, 50);
            shared.setData("UserInfo", db.GetUserInfo("user1")[0]);
            // Made after the session data is updated; its start code runs on the next frame.
            var info = Fill(Make<UserInfoBar>("InfoBar"));
            GameObject exp = Child(Child(Child(info.gameObject, "Anchor - ScreenTopLeft"), "Offset - ExpBar"), "ExpBar");
            UISlider slider = exp.AddComponent<UISlider>();
            UILabel label = Child<UILabel>(exp, "ExpBarLabel");
            EngineHost.Frame();
            Assert.Equal("Player1", info.m_PlayerName.text);
            Assert.Equal(string.Format(ChangeLanguagePack.GetText(TextType.LEVEL_TEXT), 1, ChangeLanguagePack.GetLevelString(1)), info.m_Level.text);
            Assert.Equal("1234", info.m_Kpoint.text);
            // 50 of 200 experience gives a slider value of 0.25 and the label "50/200".
            Assert.Equal(0.25f, slider.sliderValue, 3);
            Assert.Equal("50/200", label.text);
        }

        // ---- J12: the NGUI tuning screen on the lounge
        KLounge_TunningUI Tuning(KLounge_MainUI ui)
        {
            // The tuning UI lives on the object Fill made for the lounge's m_TunningUI field, so
            // Lounge must run first.
            GameObject tg = ui.m_TunningUI;
            tg.AddComponent<ActiveObjManager>();
            var t = tg.AddComponent<KLounge_TunningUI>();
            t.m_MainUI = ui.m_MainUI;
            t.m_MainUIScript = ui;
            Fill(t);
            // Each tab is a Fill-made child of the tuning object and gets its own
            // ActiveObjManager.
            foreach (GameObject tab in new[] { t.m_BumperBtn, t.m_WheelBtn, t.m_MufflerBtn, t.m_SpoilerBtn, t.m_ColorBtn, t.m_DecalBtn }) tab.AddComponent<ActiveObjManager>();
            t.m_PartsLabel = Enumerable.Range(0, 4).Select(i => Child<UILabel>(tg, "PartLabel" + i)).ToArray();
            // The table and slot objects are registered as prefabs by name and are also handed to
            // each slot root by reference.
            GameObject table = new GameObject("ItemSlotTbl");
            EngineHost.RegisterPrefab("ItemSlotTbl", table);
            ItemSlot slot = Fill(new GameObject("ItemSlot").AddComponent<ItemSlot>());
            // defaultFrame is set by hand because Fill leaves array fields alone.
            slot.defaultFrame = new[] { Child(slot.gameObject, "DefaultFrame") };
            EngineHost.RegisterPrefab("ItemSlot", slot.gameObject);
            // m_PartNum follows the index; the tests use root 0 for bumpers, 4 for colours and 5
            // for decals.
            t.m_ItemSlotRoots = Enumerable.Range(0, 6).Select(i =>
            {
                var r = Child<ItemSlotRoot>(tg, "ItemSlotRoot" + i);
                r.m_PartNum = i;
                r.m_MainUI = ui.gameObject;
                r.m_TunningUI = tg;
                // Assigned before Fill, so every root shares the tuning UI's avoid-event box
                // instead of getting a new child.
                r.m_AvoidEventBox = t.m_AvoidEventBox;
                r.m_ItemSlotTblPrefab = table;
                r.m_ItemSlotPrefab = slot.gameObject;
                return Fill(r);
            }).ToArray();
            // The HSB sliders are the colour root's custom bars, wired both ways: each bar reports
            // to the SliderHSB object, which holds the tuning UI it repaints the car through while
            // sliding.
            ItemSlotRoot colors = t.m_ItemSlotRoots[4];
            var hsb = Child<SliderHSB>(tg, "SliderHSB");
            hsb.m_KLounge_TunningUI = t;
            hsb.m_Slider_H = colors.m_CustomHColorBar;
            hsb.m_Slider_S = colors.m_CustomSColorBar;
            hsb.m_Slider_B = colors.m_CustomBColorBar;
            foreach (UISlider bar in new[] { hsb.m_Slider_H, hsb.m_Slider_S, hsb.m_Slider_B }) bar.eventReceiver = hsb.gameObject;
            return t;
        }

        KLounge_TunningUI OpenTuning(out KLounge_MainUI ui)
        {
            ui = Lounge();
            KLounge_TunningUI t = Tuning(ui);
            Open();
            // For an owned car the tuning screen opens on the bumpers; one frame lets it lay out
            // the slots.
            ui.SendMessage("OnTunningBtnClick");        // owned car: tuning opens on the bumpers
            EngineHost.Frame();
            return t;
        }

        [Fact]
        public void J12_InTuningABumperIsBoughtPutOnTheCarAndTakenOff()
        {
            KLounge_MainUI ui;
            KLounge_TunningUI t = OpenTuning(out ui);
            ItemSlotRoot bumpers = t.m_ItemSlotRoots[0];
            // Mode 1 is tuning; the upgrade test expects mode 2.
            Assert.Equal(1, ui.m_UIModeNum);
            // The seed offers two bumpers for car 2.
            Assert.Equal(2, bumpers.m_ItemSlotMaxNum);
            bumpers.m_ItemSlots[0].SendMessage("OnClick");     // Bumper 1, level 1, 500 K-points
            Assert.True(bumpers.m_BuyBtn.active);
            Assert.Equal("500", bumpers.m_BuyItemLabel.text);
            t.SendMessage("OnBuyItemBtnClick");
            EngineHost.Frame();
            // 10000 − 500 = 9500, and the bought bumper is also fitted, adding 3 to speed.
            Assert.Equal(9500, Kpoint());
            Assert.True(Owns(101));
            Assert.Equal(101, CarRow(2)["p_bumperID"]);
            Assert.Equal(3f, CarRow(2)["add_speed"]);
            // One bumper clone sits directly under the parts root.
            Assert.Equal(1, Count(ui.m_CurParts.m_Parts, "Bumper_01(Clone)"));
            // The purchase is queued for the server as an entry beginning with "101:0:".
            Assert.Contains("101:0:", (string)ui.m_BuyPartsArray[0]);
            // Taking the bumper off clears the slot and the speed bonus, but the part stays owned.
            t.SendMessage("OnUnEquipItemBtnClick");
            EngineHost.Frame();
            Assert.Equal(0, CarRow(2)["p_bumperID"]);
            Assert.Equal(0f, CarRow(2)["add_speed"]);
            Assert.Equal(0, Count(ui.m_CurParts.m_Parts, "Bumper_01(Clone)"));
            Assert.True(Owns(101));
            NoScriptErrors();
        }

        [Fact]
        public void APartAboveThePlayersLevelIsLockedAndTooFewKPointsRefuseABuy()
        {
            // 100 K-points is below Bumper 1's price of 500.
            db.UpdateKPoint("user1", 100);
            KLounge_MainUI ui;
            KLounge_TunningUI t = OpenTuning(out ui);
            ItemSlotRoot bumpers = t.m_ItemSlotRoots[0];
            bumpers.m_ItemSlots[1].SendMessage("OnClick");     // Bumper 2 needs level 5
            Assert.True(bumpers.m_LockedBtn.active);
            Assert.False(bumpers.m_BuyBtn.active);
            // The lock text is MESSAGE56 formatted with level 5 and that level's name.
            Assert.Equal(string.Format(ChangeLanguagePack.GetText(TextType.MESSAGE56), 5, ChangeLanguagePack.GetLevelString(5)), bumpers.m_LockedLabel.text);
            bumpers.m_ItemSlots[0].SendMessage("OnClick");
            t.SendMessage("OnBuyItemBtnClick");
            // The shortage message is MESSAGE21; nothing is spent, owned or fitted.
            Assert.Equal(ChangeLanguagePack.GetText(TextType.MESSAGE21), Popup(ui));
            Assert.Equal(100, Kpoint());
            Assert.False(Owns(101));
            Assert.Equal(0, CarRow(2)["p_bumperID"]);
        }

        [Fact]
        public void APresetColourAndAnHsbColourAreSetOnTheCarAndStored()
        {
            KLounge_MainUI ui;
            KLounge_TunningUI t = OpenTuning(out ui);
            t.SendMessage("OnColorBtnClick");
            EngineHost.Frame();
            ItemSlotRoot colors = t.m_ItemSlotRoots[4];
            // The colour list holds presets 421 and 422 and user colour 428, in that order.
            Assert.Equal(new[] { 421, 422, 428 }, colors.m_ItemSlots.Select(s => s.GetItemID()).ToArray());
            colors.m_ItemSlots[1].SendMessage("OnClick");      // Blue
            t.SendMessage("OnEquipItemBtnClick");
            Assert.Equal(422, CarRow(2)["p_colorID"]);
            // Equipping stores both the part id and the colour string in the car row.
            Assert.Equal("0 0 1", CarRow(2)["carColor"]);
            Near(new Color(0, 0, 1), BodyColor(ui.m_CurParts));
            EngineHost.Frame();
            colors.m_ItemSlots[2].SendMessage("OnClick");      // User colour 1 opens the HSB sliders at 180:50:50
            Assert.True(colors.m_CustomColorUI.active);
            // The hue slider opens at 0.5, that is 180 of 360.
            Assert.Equal(0.5f, colors.m_CustomHColorBar.sliderValue, 3);
            colors.m_CustomSColorBar.sliderValue = 1;
            // With hue 0.5 and saturation and brightness at 1 the colour is cyan (0, 1, 1), shown
            // on the body before anything is saved.
            colors.m_CustomBColorBar.sliderValue = 1;            // the car shows the colour while sliding
            Near(new Color(0, 1, 1), BodyColor(ui.m_CurParts));
            t.SendMessage("OnSetCustomColorBtnClick");
            // The custom colour is saved as part 428's string, and the car row points to 428.
            Assert.Equal("0 1 1", db.GetDecalStr(428));
            Assert.Equal(428, CarRow(2)["p_colorID"]);
            Near(new Color(0, 1, 1), BodyColor(ui.m_CurParts));
            // The lounge marks the colour as changed.
            Assert.True(ui.m_ChangedColorInfo);
        }

        [Fact]
        public void UnequippingTheChosenColourKeepsTheCarsColour()
        {
            KLounge_MainUI ui;
            KLounge_TunningUI t = OpenTuning(out ui);
            t.SendMessage("OnColorBtnClick");
            EngineHost.Frame();
            ItemSlotRoot colors = t.m_ItemSlotRoots[4];
            colors.m_ItemSlots[1].SendMessage("OnClick");      // Blue
            t.SendMessage("OnEquipItemBtnClick");
            EngineHost.Frame();
            colors.m_ItemSlots[1].SendMessage("OnClick");
            t.SendMessage("OnUnEquipItemBtnClick");            // a car always keeps a colour
            // The car row keeps the blue part, and the body stays blue.
            Assert.Equal(422, CarRow(2)["p_colorID"]);
            Near(new Color(0, 0, 1), BodyColor(ui.m_CurParts));
            NoScriptErrors();
        }

        [Fact]
        public void ADecalIsPutOnAndTakenOffTheCar()
        {
            // The star texture is registered before the scene opens, so loading the decal finds
            // it.
            Texture star = Star();
            KLounge_MainUI ui;
            KLounge_TunningUI t = OpenTuning(out ui);
            t.SendMessage("OnDecalBtnClick");
            EngineHost.Frame();
            ItemSlotRoot decals = t.m_ItemSlotRoots[5];
            decals.m_ItemSlots[0].SendMessage("OnClick");
            // Choosing a decal shows the set button.
            Assert.True(decals.m_SetDecalBtn.active);
            t.SendMessage("OnEquipItemBtnClick");
            Assert.Equal(601, CarRow(2)["p_decalID"]);
            Assert.Same(star, Front(ui.m_CurParts));
            EngineHost.Frame();
            // The default decal button resets the row to 0 and the front slot to the renderer's
            // shared default texture.
            t.SendMessage("OnDefaultDecalBtnClick");
            Assert.Equal(0, CarRow(2)["p_decalID"]);
            Assert.Same(DecalRenderer.g_DecalDefaultTex, Front(ui.m_CurParts));
        }

        // ---- J13: the older HUD garage ("/Cameras/GUI Camera" and "/HUD/TuneUI"), pressed through its camera
        // The older HUD garage, opened.
        KLoungeMain Hud()
        {
            Wheels();
            CarParts car = Car(Root("CarRoot"));
            // A 100 by 50 collider on the body makes a press on its centre hit the car.
            car.m_Parts.transform.Find("Body").gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 50, 50);
            GameObject guiCam = At("/Cameras/GUI Camera");
            // The GUI camera sits 10 units back at the origin; with one world unit per pixel, an
            // object at (x, y) is pressed at screen (x + 400, y + 240).
            guiCam.transform.position = new Vector3(0, 0, -10);
            guiCam.AddComponent<Camera>().orthographic = true;
            KLoungeMain k = guiCam.AddComponent<KLoungeMain>();
            k.m_MainCamera = At<Camera>("/Cameras/Main Camera");
            k.m_CurParts = car;
            string tune = "/HUD/TuneUI/";
            var sub = At<KLounge_SubTuneUI>("/HUD/TuneUI");
            At<FakeParent>(tune + "UI_TuneBtns/TextTuning");
            // Each button gets a collider scaled to 40 by 40 at its world position, the target
            // Click aims at.
            GameObject Btn(string path, float x, float y)
            {
                GameObject g = At(path);
                g.transform.position = new Vector3(x, y, 0);
                g.transform.localScale = new Vector3(40, 40, 1);
                g.AddComponent<BoxCollider>();
                g.AddComponent<Button>();
                return g;
            }
            string[] top = { "Bumper", "Wheel", "Muffler", "Spoiler", "Color", "Decal", "Back", "Prev", "Next" };
            // Each name is matched to a public m_T_{name}Btn field by reflection, so a name
            // without such a field throws; the nine buttons sit 50 apart along y = 200, from x =
            // −300 to x = 100.
            for (int i = 0; i < top.Length; i++) typeof(KLoungeMain).GetField("m_T_" + top[i] + "Btn").SetValue(k, Btn(tune + "UI_TuneBtns/" + top[i], -300 + 50 * i, 200));
            k.m_T_BuyItemBtn = Btn(tune + "UI_Buy/Buy", -200, -150);
            k.m_T_AttachItemBtn = Btn(tune + "UI_Attach/Attach", 0, 0);
            k.m_T_DettachItemBtn = Btn(tune + "UI_Detach/Detach", 0, 0);
            k.m_PopupBox = At<ExText>("/HUD/Popup").gameObject;
            k.m_PopupOKBtn = Btn("/HUD/Popup/OK", -100, -100);
            // list entries TS_Item, TS_Item1, ...: four bumpers, two wheels, four mufflers, six spoilers, eight colours, two decals
            GameObject[] List(string path, int n, string btn) { return Enumerable.Range(0, n).Select(i => Btn(tune + path + "/TS_Item" + (i == 0 ? "" : "" + i) + "/" + btn, -300 + 60 * i, 100)).ToArray(); }
            // List entries sit 60 apart along y = 100; the first is named TS_Item and later ones
            // TS_Item1, TS_Item2 and so on.
            var lists = new[] { List("UI_Bumper/TuneSelect", 4, "Btn"), List("UI_Wheel/TuneSelect", 2, "Btn"), List("UI_Muffler/TuneSelect", 4, "Btn"),
                List("UI_Spoiler/TuneSelect", 6, "Btn"), List("ColorUI/ColorSelect", 8, "BtnBG"), List("DecalUI/DecalSelect", 2, "Btn") };
            // Every list entry's button gets Button3, the component the item id is read from.
            foreach (GameObject b in lists.SelectMany(l => l)) b.AddComponent<Button3>();
            var colors = At<ColorBtns>(tune + "ColorUI/ColorSelect");
            foreach (GameObject bg in lists[4]) Child<ExText>(bg.transform.parent.gameObject, "txtDesc");
            // The first two colour entries are presets and the third is the single user colour,
            // matching the one-slot m_UserColVal.
            colors.m_ColorBtn = lists[4].Take(2).ToArray();
            colors.m_UserColBtn = new[] { lists[4][2] };
            colors.m_UserColVal = new Color[1];
            // Each colour entry gets a Swatch renderer beside its background button.
            colors.m_BtnColorObjs = lists[4].Select(bg => Child<Renderer>(bg.transform.parent.gameObject, "Swatch").gameObject).ToArray();
            colors.m_KLoungeMain = k;
            colors.m_KSUI = sub;
            var picker = At<ColorPickup>(tune + "ColorUI/ColorPickupDlg");
            colors.m_ColorPickupDlg = picker.gameObject;
            picker.m_UICamera = guiCam.camera;
            picker.transform.localScale = new Vector3(2, 1, 1);     // a scaled dialog: its bars are 200 wide on screen
            GameObject Bar(string name, string txt, string arrow)
            {
                GameObject g = At(tune + "ColorUI/ColorPickupDlg/" + name);
                g.transform.localScale = new Vector3(100, 20, 1);
                // Layer 16 and a collider scaled to 100 by 20 make each bar a touch target; the
                // dialog's x scale of 2 makes it 200 pixels wide.
                g.layer = 16;
                g.AddComponent<BoxCollider>();
                g.AddComponent<ColorPickupBar>().m_Arrow = Child(g, arrow);
                Child(g, txt);
                return g;
            }
            picker.m_HUE = Bar("HUE", "HueBarTXT", "HArrow");
            // Names are kept as the picker looks them up, Staturation included.
            picker.m_Saturation = Bar("Staturation", "STBarTXT", "SRArrow");
            picker.m_Brightness = Bar("Brightness", "BrightBarTXT", "BRArrow");
            colors.m_ColorChangeBtn = Btn(tune + "UI_BuyColor/ColorChangeBtn", 0, 0);
            colors.m_ColorResetBtn = Btn(tune + "UI_BuyColor/ColorResetBtn", 0, 0);
            colors.m_ColorBaseBtn = Btn(tune + "UI_BuyColor/ColorBaseBtn", 0, 0);
            var decals = At<DecalBtns>(tune + "DecalUI/DecalSelect");
            decals.m_DecalBtn = lists[5];
            decals.m_DecalResetBtn = Btn(tune + "UI_BuyDecal/DecalResetBtn", 0, 0);
            decals.m_DecalChangeBtn = Btn(tune + "UI_BuyDecal/DecalChangeBtn", 0, 0);
            // Each of the bar's six text objects gets an ExText so Text can read it.
            k.m_KLoungeBar = Fill(At<KLounge_Bar>("/HUD/Bar"));
            foreach (GameObject g in new[] { k.m_KLoungeBar.m_UserObj, k.m_KLoungeBar.m_UserObj_shadow, k.m_KLoungeBar.m_LevelObj, k.m_KLoungeBar.m_LevelObj_shadow, k.m_KLoungeBar.m_KpointObj, k.m_KLoungeBar.m_KpointObj_shadow }) g.AddComponent<ExText>();
            // The scroll's arrows are the top-row Prev and Next buttons.
            var scroll = At<TouchScroll>("/TouchScroll");
            scroll.m_LeftArrow = k.m_T_PrevBtn;
            scroll.m_RightArrow = k.m_T_NextBtn;
            // Opened last, once every path the HUD scripts look up exists.
            Open();
            return k;
        }

        // A press and release of the mouse on the object, through the HUD camera (one world unit a pixel).
        static void Click(GameObject g)
        {
            Vector3 p = g.transform.position;
            // Centre of the object in screen pixels; for example the Bumper tab at (−300, 200) is
            // pressed at (100, 440).
            Input.mousePosition = new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, 0);
            // Press and release fall in separate frames, so scripts see a down frame followed by
            // an up frame.
            Input.SetMouseButton(0, true);
            EngineHost.Frame();
            Input.SetMouseButton(0, false);
            EngineHost.Frame();
        }
        /// <summary>
        /// _userStr is the text last set on the ExText.
        /// </summary>
        static string Text(GameObject g) { return ((ExText)g.GetComponent(typeof(ExText)))._userStr; }
        /// <summary>
        /// Found by full path on each call.
        /// </summary>
        static KLounge_SubTuneUI Sub() { return (KLounge_SubTuneUI)GameObject.Find("/HUD/TuneUI").GetComponent(typeof(KLounge_SubTuneUI)); }

        [Fact]
        public void J13_OnTheHudABumperIsBoughtAttachedAndDetached()
        {
            KLoungeMain k = Hud();
            // The HUD opens in mode 1, the wheels; the Bumper tab switches to mode 0.
            Assert.Equal(1, Sub().getTuningMode());            // it opens on the wheels
            Click(k.m_T_BumperBtn);
            Assert.Equal(0, Sub().getTuningMode());
            GameObject[] btns = Sub().GetScrollBtns(0);
            Assert.Equal(101, ((Button3)btns[0].GetComponent(typeof(Button3))).GetItemID());
            // A first click on an entry only fits the part for viewing; the balance is unchanged
            // until Buy.
            Click(btns[0]);                                   // Bumper 1 goes on the car to look at
            Assert.Equal(1, Count(k.m_CurParts.m_Parts, "Bumper_01(Clone)"));
            Assert.Equal("10000", Text(k.m_KLoungeBar.m_KpointObj));
            Click(k.m_T_BuyItemBtn);
            Assert.Equal(9500, Kpoint());
            // Both the K-point text and its shadow show 9500.
            Assert.Equal("9500", Text(k.m_KLoungeBar.m_KpointObj_shadow));
            Assert.Equal("Player1", Text(k.m_KLoungeBar.m_UserObj));
            Assert.True(Owns(101));
            Assert.Equal(101, CarRow(2)["p_bumperID"]);
            Assert.Equal(3f, CarRow(2)["add_speed"]);
            Click(k.m_T_DettachItemBtn);
            Assert.Equal(0, CarRow(2)["p_bumperID"]);
            Assert.Equal(0f, CarRow(2)["add_speed"]);
            Assert.Equal(0, Count(k.m_CurParts.m_Parts, "Bumper_01(Clone)"));
            NoScriptErrors();
        }

        [Fact]
        public void OnTheHudAPartAboveThePlayersLevelIsNotSold()
        {
            KLoungeMain k = Hud();
            Click(k.m_T_BumperBtn);
            // Bumper 2 is tried on, the buy is refused with the level message in the popup, and OK
            // closes the popup.
            Click(Sub().GetScrollBtns(0)[1]);                   // Bumper 2 needs level 5
            Click(k.m_T_BuyItemBtn);
            Assert.Equal(string.Format(ChangeLanguagePack.GetText(TextType.MESSAGE56), 5, ChangeLanguagePack.GetLevelString(5)), Text(k.m_PopupBox));
            Assert.True(k.m_PopupBox.active);
            Assert.Equal(10000, Kpoint());
            Assert.False(Owns(102));
            Click(k.m_PopupOKBtn);
            Assert.False(k.m_PopupBox.active);
        }

        [Fact]
        public void OnTheHudALongListStepsByItsArrowsAndSnapsAfterADrag()
        {
            KLoungeMain k = Hud();
            Click(k.m_T_SpoilerBtn);                          // six entries, four seen at once
            TouchScroll scroll = Sub().GetTouchScroll();
            Transform list = scroll.m_List.transform;
            Assert.False(k.m_T_PrevBtn.active);
            Assert.True(k.m_T_NextBtn.active);
            // One step moves the list 100 to the left, to −100, over the next frames.
            Click(k.m_T_NextBtn);
            EngineHost.Run(10);
            Assert.Equal(1, scroll.m_CurIndex);
            Assert.Equal(-100f, list.localPosition.x, 1);
            Assert.True(k.m_T_PrevBtn.active);
            // Screen position of the third entry, with the same +400 and +240 offset Click uses.
            Vector3 p = Sub().GetScrollBtns(3)[2].transform.position;   // drag an entry 130 to the right
            Input.mousePosition = new Vector3(p.x + 400, p.y + 240, 0);
            Input.SetMouseButton(0, true);
            EngineHost.Frame();
            Input.mousePosition += new Vector3(130, 0, 0);
            EngineHost.Frame();
            // While the button is held the list follows the pointer: −100 + 130 = 30.
            Assert.Equal(30f, list.localPosition.x, 1);
            Input.SetMouseButton(0, false);
            // On release the list snaps to the nearest step, index 0 at x = 0, and Prev is hidden
            // again.
            EngineHost.Run(10);
            Assert.Equal(0, scroll.m_CurIndex);
            Assert.Equal(0f, list.localPosition.x, 1);
            Assert.False(k.m_T_PrevBtn.active);
            Assert.Null(k.m_CurItemBtn);                       // a drag chooses nothing
        }

        [Fact]
        public void OnTheHudATapOnTheCarShowsItWholeAndBackBringsTheListAgain()
        {
            KLoungeMain k = Hud();
            GameObject wheels = GameObject.Find("/HUD/TuneUI/UI_Wheel");
            // A click on the body collider enters car-view mode and hides the wheel list.
            Click(k.m_CurParts.m_Parts.transform.Find("Body").gameObject);
            Assert.True(k.CarViewMode);
            Assert.False(wheels.active);
            Click(k.m_T_BackBtn);
            Assert.False(k.CarViewMode);
            Assert.True(GameObject.Find("/HUD/TuneUI/UI_Wheel").active);
        }

        [Fact]
        public void OnTheHudAPickedUserColourAndAPresetColourAreStored()
        {
            KLoungeMain k = Hud();
            Click(k.m_T_ColorBtn);
            GameObject[] bgs = Sub().GetScrollBtns(4);
            // The user colour opens the picker at depth 1, its hue at 0 from the car's red body.
            Click(bgs[2]);                                    // User colour 1 opens the picker on the car's red
            Assert.Equal(1, Sub().getColorDepth());
            ColorPickupBar hue = (ColorPickupBar)GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/HUE").GetComponent(typeof(ColorPickupBar));
            Assert.Equal(0f, hue.m_ColorVal);
            Vector3 p = hue.transform.position;                 // a touch on the middle of the hue bar
            Vector2 at = new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f);
            // The touch lands on the bar's centre, half of its 200-pixel width, giving hue 0.5;
            // the touches are cleared afterwards so later frames see none.
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
            EngineHost.Frame();
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
            EngineHost.Frame();
            Input.SetTouches();
            Assert.Equal(0.5f, hue.m_ColorVal, 3);
            // Hue 0.5 with the red's full saturation and brightness gives cyan.
            Near(new Color(0, 1, 1), BodyColor(k.m_CurParts));
            // Change saves the colour to part 428 and closes the picker; a preset chosen later is
            // saved the same way.
            Click(Sub().m_ColorChangeBtn);
            Assert.Equal(0, Sub().getColorDepth());
            Near(new Color(0, 1, 1), Rgb(db.GetDecalStr(428)));
            Assert.Equal(428, CarRow(2)["p_colorID"]);
            Near(new Color(0, 1, 1), BodyColor(k.m_CurParts));
            Click(bgs[1]);                                    // Blue
            Near(new Color(0, 0, 1), BodyColor(k.m_CurParts));
            Click(Sub().m_ColorChangeBtn);
            Assert.Equal(422, CarRow(2)["p_colorID"]);
            Assert.Equal("0 0 1", CarRow(2)["carColor"]);
        }

        [Fact]
        public void OnTheHudThePickerOpensOnAPinkCarsHue()
        {
            KLoungeMain k = Hud();
            // Pink (1, 0, 0.5) has a hue of 330 degrees, which is 11/12 of the bar.
            k.m_CurParts.m_Parts.transform.Find("Body").gameObject.renderer.materials[0].color = new Color(1, 0, 0.5f);
            Click(k.m_T_ColorBtn);
            Click(Sub().GetScrollBtns(4)[2]);
            ColorPickupBar hue = (ColorPickupBar)GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/HUE").GetComponent(typeof(ColorPickupBar));
            Assert.Equal(11f / 12, hue.m_ColorVal, 3);
        }

        [Fact]
        public void OnTheHudADecalIsChosenStoredAndReset()
        {
            Texture star = Star();
            KLoungeMain k = Hud();
            Click(k.m_T_DecalBtn);
            Click(Sub().GetScrollBtns(5)[0]);
            // Choosing the first decal sets m_CurDecal to 0; choosing it again takes the decal off
            // and sets −1.
            Assert.Equal(0, Sub().m_CDecalBtns.m_CurDecal);
            Assert.Same(star, Front(k.m_CurParts));
            Click(Sub().GetScrollBtns(5)[0]);                   // pressed again, it comes off
            Assert.Equal(-1, Sub().m_CDecalBtns.m_CurDecal);
            Assert.Same(DecalRenderer.g_DecalDefaultTex, Front(k.m_CurParts));
            Click(Sub().GetScrollBtns(5)[0]);
            // Only Change writes 601 to the car row; Reset clears it back to 0.
            Click(Sub().m_DecalChangeBtn);
            Assert.Equal(601, CarRow(2)["p_decalID"]);
            Click(Sub().m_DecalResetBtn);
            Assert.Equal(-1, Sub().m_CDecalBtns.m_CurDecal);
            Assert.Equal(0, CarRow(2)["p_decalID"]);
            Assert.Same(DecalRenderer.g_DecalDefaultTex, Front(k.m_CurParts));
        }

        // ---- J14: stat upgrades on the lounge
        UpgradeBtns[] upgradeBtns;

        /// <summary>
        /// Fills upgradeBtns, which Press reads, so it has to run before any Press.
        /// </summary>
        KLounge_UpgradeUI Upgrades(KLounge_MainUI ui)
        {
            ui.m_UpgradeUI.AddComponent<ActiveObjManager>();
            var up = Fill(ui.m_UpgradeUI.AddComponent<KLounge_UpgradeUI>());
            // bars and stats pair up by index: speed, handling, accel, armor.
            string[] bars = { "U_SpdBar", "U_HandlingBar", "U_AccelBar", "U_ArmorBar" }, stats = { "speed", "handling", "accel", "armor" };
            up.m_UpgradeBars = new UpgradeBar[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject bar = Child(ui.m_UpgradeUI, bars[i]);
                // Each bar gets children named BarAdd0..2, BarDefault0..2 and "Bar 0".."Bar 2",
                // the last with a space before the digit.
                foreach (string n in new[] { "BarAdd", "BarDefault", "Bar " }) for (int j = 0; j < 3; j++) Child(bar, n + j);
                up.m_UpgradeBars[i] = bar.AddComponent<UpgradeBar>();
                // HUD paths per stat, for example /HUD/UpgradeUI/UG_Btn_speed/Btn_speed, the one
                // SpeedBtn finds.
                string g = "/HUD/UpgradeUI/UG_Btn_" + stats[i] + "/";
                At<ExText>(g + "txtDesc");
                At<Renderer>(g + "BtnBG");
                At(g + "BuyKPointIcon");
                At<ButtonUpgrade>(g + "Btn_" + stats[i]);
            }
            At<ExText>("/HUD/UpgradeUI/UI_UpgradeBtn/txt_Kpoint");
            At("/HUD/UpgradeUI/UI_UpgradeBtn/BuyKPointIcon");
            // Six buttons, indices 0 to 5; the tests use 0 to add a speed level, 4 to spend
            // pending levels and 5 to drop them.
            upgradeBtns = Enumerable.Range(0, 6).Select(i =>
            {
                var b = Child<UpgradeBtns>(ui.m_UpgradeUI, "UpgradeBtn" + i);
                b.m_UpgradeUI = up;
                b.index = i;
                return b;
            }).ToArray();
            return up;
        }

        KLounge_UpgradeUI OpenUpgrades(out KLounge_MainUI ui)
        {
            ui = Lounge();
            KLounge_UpgradeUI up = Upgrades(ui);
            Open();
            ui.SendMessage("OnUpgradeBtnClick");
            // 30 frames let the bars grow to the car's values before any press.
            EngineHost.Run(30);                                 // the bars grow to the car's values
            return up;
        }

        /// <summary>
        /// 20 frames after each click let the bar settle.
        /// </summary>
        void Press(int index) { upgradeBtns[index].SendMessage("OnClick"); EngineHost.Run(20); }
        static ButtonUpgrade SpeedBtn() { return (ButtonUpgrade)GameObject.Find("/HUD/UpgradeUI/UG_Btn_speed/Btn_speed").GetComponent(typeof(ButtonUpgrade)); }

        [Fact]
        public void J14_AnUpgradeSpendsKPointsAndRaisesTheStat()
        {
            // A Soul row with speed 104; GalleryId 11 then opens the lounge on it.
            db.AddCarToCarInfo("user1", 11, "104", "14", "8", "1250");   // a bought Soul
            shared.setData("GalleryId", 11);
            KLounge_MainUI ui;
            KLounge_UpgradeUI up = OpenUpgrades(out ui);
            Assert.Equal(2, ui.m_UIModeNum);
            Assert.Equal("10000", up.m_KpointLabel.text);
            Press(0);                                           // one speed level
            int cost = up.m_UpgradeBars[0].GetUseKpoint();
            Assert.True(cost > 0);
            // A pending level's cost comes off the label at once but off the database only when
            // spent.
            Assert.Equal((10000 - cost).ToString(), up.m_KpointLabel.text);
            Assert.True(SpeedBtn().m_IsActive);
            Press(4);                                           // spend: the bar takes the level in, its button goes idle
            Assert.False(SpeedBtn().m_IsActive);
            Assert.Equal(1, CarRow(11)["upSpeedLevel"]);
            // 104 + 3 = 107 for one speed level.
            Assert.Equal(107f, CarRow(11)["speed"]);
            Assert.Equal(10000 - cost, Kpoint());
            Assert.Equal((10000 - cost).ToString(), ui.m_Kpoint.text);
            NoScriptErrors();
        }

        [Fact]
        public void UpgradesStopAtTheTopLevel()
        {
            KLounge_MainUI ui;
            KLounge_UpgradeUI up = OpenUpgrades(out ui);
            // Eight presses against a top level of 7, so the last press adds nothing.
            for (int i = 0; i < 8; i++) Press(0);
            Assert.Equal(7, up.m_UpgradeBars[0].GetLevel());
            Assert.True(SpeedBtn().m_IsMax);
            Assert.Equal(2, up.m_UpgradeBars[0].Plus());
            Press(4);
            Assert.Equal(7, CarRow(2)["upSpeedLevel"]);
            // Car 2's speed of 100 plus 7 levels of 3 gives 121.
            Assert.Equal(121f, CarRow(2)["speed"]);
            int left = Kpoint();
            // Past the top, a press and a spend leave both the level and the balance unchanged.
            Press(0);
            Press(4);
            Assert.Equal(7, CarRow(2)["upSpeedLevel"]);
            Assert.Equal(left, Kpoint());
        }

        [Fact]
        public void ABarOfNineLevelsCountsUpToItsTop()
        {
            KLounge_MainUI ui;
            KLounge_UpgradeUI up = OpenUpgrades(out ui);
            // A copy of car 2's upgrade row with maxSpeedLevel 9, so the database row itself is
            // not changed.
            Hashtable nine = new Hashtable((Hashtable)db.GetUpgradeTableForCar(2)[0]) { ["maxSpeedLevel"] = 9 };
            up.m_UpgradeBars[0].SetValue(0, 0, 100, 200, nine);
            for (int i = 0; i < 9; i++) Press(0);
            Assert.Equal(9, up.m_UpgradeBars[0].GetLevel());
            Assert.True(SpeedBtn().m_IsMax);
            NoScriptErrors();
        }

        [Fact]
        public void AnUpgradeBeyondTheKPointsIsRefusedAndPendingLevelsAreDropped()
        {
            // 1000 K-points cover two 500 levels; the third press is refused with MESSAGE21 and
            // the label shows 0.
            db.UpdateKPoint("user1", 1000);
            KLounge_MainUI ui;
            KLounge_UpgradeUI up = OpenUpgrades(out ui);
            Press(0);
            Press(0);                                           // two speed levels, 500 each
            Press(0);
            Assert.Equal(2, up.m_UpgradeBars[0].GetLevel());
            Assert.Equal(ChangeLanguagePack.GetText(TextType.MESSAGE21), Popup(ui));
            Assert.Equal("0", up.m_KpointLabel.text);
            // Dropping the pending levels sets the level back to 0 and the label to 1000; spending
            // afterwards writes nothing.
            Press(5);                                           // drop them
            Assert.Equal(0, up.m_UpgradeBars[0].GetLevel());
            Assert.Equal("1000", up.m_KpointLabel.text);
            Press(4);
            Assert.Equal(0, CarRow(2)["upSpeedLevel"]);
            Assert.Equal(1000, Kpoint());
        }

        // ---- J15: a car shows its parts and stats and turns on the turntable
        [Fact]
        public void J15_PartsAndStatsFromTheDatabaseGoOnACarThatTurnsAndMakesFaces()
        {
            Wheels();
            CarParts car = Car(Root("CarRoot"));
            // Rigidbody and CarControl receive the stats SetAbility sets.
            car.gameObject.AddComponent<Rigidbody>();
            CarControl control = car.gameObject.AddComponent<CarControl>();
            // Each face part gets its own renderer, whose texture offset shows the current face.
            CarDecorate Face(string n) { var f = Child<CarDecorate>(car.gameObject, n); f.gameObject.AddComponent<Renderer>(); return f; }
            CarDecorate eye = Face("Eye");
            car.m_CarDecoEye = eye.gameObject;
            car.m_CarDecoMouth = Face("Mouth").gameObject;
            Open();
            // SetParts returns false when it fits the part and true when it is already on, and the
            // second call adds no clone.
            Assert.False(car.SetParts(2, 101, true));
            Assert.True(car.SetParts(2, 101, true));            // already on
            Assert.Equal(1, Count(car.m_Parts, "Bumper_01(Clone)"));
            car.SetParts(2, 422, true);
            Near(new Color(0, 0, 1), BodyColor(car));
            // Adds colour part 423 with a three-letter name and its detail row for car 2.
            db.excuteQuery("INSERT INTO parts_tbl VALUES (423,4,'Red','1 0 0',2,1,0,0,0,''); INSERT INTO partsDetail_tbl (partsno,carid,px,py,pz) VALUES (423,2,1,0,0)", false);
            car.SetParts(2, 423, true);                         // a colour with a short name
            Near(new Color(1, 0, 0), BodyColor(car));
            Texture star = Star();
            car.SetParts(2, 601, true);
            Assert.Same(star, Front(car));
            car.SetParts(2, 601, false);
            Assert.Same(DecalRenderer.g_DecalDefaultTex, Front(car));
            // Car 2's stats: speed 100, steer 12, motor peak 7 and mass 1200.
            car.SetAbility("user1");
            Assert.Equal(100f, control.maxSpeed);
            Assert.Equal(12f, control.steerMax);
            Assert.Equal(7f, control.motorPerformancePeak);
            Assert.Equal(7f, control.orgMotorPerformancePeak);
            Assert.Equal(1200f, car.rigidbody.mass);
            // rotateAnim turns toward the target over time; 4 seconds are enough for 90 degrees.
            car.rotateAnim(90);
            EngineHost.RunSeconds(4);
            Assert.Equal(90f, car.getAngle(), 1);
            // From 350 to 0 the short way is 10 degrees, done within a second.
            car.setAngle(350);
            car.rotateAnim(0);                                  // across north, done within a second
            EngineHost.RunSeconds(1);
            Assert.Equal(0f, car.getAngle(), 1);
            car.CarDecoAni = true;                              // the face changes every two seconds
            EngineHost.RunSeconds(4.1f);
            // After 4.1 seconds the eye shows face 1, its texture offset moved one sixth along.
            Assert.Equal(1, eye.m_CurDeco);
            Assert.Equal(new Vector2(1f / 6, 0), eye.renderer.material.GetTextureOffset("_MainTex"));
            NoScriptErrors();
        }

        [Fact]
        public void TakingDecalsOffOneCarLeavesAnotherCarsDecals()
        {
            Wheels();
            // Both cars wear decal 601; taking it off one must leave the other's front slot alone.
            CarParts car = Car(Root("CarRoot")), other = Car(Root("OtherRoot"));
            Texture star = Star();
            Open();
            car.SetParts(2, 601, true);
            other.SetParts(2, 601, true);
            other.SetParts(2, 601, false);
            Assert.Same(DecalRenderer.g_DecalDefaultTex, Front(other));
            Assert.Same(star, Front(car));
        }

        // ---- J16: the photo gallery
        // The gallery scene, opened.
        Gallery Gallery(float depth = 0)
        {
            GameObject root = Root("Gallery");
            var g = root.AddComponent<Gallery>();
            g.m_Camera = Child<Camera>(root, "Camera");
            g.m_Camera.orthographic = true;
            g.m_car = Enumerable.Range(0, 5).Select(i =>
            {
                var car = Child<BoxCollider>(root, "Photo" + i).gameObject;
                car.AddComponent<Renderer>();
                // Five photos 150 apart, from x = −300 to 300, with index 2 in front at x = 0;
                // depth pushes the side photos back by depth times their distance from the centre,
                // so depth 5 gives z = 20, 15, 10, 15, 20.
                car.transform.position = new Vector3(-300 + 150 * i, 0, 10 + depth * Math.Abs(i - 2));
                // The front photo is twice the size of the others.
                car.transform.localScale = i == 2 ? new Vector3(200, 150, 1) : new Vector3(100, 75, 1);
                return car;
            }).ToArray();
            g.m_carPosX = new float[5]; g.m_carPosZ = new float[5]; g.m_carScaleX = new float[5]; g.m_carScaleY = new float[5]; g.m_carRotY = new float[5];
            // Twelve cars whose carName and urlID follow the index, so car 2 shows logo2 and its
            // page uses model M2.
            g.m_carTexture = Enumerable.Range(0, 12).Select(i => new CarTexture { carName = "logo" + i, urlID = "M" + i, texture = new Texture2D[5] }).ToArray();
            g.m_CarLogo = Child<UISprite>(root, "Logo");
            g.m_yellowCircle = Enumerable.Range(0, 5).Select(i => Child<UITexture>(root, "Dot" + i).gameObject).ToArray();
            g.m_yellowTexture = new Texture2D(1, 1);
            g.m_grayTexture = new Texture2D(1, 1);
            g.m_BtnBack = Child(root, "Back");
            g.m_BtnMore = Child(root, "More");
            Open();
            return g;
        }

        /// <summary>
        /// Height 240 is the screen's middle row, and x = 400 is its centre.
        /// </summary>
        static void Mouse(float x, bool down) { Input.mousePosition = new Vector3(x, 240, 0); Input.SetMouseButton(0, down); EngineHost.Frame(); }

        [Fact]
        public void J16_TheCarouselStepsToTheNextPhotoAndATapOnTheFrontOneOpensTheMakersPage()
        {
            Gallery g = Gallery();
            Assert.Equal("logo2", g.m_CarLogo.spriteName);
            GameObject second = g.m_car[1];
            Mouse(400, true);
            // A 100-pixel drag to the right moves every photo one place: the old second photo
            // becomes the front one at x = 0, and the fifth dot turns yellow.
            Mouse(500, true);                                   // a drag to the right steps the carousel
            Mouse(500, false);
            EngineHost.Run(80);
            Assert.Same(second, g.m_car[2]);
            Assert.Equal(0f, second.transform.position.x, 1);
            Assert.Same(g.m_yellowTexture, ((UITexture)g.m_yellowCircle[4].GetComponent(typeof(UITexture))).mainTexture);
            // Dragging opens no page.
            Assert.Empty(EngineHost.OpenedURLs);
            // Press and release on the centre without moving is a tap on the front photo, which
            // opens its page within 0.3 seconds.
            Mouse(400, true);                                   // a tap on the front photo
            Mouse(400, false);
            EngineHost.RunSeconds(0.3f);
            Assert.Equal(new[] { "http://m.carmaker.example/detail.do?model=M2&imgTypeCd=5" }, EngineHost.OpenedURLs);
            NoScriptErrors();
        }

        [Fact]
        public void TheCarouselStepsWhenTheFrontPhotoIsNearerThanTheOthers()
        {
            Gallery g = Gallery(5);
            GameObject second = g.m_car[1];
            Mouse(400, true);
            Mouse(500, true);
            Mouse(500, false);
            EngineHost.Run(80);
            Assert.Same(second, g.m_car[2]);
            // The new front photo takes the front depth, z = 10.
            Assert.Equal(10f, second.transform.position.z, 1);
            Mouse(400, true);                                   // input is taken again
            Mouse(400, false);
            EngineHost.RunSeconds(0.3f);
            // The tap is still taken after the step, so one page opens.
            Assert.Single(EngineHost.OpenedURLs);
        }

        [Fact]
        public void TheGalleryMoreButtonOpensTheMakersHomeForCarSevenAndBackReturnsToTheLounge()
        {
            shared.setData("GalleryId", 7);
            Gallery g = Gallery();
            // OnBtnClick takes the pressed button object as its argument.
            g.SendMessage("OnBtnClick", g.m_BtnMore);
            Assert.Equal(new[] { "http://m.carmaker.example/" }, EngineHost.OpenedURLs);
            g.SendMessage("OnBtnClick", g.m_BtnBack);
            EngineHost.Frame();
            Assert.Equal("KLounge", Application.loadedLevelName);
        }

        // ---- J17: friend invites
        [Fact]
        public void J17_TheFriendListFillsAndAnInviteGoesToTheServer()
        {
            StartWebServer();
            // The phone's contacts, merged with the invite already stored for Lee.
            AndroidJavaObject.Answers["GetList"] = "Kim\t010-1234-5678\nLee\t+82 10-8765-4321\nShort\t1234";
            // The stored invite marks the second contact as invited; the test expects it to match
            // that contact even though its number is written in international form.
            db.excuteQuery("INSERT INTO main.friends_tbl VALUES ('Lee','010-8765-4321','true','false','false')", false);
            // The row prefab is registered by name and also handed to the list.
            GameObject prefab = Fill(new GameObject("FriendItem").AddComponent<FriendItem>()).gameObject;
            EngineHost.RegisterPrefab("FriendItem", prefab);
            GameObject root = Root("Main");
            var main = root.AddComponent<ModeSelectMain>();
            main.m_ListGridRoot = Child(root, "Grid");
            main.m_ListItemPrefab = prefab;
            Open();
            FriendItem[] rows = main.m_ListGridRoot.GetComponentsInChildren<FriendItem>();
            // The third contact, with a four-digit number, is not listed.
            Assert.Equal(new[] { "Kim", "Lee" }, rows.Select(r => r.m_FriendName.text).ToArray());
            Assert.False(rows[0].doneInvite);
            Assert.True(rows[1].doneInvite);                    // invited before: its button is off
            Assert.False(rows[1].m_InviteBtn.isEnabled);
            // The invite goes through the web server; RunUntil waits for the row's doneInvite
            // flag.
            rows[0].OnBtnClick();
            Assert.True(EngineHost.RunUntil(() => rows[0].doneInvite, 10));
            Assert.False(rows[0].m_InviteBtn.isEnabled);
            // The invited contact is saved with its number and an invite flag of "true".
            Hashtable stored = db.excuteQuery("SELECT * FROM main.friends_tbl WHERE name = 'Kim'", true).Cast<Hashtable>().Single();
            Assert.Equal("010-1234-5678", stored["phoneno"]);
            Assert.Equal("true", stored["invite"]);
            Assert.Equal("true", ((Hashtable)db.GetFriendsList()[0])["invite"]);   // the list kept for the next visit
            // A second click on an already invited row starts no request, so the root holds only
            // the first invite's SMwww.
            rows[1].OnBtnClick();                               // an invited friend is not sent again
            Assert.Single(root.GetComponents(typeof(SMwww)));
            NoScriptErrors();
        }
    }
}
