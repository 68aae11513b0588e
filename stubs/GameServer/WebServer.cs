// Stand-in for the game's web server: answers the /app/*.php requests that SMwww makes, on 127.0.0.1,
// from the values each request carries; what players sent earlier (multi ranks, comment bonus, attendance)
// is kept in memory for the requests that read it back.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
    public static class WebServer
    {
        static volatile HttpListener listener;
        static readonly object gate = new object();
        static readonly Dictionary<string, int[]> multiRanks = new Dictionary<string, int[]>();   // userID -> carID, wins, losses
        static readonly Dictionary<string, int> attendance = new Dictionary<string, int>();
        static readonly HashSet<string> commentBonus = new HashSet<string>();

        public static void Start(int port)
        {
            lock (gate) { multiRanks.Clear(); attendance.Clear(); commentBonus.Clear(); }
            HttpListener l = listener = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            l.Start();
            new Thread(() =>
            {
                while (listener == l)
                {
                    try { Serve(l.GetContext()); }
                    catch (Exception e) { if (listener == l) Console.WriteLine("web server: " + e.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            HttpListener l = listener;
            listener = null;
            if (l != null) l.Close();
        }

        static void Serve(HttpListenerContext ctx)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
            NameValueCollection form = new NameValueCollection();
            if (ctx.Request.HasEntityBody)
                using (var reader = new StreamReader(ctx.Request.InputStream)) form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            string answer;
            lock (gate) answer = Answer(Path.GetFileName(ctx.Request.Url.AbsolutePath), query, form);
            byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
            ctx.Response.StatusCode = answer == null ? 404 : 200;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        // POST fields come in Base64 (SMUtil.Encoding64). "1" is success; "-1:-1" tells the game its session expired.
        static string Answer(string page, NameValueCollection q, NameValueCollection f)
        {
            Func<string, string> field = k => Decode(f.GetValues(k)?[0]);
            if (f["token"] != null && field("token").Length == 0) return "-1:-1";
            string id = field("id");
            switch (page)
            {
                case "getVersion.php": return "1:" + q["ver"];   // the version sent is the current one
                case "getRank.php":
                    int start = int.Parse(q["start"] ?? "0");
                    return Json(Ranked().Skip(start).Take(q["end"] == null ? int.MaxValue : int.Parse(q["end"]) - start + 1));
                case "getRankByIndex.php": return Json(Ranked().Skip(int.Parse(q["start"])).Take(int.Parse(q["number"])));
                case "getRankByID.php":
                    var mine = Ranked().Where(r => r.Item3 == q["uid"]).ToList();
                    return Json(mine.Count > 0 ? mine : new List<Tuple<int, int, string, int, int>> { Tuple.Create(-1, 0, "-", 0, 0) });
                case "getRankNum.php": return multiRanks.Count.ToString();
                case "updateMultiRank.php":   // result "carID:1" for a win, "carID:0" for a loss
                    string[] result = field("result").Split(':');
                    int[] rank;
                    if (!multiRanks.TryGetValue(id, out rank)) multiRanks[id] = rank = new int[3];
                    rank[0] = int.Parse(result[0]);
                    rank[result[1] == "1" ? 1 : 2]++;
                    return "1:" + rank[1] + ":" + rank[2];
                case "updateSingleRank.php": case "updateKLounge.php": return "1:" + id;
                case "isCommentBonus.php": return commentBonus.Contains(q["userid"]) ? "1" : "0";
                case "setCommentBonus.php": return commentBonus.Add(q["userid"]) ? "1" : "0";
                case "getAttendance.php":
                    int days;
                    attendance.TryGetValue(q["userid"], out days);
                    return (attendance[q["userid"]] = days + 1).ToString();
                case "getAward.php": return "0:" + q["userid"];
                case "getBonusFactor.php": return "1";
                case "getTodayEvent.php": case "getChallengeEvent.php": case "getNotice.php": case "getPingLimit.php": return "0";
                case "getChallengeOK.php": return "1";
                case "getBanner.php": return AdServer.News(q["BannerID"]);
                case "getReturnTime.php": return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                case "checkCoupon.php": return "0:" + field("no");   // no coupon is known
                case "sendInviteMsgT.php": return "1:" + field("no");
                case "findPW.php": return "1:" + field("email");
                case "reqLogOut.php": case "reqSignOut.php": return "1:" + id;
                case "sendAuthNo.php": case "sendJoinPhoneID.php": case "sendAuthNoIOS.php": case "setPhoneID.php":
                case "sendPlayLog.php": case "sendPingCheckFailLog.php": return "1";
            }
            return null;
        }

        // rank, carID, userID, wins, losses; most wins first, then fewest losses.
        static List<Tuple<int, int, string, int, int>> Ranked()
        {
            return multiRanks.OrderByDescending(p => p.Value[1]).ThenBy(p => p.Value[2]).ThenBy(p => p.Key, StringComparer.Ordinal)
                .Select((p, i) => Tuple.Create(i, p.Value[0], p.Key, p.Value[1], p.Value[2])).ToList();
        }

        // A JSON array of RankItem objects (index, rank, carID, userID, userWin, userLose).
        static string Json(IEnumerable<Tuple<int, int, string, int, int>> ranks)
        {
            return "[" + string.Join(",", ranks.Select((r, i) => string.Format(
                "{{\"index\":{0},\"rank\":{1},\"carID\":{2},\"userID\":\"{3}\",\"userWin\":{4},\"userLose\":{5}}}",
                i, r.Item1, r.Item2, r.Item3.Replace("\\", "\\\\").Replace("\"", "\\\""), r.Item4, r.Item5))) + "]";
        }

        static string Decode(string value)
        {
            if (string.IsNullOrEmpty(value)) return value ?? "";
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(value.Replace(' ', '+'))); }
            catch (FormatException) { return value; }
        }
    }
}
