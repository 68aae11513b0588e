using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Takes the messages the scripts send to a scene object.</summary>
    public class EffectsReceiver : MonoBehaviour
    {
        /// <summary>
        /// Messages in arrival order; SelectStage keeps its argument in the entry, so a test can
        /// compare the whole list at once.
        /// </summary>
        public List<string> Calls = new List<string>();
        public void TweensDone(GameObject go) { Calls.Add("TweensDone"); }
        public void CurveDone(GameObject go) { Calls.Add("CurveDone"); }
        public void SelectStage(string stage) { Calls.Add("SelectStage " + stage); }
    }

    // Tweens and effects (J7; its timers: ServicesTests.TimersFireAfterTheirTimeAndCallbacksRemoveThemselves), banners (J8), stage picker (J29), result balloons (J30), mission result (J31).
    public class EffectsTests : EngineTest
    {
        /// <summary>
        /// Read when xUnit constructs the class, which it does for each test, so Dispose can put
        /// back the proxy StartAds replaces; WebRequest.DefaultWebProxy is static and would
        /// otherwise affect every later request in the process.
        /// </summary>
        readonly IWebProxy savedProxy = WebRequest.DefaultWebProxy;
        /// <summary>
        /// Stays null unless StartAds ran, which Dispose checks before deleting.
        /// </summary>
        string adsFile;

        public override void Dispose()
        {
            // The server is stopped first because it serves from the ads file, and that file is
            // deleted only at the end, after the base cleanup.
            AdServer.Stop();
            WebRequest.DefaultWebProxy = savedProxy;
            base.Dispose();
            if (adsFile != null) File.Delete(adsFile);
        }

        // The ad stand-in serves these data lines; the ad addresses written in the scripts reach it as their HTTP proxy.
        void StartAds(params string[] lines)
        {
            // Built by appending to the DataFolder path, so the file sits beside that folder
            // rather than inside it.
            adsFile = DataFolder + "-ads.txt";
            File.WriteAllLines(adsFile, lines);
            // Port 0 is passed in; the proxy below uses whatever AdServer.Port reports once the
            // server has started.
            AdServer.Start(adsFile, 0);
            // The WWW stub builds its requests with WebRequest.Create, which takes this default
            // proxy, so from here each script request, whatever host it names, reaches the ad
            // server.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", AdServer.Port);
        }

        /// <summary>
        /// Each ad's display window, wide enough that every ad below is live; its end, 2099/12/31
        /// 23:59:59, reappears in cache keys the J8 test expects, such as ad3_20991231_235959.
        /// </summary>
        const string Always = "2000/01/01 00:00:00|2099/12/31 23:59:59";
        /// <summary>
        /// One ad per line: ad3 has one fold entry, ad1 two roll entries that rotate, and ad5 three
        /// scroll entries.
        /// </summary>
        static readonly string[] Ads =
        {
            "ad|korea|ad3|fold|on|fold1.png|http://ads.example/go/fold1|" + Always,
            "ad|korea|ad1|roll|on|roll1.png|http://ads.example/go/roll1|" + Always,
            "ad|korea|ad1|roll|on|roll2.png|http://ads.example/go/roll2|" + Always,
            "ad|korea|ad5|scroll|on||http://ads.example/go/scroll0|" + Always,   // no image on the server: not shown
            "ad|korea|ad5|scroll|on|scroll1.png|http://ads.example/go/scroll1|" + Always,
            "ad|korea|ad5|scroll|on|scroll2.png|http://ads.example/go/scroll2|" + Always,
        };

        /// <summary>
        /// The TweenPosition points at `to` but starts disabled, so nothing moves until a
        /// TweenManager starts it; tests read its forward flag to see which way it was played.
        /// </summary>
        static GameObject Tweened(string name, Vector3 to)
        {
            var go = new GameObject(name);
            var tp = go.AddComponent<TweenPosition>();
            tp.to = to;
            tp.enabled = false;
            return go;
        }

        /// <summary>
        /// The fold banner and its background start at 400 by 80, not zero, so the server-down test
        /// can see them shrink to zero.
        /// </summary>
        static Parser MakeParser(string type, string id)
        {
            var cam = new GameObject("AdCamera").AddComponent<Camera>();
            cam.orthographic = true;
            var parser = Make<Parser>("Parser");
            parser.m_Camera = cam;
            parser.ADtype = type;
            parser.ADid = id;
            // Given a Renderer so the banner has a material whose loaded texture the tests can
            // inspect.
            parser.AdFold = new GameObject("AdFold", typeof(Renderer));
            parser.AdFold.transform.localScale = new Vector3(400, 80, 1);
            parser.m_AdFoldBG = new GameObject("AdFoldBG");
            parser.m_AdFoldBG.transform.localScale = new Vector3(400, 80, 1);
            parser.subAdRoll = new GameObject("subAdRoll", typeof(Renderer));
            parser.subAdRoll.transform.localScale = new Vector3(200, 100, 1);
            parser.subAdRoll_BG = new GameObject("subAdRoll_BG");
            return parser;
        }

        // The banner list scrolls a camera under a template banner ("aha") that the banners are cloned from.
        static ScrollBanner MakeScrollBanner()
        {
            // An orthographic size of 240 gives a view 480 units tall around the origin, with the
            // camera at z = -10 in front of the banners.
            var cam = new GameObject("BannerCamera");
            var camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 240;
            cam.transform.position = new Vector3(0, 0, -10);
            // The tests wait for this template to turn inactive as the sign that the real banners
            // have been built.
            var aha = new GameObject("aha", typeof(Renderer), typeof(BoxCollider));
            aha.transform.localScale = new Vector3(400, 100, 1);
            var sb = cam.AddComponent<ScrollBanner>();
            sb.m_Camera = camera;
            sb.aha = aha;
            sb.ADid = "ad5";
            return sb;
        }

        /// <summary>
        /// Puts the mouse on the banner's screen position, then presses and releases button 0 over
        /// two frames, so one frame sees the button down and the next sees it up.
        /// </summary>
        static void Click(ScrollBanner sb, GameObject banner)
        {
            Input.mousePosition = sb.m_Camera.WorldToScreenPoint(banner.transform.position);
            Input.SetMouseButton(0, true);
            EngineHost.Frame();
            Input.SetMouseButton(0, false);
            EngineHost.Frame();
        }

        /// <summary>
        /// Path of a file the banner scripts cache in DataFolder.
        /// </summary>
        string Cached(string file) { return Path.Combine(DataFolder, file); }

        [Fact]
        public void J7_TweenSequenceAnimationAndMaterialEffects()
        {
            // Two tweens half a second apart, then the end message once.
            var rec = Make<EffectsReceiver>("Receiver");
            // A moves to (10, 0, 0) from the start, B to (0, 10, 0) from 0.5 s; at 0.3 s A must be
            // part way and B untouched.
            GameObject a = Tweened("A", new Vector3(10, 0, 0)), b = Tweened("B", new Vector3(0, 10, 0));
            var tm = Make<TweenManager>("Tweens");
            // The entries are listed b first, then a, so start times, not array order, decide
            // which one moves first.
            tm.m_TweenManager = new[] { new _TweenManager { tweenTarget = b, tweenStartTime = 0.5f }, new _TweenManager { tweenTarget = a } };
            tm.m_TotalTweenTime = 1.5f;
            tm.m_EndEvent = _EndEvent.SendMessage;
            tm.m_EventReceiver = rec.gameObject;
            tm.m_CallWhenFinished = "TweensDone";
            EngineHost.RunSeconds(0.3f);
            Assert.InRange(a.transform.localPosition.x, 0.1f, 9.9f);
            Assert.Equal(Vector3.zero, b.transform.localPosition);
            // By 1.8 s both tweens have ended and the 1.5 s total has passed, so exactly one
            // TweensDone has arrived; one more second must not bring a second one.
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(new Vector3(10, 0, 0), a.transform.localPosition);
            Assert.Equal(new Vector3(0, 10, 0), b.transform.localPosition);
            Assert.Equal(new[] { "TweensDone" }, rec.Calls);
            EngineHost.RunSeconds(1f);
            Assert.Single(rec.Calls);

            // An animation sequence: each clip passes its custom time and hands over to the next.
            var seq = Make<AnimationSequence>("Sequence");
            // Each clip hands over after its 0.5 s custom time: at 0.6 s the outro plays and the
            // sequence is not done, and at 1.2 s it is.
            Animation intro = Make<Animation>("Intro"), outro = Make<Animation>("Outro");
            seq.m_sequence = new[]
            {
                new Sequence { target = intro, clipName = "intro", customTime = 0.5f, eventReceiver = seq.gameObject, callWhenFinished = "next" },
                new Sequence { target = outro, clipName = "outro", customTime = 0.5f, eventReceiver = seq.gameObject, callWhenFinished = "next" },
            };
            seq.StartSequence();
            Assert.True(intro.IsPlaying("intro"));
            EngineHost.RunSeconds(0.6f);
            Assert.True(outro.IsPlaying("outro"));
            Assert.False(seq.IsDoneSequence());
            EngineHost.RunSeconds(0.6f);
            Assert.True(seq.IsDoneSequence());

            // Two sequences on one animation: the second hands over at its custom time as well.
            var same = Make<AnimationSequence>("SameAnimation");
            // Both entries share one Animation, so the hand-over at 0.6 s has to switch the clip
            // on the same component.
            Animation both = Make<Animation>("Both");
            same.m_sequence = new[]
            {
                new Sequence { target = both, clipName = "intro", customTime = 0.5f, eventReceiver = same.gameObject, callWhenFinished = "next" },
                new Sequence { target = both, clipName = "outro", customTime = 0.5f, eventReceiver = same.gameObject, callWhenFinished = "next" },
            };
            same.StartSequence();
            EngineHost.RunSeconds(0.6f);
            Assert.True(both.IsPlaying("outro"));
            EngineHost.RunSeconds(0.6f);
            Assert.True(same.IsDoneSequence());

            // Scrolling water: the texture offsets move with time.
            var water = new GameObject("Water", typeof(Renderer));
            water.AddComponent<WaterTransform>();
            // The baseline offset is taken after three frames; only the change over the following
            // second is checked, not the absolute offset.
            EngineHost.Run(3);
            Vector2 first = water.renderer.material.GetTextureOffset("_MainTex");
            EngineHost.RunSeconds(1f);
            Vector2 moved = water.renderer.material.GetTextureOffset("_MainTex");
            // Precision 1 rounds both values to one decimal, so over one second _MainTex must move
            // by 3.0 in x and 2.0 in y, and _SubTex must sit at exactly the negated main offset.
            Assert.Equal(3f, moved.x - first.x, 1);
            Assert.Equal(2f, moved.y - first.y, 1);
            Assert.Equal(-moved, water.renderer.material.GetTextureOffset("_SubTex"));
        }

        [Fact]
        public void Gui_ShowBringsBackTheChildrenOfChildren()
        {
            var gui = Make<GameGUI>("GUI");
            // Off is switched off before Hide, and Show must bring back Panel and its child Label
            // but leave Off inactive.
            GameObject panel = Child(gui.gameObject, "Panel"), label = Child(panel, "Label"), off = Child(panel, "Off");
            off.SetActive(false);
            gui.Hide();
            Assert.False(panel.activeSelf || label.activeSelf);
            gui.Show();
            Assert.True(panel.activeSelf && label.activeSelf && !off.activeSelf);
        }

        [Fact]
        public void Fire_WithNoClipPlayingStandsStill()
        {
            // Three frames with an Animation that has no clip playing must log no exception.
            var fire = new GameObject("Fire", typeof(Animation));
            Child<Renderer>(fire, "ui_bg_Fire 1");
            fire.AddComponent<FireAnimationManager>();
            EngineHost.Run(3);
            Assert.False(Logged("Exception"));
        }

        [Fact]
        public void Tween_BackwardMirrorsStartTimes()
        {
            // Backward play mirrors each start time against the span: with the 3-second span the
            // inline comments use, starts 0, 1 and 2.5 become 3, 2 and 0.5. The checks at 0.4,
            // 0.6, 2.1 and 3.1 s each fall just before or after one of these.
            GameObject early = Tweened("Early", Vector3.one), mid = Tweened("Mid", Vector3.one), late = Tweened("Late", Vector3.one);
            var tm = Make<TweenManager>("Tweens");
            tm.m_TweenManager = new[]
            {
                new _TweenManager { tweenTarget = early }, new _TweenManager { tweenTarget = mid, tweenStartTime = 1f },
                new _TweenManager { tweenTarget = late, tweenStartTime = 2.5f },
            };
            tm.m_PlayDirection = _PlayDirection.Backward;
            // A TweenPosition played backward has forward false, so this shows whether the manager
            // has played that entry yet.
            Func<GameObject, bool> playedBack = go => !go.GetComponent<TweenPosition>().forward;
            EngineHost.RunSeconds(0.4f);
            Assert.False(playedBack(late));
            EngineHost.RunSeconds(0.2f);   // past 3 - 2.5
            Assert.True(playedBack(late));
            Assert.False(playedBack(mid));
            EngineHost.RunSeconds(1.5f);   // past 3 - 1
            Assert.True(playedBack(mid));
            Assert.False(playedBack(early));
            EngineHost.RunSeconds(1f);
            Assert.True(playedBack(early));
        }

        [Fact]
        public void Tween_LoopRestartsAndPingPongTurnsBack()
        {
            var rec = Make<EffectsReceiver>("Receiver");
            GameObject looped = Tweened("Looped", Vector3.one);
            var loop = Make<TweenManager>("Loop");
            loop.m_TweenManager = new[] { new _TweenManager { tweenTarget = looped } };
            loop.m_TotalTweenTime = 0.5f;
            // Looping a 0.5 s span over 1.2 s ends a pass at 0.5 s and at 1.0 s, so two TweensDone
            // are expected while the third pass is still running.
            loop.m_PlayType = _PlayType.Loop;
            loop.m_EndEvent = _EndEvent.SendMessage;
            loop.m_EventReceiver = rec.gameObject;
            loop.m_CallWhenFinished = "TweensDone";
            EngineHost.RunSeconds(1.2f);
            Assert.Equal(2, rec.Calls.Count);

            GameObject first = Tweened("First", Vector3.one), second = Tweened("Second", Vector3.one);
            var pp = Make<TweenManager>("PingPong");
            // Second starts 0.2 s into a 0.5 s span, so by 0.3 s both entries have been played
            // forward.
            pp.m_TweenManager = new[] { new _TweenManager { tweenTarget = first }, new _TweenManager { tweenTarget = second, tweenStartTime = 0.2f } };
            pp.m_TotalTweenTime = 0.5f;
            pp.m_PlayType = _PlayType.PingPong;
            EngineHost.RunSeconds(0.3f);
            Assert.True(first.GetComponent<TweenPosition>().forward && second.GetComponent<TweenPosition>().forward);
            EngineHost.RunSeconds(0.6f);   // back leg: the last entry plays backward first
            // At 0.9 s the 0.5 s forward leg is over and the direction has turned to Backward;
            // only second, the later starter, has been played back so far.
            Assert.Equal(_PlayDirection.Backward, pp.m_PlayDirection);
            Assert.False(second.GetComponent<TweenPosition>().forward);
            Assert.True(first.GetComponent<TweenPosition>().forward);
            Assert.True(EngineHost.RunUntil(() => pp.m_PlayDirection == _PlayDirection.Forward, 0.5f));
            Assert.False(first.GetComponent<TweenPosition>().forward);   // the back leg ends on the first entry
            EngineHost.RunSeconds(0.3f);
            Assert.True(second.GetComponent<TweenPosition>().forward);   // and the next leg runs forward again
        }

        [Fact]
        public void Curve_LandsOnItsEndsAndPingPongs()
        {
            var rec = Make<EffectsReceiver>("Receiver");
            var curve = Make<TransPosAlongCurve>("Curve");
            // The path runs from the origin to (10, 0, 0) through one middle point (5, 10, 0). The
            // expected halfway point (5, 5) is what a quadratic Bézier gives: 0.25 × start + 0.5 ×
            // middle + 0.25 × end = (0 + 2.5 + 2.5, 0 + 5 + 0).
            curve.m_EndPos = new Vector3(10, 0, 0);
            curve.m_MiddlePos = new[] { new Vector3(5, 10, 0) };
            curve.m_EndEvent = _EndEvent.SendMessage;
            curve.m_EventReceiver = rec.gameObject;
            curve.m_CallWhenFinished = "CurveDone";
            curve.m_PlayType = _PlayType.PingPong;
            EngineHost.Run(1);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(5f, curve.transform.localPosition.x, 1);
            Assert.Equal(5f, curve.transform.localPosition.y, 1);
            Assert.True(EngineHost.RunUntil(() => rec.Calls.Count == 1, 1));
            // The first CurveDone arrives between 1 and 1.1 s of simulated time with the object
            // exactly on the end point; ping-pong then brings it back to the origin with a second
            // CurveDone.
            Assert.InRange(Time.time, 1f, 1.1f);
            Assert.Equal(curve.m_EndPos, curve.transform.localPosition);
            Assert.True(EngineHost.RunUntil(() => rec.Calls.Count == 2, 1.1f));
            Assert.Equal(Vector3.zero, curve.transform.localPosition);
        }

        [Fact]
        public void Xml_NestedNodesAndAttributes()
        {
            XMLNode root = new XMLParser().Parse(
                "<config><group name=\"g\"><item id=\"1\">one</item><item id=\"2\"><sub k=\"v\"/></item></group></config>");
            // A path alternates a tag name with an index among siblings of that name, so
            // "config>0>group>0" is the first group of the first config; a final "@name" reads an
            // attribute.
            Assert.Equal("g", root.GetValue("config>0>group>0>@name"));
            Assert.Equal(2, root.GetNodeList("config>0>group>0>item").Count);
            Assert.Equal("2", root.GetNode("config>0>group>0>item>1").GetValue("@id"));
            Assert.Equal("v", root.GetValue("config>0>group>0>item>1>sub>0>@k"));
            // A missing attribute gives null; a missing node partway along the path also gives
            // null and logs "xml path search truncated".
            Assert.Null(root.GetValue("config>0>group>0>@missing"));
            Assert.Null(root.GetValue("config>0>nothing>0>@x"));
            Assert.True(Logged("xml path search truncated"));
        }

        [Fact]
        public void J8_BannersReadServedConfig_CacheImages_AndOpenLinks()
        {
            StartAds(Ads);
            Parser fold = MakeParser("fold", "ad3");
            // ad3.txt appears once the fold banner has fetched and cached its ad; it holds the
            // cache key, which joins the ad id and the end date, followed by the link.
            Assert.True(EngineHost.RunUntil(() => File.Exists(Cached("ad3.txt")), 300));
            // The texture name is the request URL because the WWW stub names each texture it
            // builds after its URL.
            Assert.Equal("http://ads.example/download/ad_test/img/fold1.png", fold.AdFold.renderer.material.mainTexture.name);
            Assert.Equal(new[] { "ad3_20991231_235959", "http://ads.example/go/fold1" }, File.ReadAllLines(Cached("ad3.txt")));
            Assert.True(File.Exists(Cached("ad3_20991231_235959.png")));
            // The link opened must be the ad's own link, not the address of its image.
            fold.gameObject.SendMessage("link");
            Assert.Contains("http://ads.example/go/fold1", EngineHost.OpenedURLs);

            ScrollBanner sb = MakeScrollBanner();
            // Ready means the template is hidden and a scroll cache file exists. ScrollBanner1 is
            // the second banner shown, and because the scroll0 line has no image it carries
            // scroll2.
            Assert.True(EngineHost.RunUntil(() => !sb.aha.active && File.Exists(Cached("ad5subAdScroll1.txt")), 300));
            GameObject second = GameObject.Find("ScrollBanner1");
            Assert.Equal("http://www.adserver.example/download/ad_test/img/scroll2.png", second.renderer.material.mainTexture.name);
            // The click goes through mouse input and the camera rather than a message, so the link
            // opened is the one under the pointer.
            Click(sb, second);
            Assert.Equal("http://ads.example/go/scroll2", EngineHost.OpenedURLs.Last());
            Assert.Equal(new[] { "ad5subAdScroll1_20991231_235959", "http://ads.example/go/scroll1" }, File.ReadAllLines(Cached("ad5subAdScroll1.txt")));
        }

        [Fact]
        public void Banners_ServerDown_FallBackToCache()
        {
            StartAds(Ads);
            ScrollBanner sb = MakeScrollBanner();
            Assert.True(EngineHost.RunUntil(() => File.Exists(Cached("ad5subAdScroll2.txt")), 300));
            // With files already cached, the server is stopped and EngineHost reset, so the next
            // ScrollBanner can only use what is in DataFolder.
            AdServer.Stop();
            EngineHost.Reset();

            // The cached banners come back and keep their links.
            sb = MakeScrollBanner();
            Assert.True(EngineHost.RunUntil(() => !sb.aha.active, 300));
            GameObject b0 = GameObject.Find("ScrollBanner0"), b1 = GameObject.Find("ScrollBanner1");
            Assert.NotNull(b0);
            Click(sb, b0);
            Click(sb, b1);
            // Sorted so that the check is that both links open, whatever their order.
            Assert.Equal(new[] { "http://ads.example/go/scroll1", "http://ads.example/go/scroll2" }, EngineHost.OpenedURLs.OrderBy(u => u));

            // Nothing cached: the fold banner folds away.
            Parser fold = MakeParser("fold", "ad3");
            // No ad3 cache exists in this test, so with the server down the fold banner and its
            // background go from 400 by 80 to zero.
            Assert.True(EngineHost.RunUntil(() => fold.AdFold.transform.localScale == Vector3.zero, 300));
            Assert.Equal(Vector3.zero, fold.m_AdFoldBG.transform.localScale);
        }

        [Fact]
        public void Parser_RollBannerRotatesEveryThreeSeconds()
        {
            StartAds(Ads);
            Parser roll = MakeParser("roll", "ad1");
            // Waits for the first roll image; the first roll entry's link is current, and 3.1 s
            // later the second entry's image and link have replaced it.
            Assert.True(EngineHost.RunUntil(() => roll.subAdRoll.renderer.material.mainTexture != null, 300));
            Assert.Equal("http://ads.example/go/roll1", roll.Link);
            EngineHost.RunSeconds(3.1f);
            Assert.Equal("http://ads.example/go/roll2", roll.Link);
            Assert.EndsWith("roll2.png", roll.subAdRoll.renderer.material.mainTexture.name);
            Assert.True(File.Exists(Cached("ad1subAdRoll0.txt")));
            roll.link();
            Assert.Contains("http://ads.example/go/roll2", EngineHost.OpenedURLs);
        }

        // The news panel "main" with the web server's news records, as the main screen holds it.
        Banner NewsBanner(SharedData shared, GameObject target)
        {
            // The "main" flags start false; Domain points the script at the local web server and
            // Zone at korea.
            shared.setData("main", false);
            shared.setData("mainImgGet", false);
            shared.setData("mainNoBanner", false);
            StartWebServer();
            shared.setData("Domain", WebAddress());
            shared.setData("Zone", "korea");

            // The panel starts at y = -240 with a disabled TweenPosition; the tests read its
            // localPosition to see it slide in to 0 and later out to -2000.
            target.AddComponent<TweenPosition>().enabled = false;
            target.transform.localPosition = new Vector3(0, -240, 0);
            var banner = Make<Banner>("Banner");
            banner.m_AdID = "main";
            banner.m_Target = target;
            banner.m_Arrow = new GameObject("Arrow");
            banner.m_News_Sprite = new GameObject("NewsLabel").AddComponent<UISprite>();
            banner.m_UI_Button_Tween = banner.gameObject.AddComponent<UIButtonTween>();
            banner.m_UI_Texture = new GameObject("NewsImage").AddComponent<UITexture>();
            return banner;
        }

        [Fact]
        public void Banner_ShowsNewsFromServer_AndExpiresIt()
        {
            // The end date is three seconds of wall-clock time away, written with dashes as the
            // news records use, unlike the slashes in the Ads lines.
            string end = DateTime.Now.AddSeconds(3).ToString("yyyy-MM-dd HH:mm:ss");
            StartAds("news|main|0|news1|http://ads.example/go/news1|2000-01-01 00:00:00|" + end + "|1");
            SharedData shared = Session();
            GameObject target = new GameObject("NewsPanel");
            Banner banner = NewsBanner(shared, target);

            Assert.True(EngineHost.RunUntil(() => banner.m_UI_Texture.mainTexture != null, 300));
            Assert.EndsWith("/news/news1", banner.m_UI_Texture.mainTexture.name);
            Assert.True(File.Exists(Cached("news1.png")));
            // 1.1 s after the image arrives, the panel has slid from -240 to zero and the label
            // sprite has switched to close_txt.
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(Vector3.zero, target.transform.localPosition);
            Assert.Equal("close_txt", banner.m_News_Sprite.spriteName);
            banner.OnAdLinkClick();
            Assert.Contains("http://ads.example/go/news1", EngineHost.OpenedURLs);

            // Once the real clock passes the end date, the expired news moves the panel to -2000
            // and sets the shared "main" flag back to false.
            Assert.True(EngineHost.RunUntil(() => target.transform.localPosition.y == -2000, 300));   // the end date passes in real time
            Assert.Equal(false, shared.getData("main"));
        }

        [Fact]
        public void Banner_MovesOnFromAnExpiredNewsToTheNextAndOpensItsHttpsLink()
        {
            DateTime end = DateTime.Now.AddSeconds(2);
            StartAds("news|main|1|news1|https://ads.example/go/news1|2000-01-01 00:00:00|" + end.ToString("yyyy-MM-dd HH:mm:ss") + "|1",
                "news|main|1|news2|https://ads.example/go/news2|2000-01-01 00:00:00|2099-12-31 23:59:59|1");
            Banner banner = NewsBanner(Session(), new GameObject("NewsPanel"));

            // The first news ends 2 s from now; after waiting 1.5 s beyond that on the real clock,
            // three simulated seconds let the banner move on to news2, whose window runs to 2099.
            Assert.True(EngineHost.RunUntil(() => DateTime.Now > end.AddSeconds(1.5), 300));   // the first end date passes in real time
            EngineHost.RunSeconds(3);
            Assert.EndsWith("/news/news2", banner.m_UI_Texture.mainTexture.name);
            banner.OnAdLinkClick();
            Assert.Contains(EngineHost.OpenedURLs, u => u.StartsWith("https://ads.example/go/news"));
        }

        [Fact]
        public void J29_StageThenLevelThenStartLoadsTheScene()
        {
            SharedData shared = Session();
            shared.setData("selectedMode", 1);
            // GUITexture buttons are placed by transform position in screen fractions, each 0.1
            // wide and high.
            Func<string, float, float, GUITexture> button = (name, x, y) =>
            {
                var t = new GameObject(name).AddComponent<GUITexture>();
                t.transform.position = new Vector3(x, y, 0);
                t.transform.localScale = new Vector3(0.1f, 0.1f, 1);
                return t;
            };
            var main = Make<SelectMain>("SelectMain");
            main.stageBtn = new[] { button("Stage0", 0.2f, 0.8f), button("Stage1", 0.2f, 0.5f) };
            main.levelBtn = new[] { button("Level0", 0.5f, 0.8f), button("Level1", 0.7f, 0.8f) };
            main.startBtn = button("Start", 0.9f, 0.1f);
            // Converts screen fractions to pixels, runs one frame with a touch that has just
            // begun, then clears the touches so the next frame sees none.
            Action<float, float> touch = (x, y) =>
            {
                Input.SetTouches(new Touch(0, new Vector2(x * Screen.width, y * Screen.height), TouchPhase.Began));
                EngineHost.Frame();
                Input.SetTouches();
            };

            // (0.2, 0.5) hits Stage1. Picking a stage moves the level buttons to that row, so
            // Level1 is then at (0.7, 0.5), and Start stays disabled until a level is chosen.
            touch(0.2f, 0.5f);
            Assert.Equal(1, main.selectedStage);
            Assert.Equal(0.5f, main.levelBtn[1].transform.position.y);
            Assert.False(main.startBtn.enabled);
            touch(0.7f, 0.5f);
            Assert.Equal(1, main.selectedLevel);
            // Start at (0.9, 0.1) loads SpeedMode with selectedMode 1 and stores the chosen stage
            // and level in the shared data.
            touch(0.9f, 0.1f);
            Assert.Equal("SpeedMode", Application.loadedLevelName);
            Assert.Equal(1, shared.getData("selectedStage"));
            Assert.Equal(1, shared.getData("selectedLevel"));

            var rec = Make<EffectsReceiver>("StageMain");
            var group = Make<StageGroup>("StageGroup");
            var btn = Make<StageSelectBtn>("Stage2");
            btn.m_StageName = "Stage2";
            group.m_Main = rec.gameObject;
            group.m_Stages = new[] { btn };
            group.m_OldSelectedBtn = btn;
            // Two input ends on a group whose selected button is already Stage2 must send
            // SelectStage Stage2 to the main object only once.
            group.SendMessage("onInputEnd", Vector2.zero);
            group.SendMessage("onInputEnd", Vector2.zero);
            Assert.Equal(new[] { "SelectStage Stage2" }, rec.Calls);
        }

        [Fact]
        public void J30_BalloonsNames_LevelUpAnimation_CommentBonusOnce()
        {
            StartWebServer();
            // m_CommentDone is static and outlives a single test, so it is reset before the scene
            // is built.
            ResultNameBallon.m_CommentDone = false;
            SharedData shared = Session();
            kRacingDB db = shared.GetComponent<kRacingDB>();
            shared.setData("Domain", WebAddress());
            shared.setData("Name", "user1");
            // kpoint starts at 10000; the comment bonus later raises it to 13000, a gain of 3000
            // that also reaches the label and user1's database row.
            shared.setData("UserInfo", new Hashtable { { "level", 3 }, { "kpoint", 10000 } });
            var kpointLabel = new GameObject("KPoint").AddComponent<UILabel>();

            var dlg = new GameObject("CommentDlg");
            new GameObject("CommentOK").transform.parent = dlg.transform;
            new GameObject("CommentCancel").transform.parent = dlg.transform;
            // Registered as a prefab so the script can instantiate it; the copy is found by the
            // "(Clone)" suffix that Unity gives instantiated objects.
            EngineHost.RegisterPrefab("CommentDlg", dlg);
            dlg.AddComponent<CommentDlg>();

            var camera = new GameObject("MainCamera").AddComponent<Camera>();
            Func<string, ResultNameBallon> balloon = name =>
            {
                var b = Make<ResultNameBallon>(name);
                b.m_MainCamera = camera;
                b.m_NickName = new GameObject(name + "Nick").AddComponent<UILabel>();
                b.m_NickNameShadow = new GameObject(name + "Shadow").AddComponent<UILabel>();
                b.m_LevelUpAnim = new GameObject(name + "LevelUp");
                return b;
            };
            ResultNameBallon other = balloon("Other"), mine = balloon("Mine");
            GameObject stars = Tweened("Stars", new Vector3(0, 50, 0));
            stars.transform.parent = mine.m_LevelUpAnim.transform;
            // With the Passive event type and EnableThenPlay, the stars stay inactive after
            // SetTarget until the level-up animation enables and plays them, reaching (0, 50, 0)
            // within 1.1 s.
            var anim = mine.m_LevelUpAnim.AddComponent<TweenManager>();
            anim.m_EventType = _EventType.Passive;
            anim.m_TweenManager = new[] { new _TweenManager { tweenTarget = stars, ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay } };

            other.SetTarget(new Vector3(-2, 0, 10), "Rival", false, 3, 1, false);
            mine.SetTarget(new Vector3(2, 0, 10), "Player1", true, 2, 0, true);
            Assert.Equal("Rival", other.m_NickName.text);
            Assert.Equal("Player1", mine.m_NickNameShadow.text);
            Assert.False(stars.active);

            // The level-up animation plays, then the server offers the comment bonus.
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("CommentDlg(Clone)") != null, 300));
            Assert.True(stars.active);
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(new Vector3(0, 50, 0), stars.transform.localPosition);
            GameObject shown = GameObject.Find("CommentDlg(Clone)");
            // Presses OK on the dialog; once it hides, the bonus has been paid and the store page
            // has been opened.
            shown.SendMessage("OnBtnClick", shown.transform.Find("CommentOK").gameObject);
            Assert.True(EngineHost.RunUntil(() => !shown.active, 300));
            Assert.Equal(13000, ((Hashtable)shared.getData("UserInfo"))["kpoint"]);
            Assert.Equal("13000", kpointLabel.text);
            Assert.Equal(13000, ((Hashtable)db.GetUserInfo("user1")[0])["kpoint"]);
            Assert.Contains(EngineHost.OpenedURLs, u => u.Contains("/apphelp/urlT.php?store=google"));

            // The next level-up finds the bonus paid.
            mine.SetTarget(new Vector3(2, 0, 10), "Player1", true, 2, 0, true);
            // A second level-up must set m_CommentDone without showing the dialog again or paying
            // the bonus twice.
            Assert.True(EngineHost.RunUntil(() => ResultNameBallon.m_CommentDone, 300));
            Assert.False(shown.active);
            Assert.Equal(13000, ((Hashtable)shared.getData("UserInfo"))["kpoint"]);
        }

        [Fact]
        public void J31_OkAndNextSwitchThePanels()
        {
            GameObject clear = new GameObject("ClearUI"), failed = new GameObject("FailedUI");
            // FailedUI starts inactive; OK swaps which panel is active, and Next swaps them back.
            failed.SetActiveRecursively(false);
            var result = Make<MissionResult>("MissionResult");
            result.m_ClearUI = clear;
            result.m_FailedUI = failed;
            result.SendMessage("OnOkBtnClick");
            Assert.False(clear.active);
            Assert.True(failed.active);
            result.SendMessage("OnNextBtnClick");
            Assert.True(clear.active);
            Assert.False(failed.active);
        }
    }
}
