/*
 * Keeps the game's local SQL database behind one Unity component: Awake opens it by name through
 * dbAccess, OnDestroy or close shuts it, and every other method builds a SQL string and runs it
 * with g_DB.ExcuteQueryTable, passing true to get rows back as an ArrayList of Hashtables keyed by
 * column name, or false to only execute. Text values are put through EscapeSql before being placed
 * inside single quotes. Several update methods also copy the changed fields into the "UserInfo"
 * Hashtable held by the SharedData component found in Start, so they must not run before Start.
 * The AddLogin methods take delimited strings, delete the user's existing rows and insert the
 * parsed ones again, while getDBPath copies a bundled database out of Resources when it is not yet
 * on disk.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class kRacingDB : MonoBehaviour
{
    /// <summary>
    /// Name handed to dbAccess.OpenDB in Awake; set to "kRacingDB" in the constructor.
    /// </summary>
    public string g_DatabaseName;

    /// <summary>
    /// Table read by readQuestionTable; set to "question_tbl" in the constructor.
    /// </summary>
    public string g_TableName;

    /// <summary>
    /// Connection created in Awake and used by every query method, so none of them may run before
    /// Awake.
    /// </summary>
    public dbAccess g_DB;

    /// <summary>
    /// SharedData component on the same GameObject, found in Start; the methods that mirror values
    /// into "UserInfo" or cache "FriendsList" read it without a null check.
    /// </summary>
    private SharedData m_SharedData;

    /// <summary>
    /// Experience needed to leave each level, indexed by the current level; the constructor fills
    /// 41 entries (indexes 0 to 40), and UpdateKPointExp uses index 40 as the cap.
    /// </summary>
    public int[] arrayLevelExp;

    /// <summary>
    /// Holds the rows from the most recent readQuestionTable call.
    /// </summary>
    public ArrayList g_DBData;
    public kRacingDB()
    {
        g_DatabaseName = "kRacingDB";
        g_TableName = "question_tbl";
        // The first entry is 0, so a user at level 0 never levels up in UpdateKPointExp because
        // that check needs levelExp > 0.
        arrayLevelExp = new int[]{0, 200, 412, 424, 656, 675, 696, 955, 984, 1013, 1044, 1344, 1384, 1426, 1469, 1815, 1870, 1926, 2314, 2383, 2455, 2890, 2976, 3066, 3552, 3659, 4188, 4745, 5331, 5491, 6127, 6311, 7000, 7210, 7957, 8196, 9004, 9274, 10150, 11069, 12080};
        g_DBData = new ArrayList();
        // Maps a parts_tbl partstype (0 to 5) to the carinfo_tbl column that stores the equipped
        // part number; UpdateCarInfo indexes it with partstype.
        colPartID = "p_bumperID|p_wheelID|p_mufflerID|p_spoilerID|p_colorID|p_decalID".Split("|"[0]);
        // Maps a parts_tbl ability value (0 to 3) to the carinfo_tbl bonus column it raises;
        // UpdateCarInfo indexes it with the part's ability.
        colAbility = "add_speed|add_handling|add_accel|add_armor".Split("|"[0]);
    }

    private string[] colPartID;

    private string[] colAbility;
    /// <summary>
    /// Returns the path under Application.persistentDataPath for p; if no file is there yet, it
    /// first writes out the bytes of the TextAsset that Resources.Load(p) returns, so a bundled
    /// database becomes a writable file on the first run.
    /// </summary>
    public virtual string getDBPath(string p)
    {
        string path = Application.persistentDataPath + "/" + p;
        SMDebug.Log("Application.persistentDataPath=" + Application.persistentDataPath);
        SMDebug.Log("Application.dataPath=" + Application.dataPath);
        SMDebug.Log("p=" + p);
        if (!System.IO.File.Exists(path))
        {
            //Copy From Resource
            TextAsset bundleAsset = Resources.Load(p) as TextAsset;
            // Reads the asset's bytes from memory and writes them to disk in 8 KB chunks until
            // Read returns 0.
            System.IO.MemoryStream stream = new System.IO.MemoryStream(bundleAsset.bytes);
            System.IO.BinaryReader s1 = new System.IO.BinaryReader(stream);
            const int bufferSize = 1024*8;
            byte[] byteBuffer = new byte[bufferSize];
            // OpenOrCreate is only reached when File.Exists was false, so in this branch it always
            // creates a new file.
            System.IO.FileStream os = new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate);
            System.IO.BinaryWriter write = new System.IO.BinaryWriter(os);
            while (true)
            {
                int read = s1.Read(byteBuffer, 0, bufferSize);
                SMDebug.Log("read bytes:" + read);
                if (read == 0)
                    break;
                write.Write(byteBuffer, 0, read);
            };
            write.Close();
            os.Close();
            SMDebug.Log("filepath:" + path);
        }
        else
        {
            SMDebug.Log("EXIST filepath:" + path);
        }

        return path;

    }

    /// <summary>
    /// Opens the connection in Awake, so it is ready before any other component's Start calls into
    /// this class.
    /// </summary>
    public virtual void Awake()
    {
        g_DB = new dbAccess();
        g_DB.OpenDB(g_DatabaseName);
    }

    public virtual void Start()
    {
        // The SharedData lookup is on this component's own transform, so SharedData must sit on
        // the same GameObject.
        m_SharedData = (SharedData)transform.GetComponent(typeof(SharedData));
    }

    /// <summary>
    /// Closes the connection when the component is destroyed; close() does the same on demand.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (!RuntimeServices.EqualityOperator(g_DB, null))
            g_DB.CloseDB();
    }
    public virtual ArrayList readQuestionTable(string whereStr)
    {
        // Fills g_DBData from g_TableName and returns it; whereStr goes to ReadFullTable as it is.
        g_DBData = g_DB.ReadFullTable(g_TableName, whereStr);
        return g_DBData;
    }

	//
	// 파츠 테이블 읽기 함수
	//
    public virtual ArrayList readPartsTable()
    {
        ArrayList result = new ArrayList();
        string query =
            "SELECT partsno, partstype, name, pathname FROM main.parts_tbl ";
        // The new ArrayList on the line above is replaced by the query result.
        result = (g_DB.ExcuteQueryTable(query, true));
        return result;

    }

    //
    // parameters r: bool-쿼리에 결과가 필요한가 아닌가.
    // r이 false이면 null을 반환.
    //
    public virtual ArrayList excuteQuery(string query, bool r)
    {
        // With r true the rows come back; with r false the statement only runs and null is
        // returned, so callers must not read the result.
        if (r)
        {
            ArrayList result = new ArrayList();
            result = g_DB.ExcuteQueryTable(query, r);
            return result;
        }
        else
        {
            g_DB.ExcuteQueryTable(query, r);
            return null;
        }
    }


    public virtual void close()
    {
        if (!RuntimeServices.EqualityOperator(g_DB, null))
            g_DB.CloseDB();
    }

    /// <summary>
    /// Doubles each single quote so a value can sit inside a '...' literal; null stays null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Wraps a column name in double quotes, doubling any double quote inside it; null becomes an
    /// empty quoted name.
    /// </summary>
    private static string QuoteIdentifier(string name)
    {
        return "\"" + (name == null ? string.Empty : name.Replace("\"", "\"\"")) + "\"";
    }

    /// <summary>
    /// Stores a custom colour in two places: as an "r g b" string of floats in parts_tbl.pathname
    /// for the partstype 4 row named "USER {idx}..." of this car type, and as px/py/pz in
    /// partsDetail_tbl for that row's partsno.
    /// </summary>
    public virtual void UpdateUserColor(int carType, int idx, Color carColor)
    {
        string query = string.Format("UPDATE main.parts_tbl SET pathname='{2}' WHERE cartype='{0}' AND partstype=4 AND name LIKE 'USER {1}%'", carType, idx, string.Format("{0} {1} {2}", carColor.r, carColor.g, carColor.b));
        g_DB.ExcuteQueryTable(query, false);

        query = string.Format("SELECT partsno FROM main.parts_tbl WHERE cartype='{0}' AND name LIKE 'USER {1}%'", carType, idx);
        // Takes the first row whose name starts with "USER {idx}"; if there are no rows, indexing
        // [0] throws.
        object temp = g_DB.ExcuteQueryTable(query, true)[0];
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable data = (Hashtable)temp;
        query = string.Format("UPDATE main.partsDetail_tbl SET px='{1}', py='{2}', pz='{3}' WHERE partsno='{0}'", data["partsno"], carColor.r, carColor.g, carColor.b);
        g_DB.ExcuteQueryTable(query, false);
    }

    // 서버 동기화 루틴용(실제 DB에 파츠번호로 직접 입력함.)
    public virtual void UpdateUserColor2(int pid, Color carColor)
    {
        // Same storage as UpdateUserColor, but it selects the row by partsno, so the car type and
        // index lookup is skipped; AddLoginColor uses it when restoring colours from server data.
        string query = string.Format("UPDATE main.parts_tbl SET pathname='{1}' WHERE partsno='{0}' AND partstype=4 AND name LIKE 'USER %'", pid, string.Format("{0} {1} {2}", carColor.r, carColor.g, carColor.b));
        g_DB.ExcuteQueryTable(query, false);

        query = string.Format("UPDATE main.partsDetail_tbl SET px='{1}', py='{2}', pz='{3}' WHERE partsno='{0}'", pid, carColor.r, carColor.g, carColor.b);
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Finds the first part of this car whose name starts with btnName and writes its partsno and
    /// pathname into the user's carinfo_tbl row as p_colorID and carColor.
    /// </summary>
    public virtual void UpdateCarColor(string userId, int carId, string btnName)
    {
        string query = string.Format("SELECT partsno, pathname FROM main.parts_tbl WHERE cartype='{0}' AND name LIKE '{1}%'", carId, EscapeSql(btnName));
        object temp = g_DB.ExcuteQueryTable(query, true)[0];
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable data = (Hashtable)temp;
        query = string.Format("UPDATE main.carinfo_tbl SET p_colorID='{0}', carColor='{3}' WHERE userid='{1}' AND carid='{2}'", data["partsno"], EscapeSql(userId), carId, data["pathname"]);
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// A negative carDecal clears p_decalID to 0; any other value is a position in the list of
    /// partstype 5 rows as the query returns them, not a partsno, and that row's partsno is stored.
    /// </summary>
    public virtual void UpdateCarDecal(string userId, string carId, int carDecal)
    {
        SMDebug.Log(string.Format("userId : {0}, carId : {1}, carDecal : {2}", userId, carId, carDecal));
        string query = "SELECT partsno FROM main.parts_tbl WHERE partstype=5";
        if (carDecal < 0)
        {
            query = string.Format("UPDATE main.carinfo_tbl SET p_decalID='0' WHERE userid='{0}' AND carid='{1}'", EscapeSql(userId), EscapeSql(carId));
        }
        else
        {
            // Positions from 0 up to the row count minus one are valid; a larger one makes the
            // ArrayList index throw.
            object temp = g_DB.ExcuteQueryTable(query, true)[carDecal];
            if (!(temp is Hashtable))
                temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
            Hashtable data = (Hashtable)temp;
            query = string.Format("UPDATE main.carinfo_tbl SET p_decalID='{2}' WHERE userid='{0}' AND carid='{1}'", EscapeSql(userId), EscapeSql(carId), data["partsno"]);
        }
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Returns the pathname of the parts_tbl row with this partsno, coerced to string; throws if no
    /// row matches.
    /// </summary>
    public virtual string GetDecalStr(int partsNum)
    {
        string query = string.Format("SELECT pathname FROM main.parts_tbl WHERE partsno='{0}'", partsNum);
        object temp = g_DB.ExcuteQueryTable(query, true)[0];
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable data = (Hashtable)temp;
        object path = data["pathname"];
        if (!(path is string))
            path = RuntimeServices.Coerce(path, typeof(string));
        return ((string)(path));
    }

    /// <summary>
    /// Wheels are looked up the same way as decals, by partsno, so this method just reuses
    /// GetDecalStr.
    /// </summary>
    public virtual string GetWheelStr(int partsNum)
    {
        return GetDecalStr(partsNum);
    }

    /// <summary>
    /// Returns the partsno of the first part of this car whose name starts with btnName, which is
    /// the same row UpdateCarColor picks.
    /// </summary>
    public virtual int GetCarColorPartNum(int carId, string btnName)
    {
        string query = string.Format("SELECT partsno FROM main.parts_tbl WHERE cartype='{0}' AND name LIKE '{1}%'", carId, EscapeSql(btnName));
        object temp = g_DB.ExcuteQueryTable(query, true)[0];
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable data = (Hashtable)temp;
        return (RuntimeServices.UnboxInt32(data["partsno"]));
    }

    /// <summary>
    /// All car models ordered by carid.
    /// </summary>
    public virtual ArrayList GetCarAttr()
    {
        string query = "SELECT * FROM main.carmodel_tbl ORDER BY carid";
        return g_DB.ExcuteQueryTable(query, true);
    }

    public virtual ArrayList GetUserInfo(string userid)
    {
        string query = "SELECT * FROM main.userinfo_tbl WHERE userid = '" + EscapeSql(userid) + "' ";
        return g_DB.ExcuteQueryTable(query, true);
    }

    public virtual ArrayList GetUserInfoByNickname(string nick)
    {
        string query = string.Format("SELECT * FROM main.userinfo_tbl WHERE nickname = '{0}';", EscapeSql(nick));
        return g_DB.ExcuteQueryTable(query, true);
    }

    public virtual ArrayList GetTrialInfo(string userid)
    {
        string query = "SELECT * FROM main.trialInfo_tbl WHERE userid = '" + EscapeSql(userid) + "' ";
        return g_DB.ExcuteQueryTable(query, true);
    }

    public virtual ArrayList GetPartInfo(string userid)
    {
        string query = "SELECT * FROM main.partsinfo_tbl WHERE userid = '" + EscapeSql(userid) + "' ";
        return g_DB.ExcuteQueryTable(query, true);
    }

    public virtual ArrayList GetCarInfo(string userid)
    {
        string query = "SELECT * FROM main.carinfo_tbl WHERE userid = '" + EscapeSql(userid) + "' ";
        return g_DB.ExcuteQueryTable(query, true);
    }

    /// <summary>
    /// carid is compared as a quoted value; callers use [0] of the result as the user's row for
    /// this car.
    /// </summary>
    public virtual ArrayList GetSelectedCarInfo(int selCar, string userid)
    {
        string query = "SELECT * FROM main.carinfo_tbl WHERE carid = '" + selCar + "'"
            + " AND userid = '" + EscapeSql(userid) + "'";
        return g_DB.ExcuteQueryTable(query, true);
    }

    public virtual ArrayList GetUpgradeTableForCar(int selCar)
    {
        // Same as GetUpgradeTableForCarByLevel with the level fixed at 7.
        string query = "SELECT * FROM main.upgrade_tbl WHERE carid = '" + selCar + "'"
            + " AND maxSpeedLevel = '7'";
        return g_DB.ExcuteQueryTable(query, true);
    }

    public virtual ArrayList GetUpgradeTableForCarByLevel(int selCar, int level)
    {
        string query = "SELECT * FROM main.upgrade_tbl WHERE carid = '" + selCar + "'"
            + " AND maxSpeedLevel = '" + level + "'";
        return g_DB.ExcuteQueryTable(query, true);
    }

    /// <summary>
    /// Parts of one type that fit this car, plus the parts whose cartype is -1, ordered by partsno.
    /// </summary>
    public virtual ArrayList GetParts(int ptype, int selCar)
    {
        string query = "SELECT * FROM main.parts_tbl WHERE partstype = " + ptype
            + " AND (cartype=" + selCar + " OR cartype=-1) ORDER BY partsno";
        return g_DB.ExcuteQueryTable(query, true);
    }

    /// <summary>
    /// Inserts a new car for the user with the given stat strings and the default colour part from
    /// GetDefaultCarColor.
    /// </summary>
    public virtual void AddCarToCarInfo(string userid, int carid, string spSpeed, string spHandling, string spAccel, string spArmor)
    {
        int carcolor = GetDefaultCarColor(carid);
        string query = "INSERT INTO main.carinfo_tbl ";
        query += "('userid','carid','speed','handling','accel','armor', 'p_colorID') ";
        query += "VALUES ('" + EscapeSql(userid) + "'," + carid + ",'" + EscapeSql(spSpeed) + "','" + EscapeSql(spHandling) + "','" + EscapeSql(spAccel) + "','" + EscapeSql(spArmor) + "'," + carcolor + ") ";
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Default colour partsno is carid * 10 + 401, for example carid 2 gives 421; carids 10 and 11
    /// are given 409 and 449 instead of 501 and 511.
    /// </summary>
    public virtual int GetDefaultCarColor(int carid)
    {
        int carcolor = carid * 10 + 401;
        switch (carid)
        {
            case 10:
                carcolor = 409;
                break;
            case 11:
                carcolor = 449;
                break;
        }

        return carcolor;
    }
    /// <summary>
    /// Updates kpoint both in the "UserInfo" cache, when that cache is present, and in
    /// userinfo_tbl; the database write happens even when the cache is null.
    /// </summary>
    public virtual void UpdateKPoint(string userid, int newKpoint)
    {
        string query = "UPDATE main.userinfo_tbl SET kpoint = " + newKpoint
        + " WHERE userid = '" + EscapeSql(userid) + "' ";
        object temp = m_SharedData.getData("UserInfo");
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable userData = (Hashtable)temp;
        if (!RuntimeServices.EqualityOperator(userData, null))
            userData["kpoint"] = newKpoint;
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Adds experience and applies level-ups, writing kpoint, exp and level to both the "UserInfo"
    /// cache and userinfo_tbl, and returns true if at least one level was gained. When "UserInfo"
    /// is null, nothing is written at all and false is returned.
    /// </summary>
    public virtual bool UpdateKPointExp(string userid, int newKpoint, int newExp)
    {
        bool levelup = new bool();
        levelup = false;
        object temp = m_SharedData.getData("UserInfo");
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable userData = (Hashtable)temp;
        int level = new int();
        level = 0;
        if (!RuntimeServices.EqualityOperator(userData, null))
        {
            userData["kpoint"] = newKpoint;
            level = RuntimeServices.UnboxInt32(userData["level"]);
            // The current level is used as an index into arrayLevelExp, so it must be between 0
            // and 40.
            int levelExp = arrayLevelExp[level];
            if (newExp >= levelExp && levelExp > 0)
            {
                int levelups = 0;
                int i = 0;
                // Uses up experience level by level: from level 1 with newExp 650, i=1 takes 200
                // (450 left), i=2 takes 412 (38 left), i=3 needs 424 and stops, giving level 3
                // with exp 38.
                for (i = level; i < 40; i++)
                {
                    if (newExp >= arrayLevelExp[i])
                    {
                        levelups++;
                        newExp = newExp - arrayLevelExp[i];
                    }
                    else
                    {
                        break;
                    }

                }
                // When the loop runs through every level up to 39, the leftover experience is
                // capped at the last table entry.
                if (i == 40 && newExp > arrayLevelExp[i])
                    newExp = arrayLevelExp[i];
                if (levelups == 0)
                    levelup = false;
                else
                    levelup = true;
                level += levelups;
                userData["level"] = level;
                userData["exp"] = newExp;
            }
            else
            {
                // Below the threshold, only exp changes and level stays as cached.
                userData["exp"] = newExp;
            }

            // newExp here is the leftover after any level-ups, not the value that was passed in.
            string query = "UPDATE main.userinfo_tbl SET kpoint = " + newKpoint
            + ", exp = " + newExp + ", level = " + level + " WHERE userid = '" + EscapeSql(userid) + "' ";

            g_DB.ExcuteQueryTable(query, false);

        }

        return levelup;
    }
	//
	//이 부분에 장착 부분에 따라서 능력치를 변화시키는 코드를 넣습니다.
	//
    public virtual void UpdateCarInfo(int setPid, string userid, int carid, bool equip)
    {
        // Quietly ignores a non-positive part number, an empty userid or a negative carid; a null
        // userid would throw on Length.
        if (setPid <= 0 || userid.Length <= 0 || carid < 0)
            return;

        // 현재 카정보.
        object temp = GetSelectedCarInfo(carid, userid)[0];
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable carData = (Hashtable)temp;


        // 장착하는 부품정보.
        string query = null;
        query = string.Format(
            "SELECT * FROM main.parts_tbl WHERE partsno='{0}' AND (cartype='{1}' OR cartype=-1) ;",
            setPid, carid);
        // The new part must exist and fit this car (or have cartype -1), or [0] throws; its
        // "speed" column is the bonus amount, whatever ability it raises.
        object partRow = g_DB.ExcuteQueryTable(query, true)[0];
        if (!(partRow is Hashtable))
            partRow = RuntimeServices.Coerce(partRow, typeof(Hashtable));
        Hashtable partData = (Hashtable)partRow;
        float setValue = RuntimeServices.UnboxSingle(partData["speed"]);
        int ptype = RuntimeServices.UnboxInt32(partData["partstype"]);
        int newability = RuntimeServices.UnboxInt32(partData["ability"]);
        // partstype picks the slot column and ability picks the bonus column through the two
        // lookup arrays filled in the constructor.
        string partsCol = colPartID[ptype];
        string abiltyCol = colAbility[newability];
        // When the slot is empty, oldability stays equal to newability and oldValue stays 0, so
        // the different-ability branch below is only reached when there is an old part, and
        // oldAbilityCol is then set.
        int oldability = newability;
        string oldAbilityCol = null;

        float oldValue = 0;        // 원래 파츠의 능력치.
        SMDebug.Log(string.Format("New Ability {0}={1}", abiltyCol, setValue));

        // 이전에 장착하고 있는 부분.
        if (!RuntimeServices.EqualityOperator(carData[partsCol], 0))
        {

            // 이전에 장착한 부분.
            query = string.Format(
                "SELECT * FROM main.parts_tbl WHERE partsno='{0}' AND (cartype='{1}' OR cartype=-1) ;",
                carData[partsCol], carid);
            object oldPartRow = g_DB.ExcuteQueryTable(query, true)[0];
            if (!(oldPartRow is Hashtable))
                oldPartRow = RuntimeServices.Coerce(oldPartRow, typeof(Hashtable));
            Hashtable oldpartData = (Hashtable)oldPartRow;
            oldValue = RuntimeServices.UnboxSingle(oldpartData["speed"]);

            oldability = RuntimeServices.UnboxInt32(oldpartData["ability"]);
            oldAbilityCol = colAbility[oldability];
        }
        
        float calSpeed = 0;
        float calOldSpeed = 0;

	
		//
		//기본 내구성 = 기본능력치 + 업그레이드 능력치(능력치 파츠)
		//
        if (ptype < 4)		// 차 능력치 변화. 0:범퍼(안), 1:타이어(핸들링), 2:머플러(가속), 3:스포일러(내구성)
        {
			
			//범퍼(안) -> 무조건 속도
			//타이어(핸들링) -> 파츠 능력치와 중복되지 않는 능력치에 +, 겹치는 능력치는 나감 
			// 머플러(가속) -> 무조건 가속
			//스포일러(내구성) -> 파츠 능력치와 중복되지 않는 능력치에 +, 겹치는 능력치는 나감
			
            if (equip == true)	//장착일 경우
            {
// DB에 기록된 현재 능력치.
                 calSpeed = RuntimeServices.UnboxSingle(carData[abiltyCol]);		

                 // Same ability: the bonus moves by the difference, for example add_accel 10 with
                 // the old part at 3 and the new at 5 gives 12.
                 if (newability == oldability)		//새로운 능력치가 이전 능력치와 같을때 동작.
                 {
                     calSpeed += setValue - oldValue;		//속도 업 = 세팅속도 - 올드속도.
                     query = string.Format("UPDATE main.carinfo_tbl SET '{0}'='{1}', '{2}'= {3}  WHERE userid='{4}' AND carid='{5}';", partsCol, setPid.ToString(), abiltyCol, calSpeed.ToString(), EscapeSql(userid), carid);
                 }
                 else   // 능력치가 다른경우(SwitchTire) - 타이어랑 스포일러
                 {
                     // Different ability: the new bonus column gains setValue and the old one
                     // loses oldValue, for example add_handling 6 + 4 = 10 and add_armor 7 - 2 =
                     // 5, both in one UPDATE.
                     calSpeed += setValue;		//True
                     calOldSpeed = RuntimeServices.UnboxSingle(carData[oldAbilityCol]);
                     calOldSpeed -= oldValue;		//Off
                     query = string.Format("UPDATE main.carinfo_tbl SET '{0}'='{1}', '{2}'= {3}, '{4}'= {5}  WHERE userid='{6}' AND carid='{7}';", partsCol, setPid.ToString(), abiltyCol, calSpeed.ToString(), oldAbilityCol, calOldSpeed.ToString(), EscapeSql(userid), carid);                    
                 }
            }
            else
            {
               
               // 해제일 경우.
                calSpeed = RuntimeServices.UnboxSingle(carData[abiltyCol]);
                // Unequipping empties the slot and subtracts the bonus of the currently equipped
                // part, read from the slot, from the column named by the given part's ability.
                calSpeed -= oldValue;	// 빼주기.
                query = string.Format("UPDATE main.carinfo_tbl SET '{0}'='{1}', '{2}'= {3}  WHERE userid='{4}' AND carid='{5}';", partsCol, 0, abiltyCol, calSpeed.ToString(), EscapeSql(userid), carid);
            }
        }
        else     // 자동차 모습 부분.
        {
            // Unequipping a decal (type 5) stores 0; for type 4 the given part number is written
            // in both the equip and unequip cases.
            if (ptype == 5 && !equip)
                setPid = 0;

            query = string.Format("UPDATE main.carinfo_tbl SET '{0}'='{1}' WHERE userid='{2}' AND carid='{3}';", partsCol, setPid.ToString(), EscapeSql(userid), carid);
        }

        SMDebug.Log(query);
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Low-level setter for one slot column and one bonus column; the column names are quoted with
    /// QuoteIdentifier and the value with EscapeSql.
    /// </summary>
    public virtual void UpdateCarInfoPart(string partsCol, int pid, string abiltyCol, string setval, string userid, int carid)
    {
        string query = "UPDATE main.carinfo_tbl SET ";
        query += QuoteIdentifier(partsCol) + "=" + pid + ", " + QuoteIdentifier(abiltyCol) + "='" + EscapeSql(setval) + "'";
        query += " WHERE userid='" + EscapeSql(userid) + "' AND carid=" + carid + " ;";
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Adds one owned part to the user's inventory in partsinfo_tbl.
    /// </summary>
    public virtual void AddToPart(string userid, int pid, int ptype, string name)
    {
        string query = "INSERT INTO main.partsinfo_tbl ";
        query += "('userid','partsno','partstype','name') ";
        query += " VALUES ('" + EscapeSql(userid) + "'," + pid + "," + ptype + ",'" + EscapeSql(name) + "')";
        g_DB.ExcuteQueryTable(query, false);

    }

    /// <summary>
    /// Records that the user has a trial of this car in trialInfo_tbl.
    /// </summary>
    public virtual void AddToTrialInfo(string userid, int selCar)
    {
        string query = "INSERT INTO main.trialInfo_tbl ";
        query += "('userid','carid') ";
        query += "VALUES ('" + EscapeSql(userid) + "'," + selCar + ") ";
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Writes all four upgrade levels and the four resulting stat values for one of the user's cars
    /// in one statement.
    /// </summary>
    public virtual void UpdateCarInfoLV(int upL0, int upL1, int upL2, int upL3, int upV0, int upV1, int upV2, int upV3, string userid, int carid)
    {
        string query = "UPDATE main.carinfo_tbl SET ";
        query += "upSpeedLevel = " + upL0 + ", upHandlingLevel = " + upL1
        + ", upAccelLevel = " + upL2 + ", upArmorLevel = " + upL3;
        query += ", speed = " + upV0 + ", handling = " + upV1 + ", accel = " + upV2
        + ", armor = " + upV3;
        query += " WHERE userid='" + EscapeSql(userid) + "' AND carid=" + carid + " ;";

        g_DB.ExcuteQueryTable(query, false);
    }

    public virtual void AddGameResult(string gamemode, string stage, string[] players)
    {
        string query = "INSERT INTO main.result_tbl ";
        query += "('gameid','gamemode','stage','starttime','endtime','record0','record1','record2','record3' ) ";
        query += "VALUES () ";
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Changes the default car in both the "UserInfo" cache, when present, and userinfo_tbl.
    /// </summary>
    public virtual void UpdateDefaultCar(string userid, int carid)
    {
        string query = "UPDATE main.userinfo_tbl SET defaultcarid = " + carid
        + " WHERE userid = '" + EscapeSql(userid) + "' ";
        object temp = m_SharedData.getData("UserInfo");
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable userData = (Hashtable)temp;
        if (!RuntimeServices.EqualityOperator(userData, null))
            userData["defaultcarid"] = carid;

        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Number of carinfo rows for this user and car; 0 means the user does not own it.
    /// </summary>
    public virtual int GetDefaultCarInfoCount(string userid, int cid)
    {
        string query = string.Format("SELECT * FROM main.carinfo_tbl WHERE userid = '{0}' AND carid = {1} ;", EscapeSql(userid), cid);
        ArrayList carAttr = g_DB.ExcuteQueryTable(query, true);
        return carAttr.Count;
    }

    /// <summary>
    /// Returns the user's row for this car; if there is none, it logs a warning and returns all of
    /// the user's cars, so callers reading [0] get some car whenever the user owns any.
    /// </summary>
    public virtual ArrayList GetDefaultCarInfo(string userid, int cid)
    {
        string query = string.Format("SELECT * FROM main.carinfo_tbl WHERE userid = '{0}' AND carid = {1} ;", EscapeSql(userid), cid);
        ArrayList carAttr = g_DB.ExcuteQueryTable(query, true);
        if (carAttr.Count == 0)
        {
            SMDebug.LogWarning("SQL no result:" + query);
            query = string.Format("SELECT * FROM main.carinfo_tbl WHERE userid = '{0}';", EscapeSql(userid));
            return g_DB.ExcuteQueryTable(query, true);
        }
        else
        {
            return carAttr;
        }
    }

    /// <summary>
    /// Joins userinfo_tbl and carinfo_tbl to get the car whose carid equals the user's
    /// defaultcarid; if that gives no rows, it falls back to every car of the user.
    /// </summary>
    public virtual ArrayList GetDefaultCarInfo(string userid)
    {
        string query = string.Format("SELECT B.* FROM main.userinfo_tbl as A, main.carinfo_tbl as B WHERE A.userid = B.userid AND A.userid = '{0}' AND A.defaultcarid = B.carid ;", EscapeSql(userid));
        ArrayList carAttr = g_DB.ExcuteQueryTable(query, true);
        if (carAttr.Count == 0)
        {
            SMDebug.LogWarning("SQL no result:" + query);
            query = string.Format("SELECT B.* FROM main.userinfo_tbl as A, main.carinfo_tbl as B WHERE A.userid = B.userid AND A.userid = '{0}';", EscapeSql(userid));
            return g_DB.ExcuteQueryTable(query, true);
        }
        else
        {
            return carAttr;
        }

    }

    /// <summary>
    /// True when at least one userinfo_tbl row has this userid.
    /// </summary>
    public virtual bool CheckUserid(string userid)
    {
        string query = string.Format("SELECT userid FROM main.userinfo_tbl WHERE userid = '{0}';", EscapeSql(userid));
        ArrayList users = g_DB.ExcuteQueryTable(query, true);
        if (users.Count <= 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// True when at least one userinfo_tbl row has this nickname.
    /// </summary>
    public virtual bool CheckNickname(string nick)
    {
        string query = string.Format("SELECT nickname FROM main.userinfo_tbl WHERE nickname = '{0}';", EscapeSql(nick));
        ArrayList users = g_DB.ExcuteQueryTable(query, true);
        if (users.Count <= 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Any row in agreeinfo_tbl counts as agreement; the table is not filtered by user.
    /// </summary>
    public virtual bool CheckPolicyAgree()
    {
        string query = string.Format("SELECT * FROM main.agreeinfo_tbl;");
        ArrayList info = g_DB.ExcuteQueryTable(query, true);
        if (info.Count <= 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Inserts an agreement row stamped with the local time in yyyy-MM-dd HH:mm:ss; the return
    /// value is false in every case.
    /// </summary>
    public virtual bool AddPolicyAgree()
    {
        string nowdatestr = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string query = (string.Format("INSERT INTO main.agreeinfo_tbl ('agreedate') VALUES ( '{0}') ;",
            nowdatestr));
        g_DB.ExcuteQueryTable(query, false);
        return false;
    }

    /// <summary>
    /// True when the first agreeinfo_tbl row has a non-empty SMSagreedate, which AddInviteAgree
    /// fills in.
    /// </summary>
    public virtual bool CheckInviteAgree()
    {
        string query = string.Format("SELECT SMSagreedate FROM main.agreeinfo_tbl;");
        ArrayList info = g_DB.ExcuteQueryTable(query, true);
        if (info.Count > 0)
        {
            Hashtable data = (Hashtable)(info[0]);
            string col = (string)(data["SMSagreedate"]);
            if (col.Length <= 0)
                return false;
            else
                return true;
        }

        return false;
    }
    
    /// <summary>
    /// Stores "phone|time" in SMSagreedate of rowid 1, so an agreement row from AddPolicyAgree must
    /// exist first or nothing is updated.
    /// </summary>
    public virtual void AddInviteAgree(string phoneNo)
    {
        string nowdatestr = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // 전화번호|동의시각.
        string insData = phoneNo + "|" + nowdatestr;
        string query = (string.Format("UPDATE main.agreeinfo_tbl SET SMSagreedate = '{0}' WHERE rowid=1 ;",
                    EscapeSql(insData)));
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Returns the part of SMSagreedate before the first '|', which is the phone number
    /// AddInviteAgree stored, or an empty string when nothing is stored.
    /// </summary>
    public virtual string ReadPhoneNo()
    {
        string query = string.Format("SELECT SMSagreedate FROM main.agreeinfo_tbl;");
        ArrayList info = g_DB.ExcuteQueryTable(query, true);
        if (info.Count > 0)
        {
            Hashtable data = (Hashtable)(info[0]);
            string col = (string)(data["SMSagreedate"]);
            if (col.Length <= 0)
                return string.Empty;
            else
                return col.Split("|"[0])[0];
        }

        return string.Empty;
    }
	
	//
    // 사용자 정보 DB에 사용자 추가
	//
    public virtual void AddUser(string userid, string nick, string passwd)
    {
        int defaultcarid = 2;
        int kpoint = 0;
        string query = string.Format("INSERT INTO main.userinfo_tbl ( 'userid','username','nickname','passwd','defaultcarid','level','usertype','kpoint','mission' ) VALUES ( '{0}','{1}','{1}','{2}','{3}','{4}','{5}','{6}',1) ;", EscapeSql(userid), EscapeSql(nick), EscapeSql(passwd), defaultcarid, 1, 0, kpoint);
        g_DB.ExcuteQueryTable(query, false);
        // 차량 초기화 동작.
        query = string.Format("SELECT * FROM main.carinfo_tbl WHERE userid = '{0}';", "AIMorning");
        // The template user's carinfo must hold at least one row, or [0] throws.
        object temp = g_DB.ExcuteQueryTable(query, true)[0];
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable carinfo = (Hashtable)temp;
        // defaultcarid is replaced by the template car's carid for the carinfo insert; the
        // userinfo row already written keeps 2.
        defaultcarid = RuntimeServices.UnboxInt32(carinfo["carid"]);
        // A colour part of 0 is replaced by 421, the value GetDefaultCarColor gives for carid 2.
        int colorid = RuntimeServices.UnboxInt32(!RuntimeServices.EqualityOperator(carinfo["p_colorID"], 0) ? carinfo["p_colorID"] : 421);
        int nSpeed = RuntimeServices.UnboxInt32(carinfo["speed"]);
        int nHandling = RuntimeServices.UnboxInt32(carinfo["handling"]);
        int nAccel = RuntimeServices.UnboxInt32(carinfo["accel"]);
        int nArmor = RuntimeServices.UnboxInt32(carinfo["armor"]);

        query = string.Format("INSERT INTO main.carinfo_tbl ('userid','carid','p_colorID','speed','handling','accel','armor') VALUES ( '{0}','{1}','{2}','{3}','{4}','{5}','{6}') ;",
            EscapeSql(userid), defaultcarid, colorid, nSpeed, nHandling, nAccel, nArmor);
        SMDebug.Log(query);
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Replaces the local user row with server data: data needs at least 10 fields, in the order
    /// userid, username, nickname, (password slot), kpoint, exp, level, usertype, defaultcarid,
    /// mission. pw is used in place of data[3].
    /// </summary>
    public virtual bool AddLoginUser(string userid, string pw, string[] data)
    {
        if (data.Length < 10)
            return false;


        string query;
        // The userid parameter decides which old row is deleted; the inserted row takes its userid
        // from data[0].
        if (CheckUserid(userid))
        {
            query = string.Format("DELETE FROM main.userinfo_tbl WHERE userid='{0}' ;", EscapeSql(userid));
            g_DB.ExcuteQueryTable(query, false);
        }

        query = string.Format("INSERT INTO main.userinfo_tbl ( 'userid','username','nickname','passwd','kpoint','exp','level','usertype','defaultcarid','mission' ) VALUES ( '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}') ;", EscapeSql(data[0]), EscapeSql(data[1]), EscapeSql(data[2]), EscapeSql(pw), EscapeSql(data[4]), EscapeSql(data[5]), EscapeSql(data[6]), EscapeSql(data[7]), EscapeSql(data[8]), EscapeSql(data[9]));
        g_DB.ExcuteQueryTable(query, false);
        return true;

    }
    /// <summary>
    /// data holds cars separated by '|', each with at least 20 fields separated by ';' in the
    /// column order listed below. All of the user's cars are deleted first, so entries with too few
    /// fields are simply dropped.
    /// </summary>
    public virtual bool AddLoginCars(string userid, string data)
    {
        string[] cars = data.Split("|"[0]);
        if (cars.Length > 0)
        {
            string query = string.Format("DELETE FROM main.carinfo_tbl WHERE userid='{0}' ;", EscapeSql(userid));
            g_DB.ExcuteQueryTable(query, false);
            for (int idx = 0; idx < cars.Length; idx++)
            {
                // The whole entry is escaped before it is split, so each field is already
                // quote-safe when it is formatted into the INSERT.
                string[] d = EscapeSql(cars[idx]).Split(";"[0]);
                if (d.Length >= 20)
                {
                    int carcolor = UnityBuiltins.parseInt(d[6]);
                    // A colour of 0 becomes 421, the same fallback AddUser uses.
                    if (carcolor == 0)
                        carcolor = 421;
                    query = "INSERT INTO main.carinfo_tbl ('userid','carid','p_bumperID','p_wheelID','p_mufflerID','p_spoilerID','p_decalID','p_colorID'";
                    query += ",'speed','handling','accel','armor','add_speed','add_handling','add_accel','add_armor','upSpeedLevel','upHandlingLevel','upAccelLevel','upArmorLevel','carColor'";
                    query += string.Format(" ) VALUES ( '{0}'", EscapeSql(userid));
                    query += string.Format(",'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}'", d[0], d[1], d[2], d[3], d[4], d[5], carcolor, d[7], d[8], d[9]);
                    query += string.Format(",'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}') ;", d[10], d[11], d[12], d[13], d[14], d[15], d[16], d[17], d[18], d[19]);
                    SMDebug.Log(query);
                    g_DB.ExcuteQueryTable(query, false);
                }
            }
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// data holds parts separated by '|', each "partsno;partstype;name"; the user's inventory is
    /// cleared and every entry with at least three fields is inserted again.
    /// </summary>
    public virtual bool AddLoginParts(string userid, string data)
    {
        string[] parts = data.Split("|"[0]);
        if (parts.Length > 0)
        {
            string query = string.Format("DELETE FROM main.partsinfo_tbl WHERE userid='{0}' ;", EscapeSql(userid));
            g_DB.ExcuteQueryTable(query, false);
            for (int idx = 0; idx < parts.Length; idx++)
            {
                string[] d = EscapeSql(parts[idx]).Split(";"[0]);
                if (d.Length >= 3)
                {
                    query = "INSERT INTO main.partsinfo_tbl ('userid','partsno','partstype','name' ";
                    query += string.Format(" ) VALUES ( '{0}'", EscapeSql(userid));
                    query += string.Format(",'{0}','{1}','{2}'); ", d[0], d[1], d[2]);
                    g_DB.ExcuteQueryTable(query, false);
                }
            }
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// data is a '|'-separated list of carids; empty entries are skipped after the user's trial
    /// rows are deleted.
    /// </summary>
    public virtual bool AddLoginTrial(string userid, string data)
    {
        // 무료 체험 차량.
        string[] cars = data.Split("|"[0]);
        if (cars.Length > 0)
        {
            string query = string.Format("DELETE FROM main.trialinfo_tbl WHERE userid='{0}' ;", EscapeSql(userid));
            g_DB.ExcuteQueryTable(query, false);
            for (int idx = 0; idx < cars.Length; idx++)
            {
                if (cars[idx].Length > 0)
                {
                    query = "INSERT INTO main.trialinfo_tbl ('userid','carid' ";
                    query += string.Format(" ) VALUES ( '{0}','{1}' ); ", EscapeSql(userid), EscapeSql(cars[idx]));
                    g_DB.ExcuteQueryTable(query, false);
                }
            }
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Sets every "USER ..." colour part back to "-1 -1 -1", which GetCustomColorInfo filters out,
    /// and then applies each "pid;r g b" entry through UpdateUserColor2.
    /// </summary>
    public virtual bool AddLoginColor(string data)
    {
        // 차량 색정보.
        // USER를 찾아서 전부 초기화하고 다시 읽어주면 됨.
        string[] cars = data.Split("|"[0]);
        if (cars.Length > 0)
        {
            string query = ("UPDATE parts_tbl SET pathname='-1 -1 -1' WHERE partstype=4 AND name LIKE 'USER %';");
            g_DB.ExcuteQueryTable(query, false);
            SMDebug.Log(data);
            for (int idx = 0; idx < cars.Length; idx++)
            {
                string[] d = cars[idx].Split(";"[0]);
                if (d.Length > 1)
                {
                    int pid = UnityBuiltins.parseInt(d[0]);
                    // The colour part must have three space-separated numbers, or rgb[1] or rgb[2]
                    // throws.
                    string[] rgb = d[1].Split(" "[0]);
                    Color col = new Color(UnityBuiltins.parseFloat(rgb[0]), UnityBuiltins.parseFloat(rgb[1]), UnityBuiltins.parseFloat(rgb[2]));
                    UpdateUserColor2(pid, col);
                    SMDebug.Log(string.Format("Custom color set pid={0} color={1}", pid, col));
                }
            }
            return true;
        }
        else
            return false;
    }

    // TIP: Get Car Name
    public virtual string GetCarName(int cid)
    {
        string query = string.Format("SELECT carname FROM main.carmodel_tbl WHERE carid = {0} ;", cid);
        ArrayList carAttr = g_DB.ExcuteQueryTable(query, true);
        string name = string.Empty;
        if (carAttr.Count > 0)
        {
            Hashtable attr = carAttr[0] as Hashtable;
            if (!RuntimeServices.EqualityOperator(attr, null))
            {
                object carName = attr["carname"];
                if (!(carName is string))
                    carName = RuntimeServices.Coerce(carName, typeof(string));
                name = ((string)(carName));
            }
        }

        return name;
    }





    /// <summary>
    /// Returns the first myinfo_tbl row (the saved login) only if its userid still exists in
    /// userinfo_tbl; otherwise it returns null.
    /// </summary>
    public virtual Hashtable GetDefaultUser()
    {
        string query = string.Format("SELECT * FROM main.myinfo_tbl ;");
        ArrayList myinfo = g_DB.ExcuteQueryTable(query, true);
        string userid = null;
        if (myinfo.Count > 0)
        {
            Hashtable attr = myinfo[0] as Hashtable;
            if (!RuntimeServices.EqualityOperator(attr, null))
            {
                object id = attr["userid"];
                if (!(id is string))
                    id = RuntimeServices.Coerce(id, typeof(string));
                userid = ((string)(id));
                if (CheckUserid(userid))
                {
                    return attr;
                }
                else
                {
                    return null;
                }
            }
        }
        else
        {
            return null;
        }
        return null;
    }
    /// <summary>
    /// myinfo_tbl keeps only one saved login: all rows are deleted before this userid and password
    /// are inserted.
    /// </summary>
    public virtual void SetDefaultUser(string userid, string passwd)
    {
        string query = string.Format("DELETE FROM main.myinfo_tbl;");
        g_DB.ExcuteQueryTable(query, false);
        query = string.Format("INSERT INTO main.myinfo_tbl ('userid','passwd') VALUES ( '{0}','{1}' ) ;", EscapeSql(userid), EscapeSql(passwd));
        g_DB.ExcuteQueryTable(query, false);
    }

    // 자동로그인(=Auto login)을 끄고 로그아웃 한다.
    public virtual void SetLogoutUser(string userid)
    {
        string query = null;
        // 게스트일 경우.
        if (userid.Length >= 5 && userid.Contains("guest") && userid.Contains("@game.example"))
        {
            query = ("DELETE FROM main.myinfo_tbl ;");
            g_DB.ExcuteQueryTable(query, false);
        }
        else
        {
            query = string.Format("UPDATE main.myinfo_tbl SET auto='false' WHERE userid='{0}';", EscapeSql(userid));
            g_DB.ExcuteQueryTable(query, false);
        }
    }
	
	//
	// 공용DB에 자동로그아웃을 설정
	//
    public virtual void SetNoAutoLogin(string userid)
    {
        // 기본 아이디가 있으면.
        string query = string.Format("SELECT * FROM main.myinfo_tbl ;");
        ArrayList myinfo = g_DB.ExcuteQueryTable(query, true);
        if (myinfo.Count > 0)
        {
            query = string.Format("UPDATE main.myinfo_tbl SET auto='false' WHERE userid='{0}';", EscapeSql(userid));
            g_DB.ExcuteQueryTable(query, false);
        }
    }

    /// <summary>
    /// Signing out deletes the saved login and every agreeinfo_tbl row, which resets the policy,
    /// invite and tutorial flags read by the Check methods.
    /// </summary>
    public virtual void SetSignoutUser(string userid)
    {
        string query = null;
        string query2 = null;
        query = ("DELETE FROM main.myinfo_tbl ;");
        g_DB.ExcuteQueryTable(query, false);
        query2 = ("DELETE FROM main.agreeinfo_tbl;");
        g_DB.ExcuteQueryTable(query2, false);
    }

    /// <summary>
    /// Needs a saved login row; with an empty myinfo_tbl, myinfo[0] throws. The option is written
    /// to that row's userid.
    /// </summary>
    public virtual void SetUserOption(string option)
    {
        string query = string.Format("SELECT * FROM main.myinfo_tbl ;");
        ArrayList myinfo = g_DB.ExcuteQueryTable(query, true);
        Hashtable attr = myinfo[0] as Hashtable;
        object id = attr["userid"];
        if (!(id is string))
            id = RuntimeServices.Coerce(id, typeof(string));
        string userid = ((string)(id));
        query = string.Format("UPDATE main.myinfo_tbl SET option='{0}' WHERE userid='{1}';", EscapeSql(option), EscapeSql(userid));
        g_DB.ExcuteQueryTable(query, false);
    }

    public virtual ArrayList GetMissionList()
    {
        string query = string.Format("SELECT * FROM {0}; ", "main.mission_tbl");
        ArrayList misList = g_DB.ExcuteQueryTable(query, true);
        return misList;
    }

    /// <summary>
    /// Returns the user's mission string, or empty when the user is unknown; its first
    /// space-separated token is read as a number by the mission methods.
    /// </summary>
    public virtual string GetCurrentMission(string userid)
    {
        string query = string.Format("SELECT mission FROM main.userinfo_tbl WHERE userid = '{0}';", EscapeSql(userid));
        ArrayList users = g_DB.ExcuteQueryTable(query, true);
        if (users.Count > 0)
        {
            Hashtable data = (Hashtable)(users[0]);
            return data["mission"] as string;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Moves the mission forward when the passed mission reaches the stored one: with "3" stored,
    /// passing 3 writes "4", while passing 1 gives 2 &lt; 3 and keeps "3". The cache and
    /// userinfo_tbl both get the result.
    /// </summary>
    public virtual void MissionPassed(string userid, int misNo)
    {
        string curMission = GetCurrentMission(userid);
        int maxMission = UnityBuiltins.parseInt(curMission.Split(" "[0])[0]);
        misNo++;
        string misstr = misNo.ToString();
        if (misNo < maxMission)
            misstr = curMission;
        string query = string.Format("UPDATE main.userinfo_tbl SET mission = '{0}' WHERE userid = '{1}';", EscapeSql(misstr), EscapeSql(userid));

        object temp = m_SharedData.getData("UserInfo");
        if (!(temp is Hashtable))
            temp = RuntimeServices.Coerce(temp, typeof(Hashtable));
        Hashtable userData = (Hashtable)temp;
        if (!RuntimeServices.EqualityOperator(userData, null))
            userData["mission"] = misstr;
        g_DB.ExcuteQueryTable(query, false);
    }




    /// <summary>
    /// When the failed mission is at or past the stored one, it writes that number, adding " 1"
    /// when they are equal, for example "4" stored and misNo 4 gives "4 1". Only the database is
    /// updated, not the "UserInfo" cache.
    /// </summary>
    public virtual void MissionFailed(string userid, int misNo)
    {
        string curMission = GetCurrentMission(userid);
        int maxMission = UnityBuiltins.parseInt(curMission.Split(" "[0])[0]);
        if (misNo >= maxMission)
        {
            string misstr = misNo.ToString();
            if (misNo == maxMission)
                misstr = misstr + " 1";
            string query = string.Format("UPDATE main.userinfo_tbl SET mission = '{0}' WHERE userid = '{1}';", misstr, EscapeSql(userid));
            g_DB.ExcuteQueryTable(query, false);
        }
    }

    /// <summary>
    /// Returns the cached "FriendsList" from SharedData when there is one; otherwise it builds the
    /// list from the Android activity's GetList contacts, filters and formats the numbers, merges
    /// the invite flags from friends_tbl and caches the result.
    /// </summary>
    public virtual ArrayList GetFriendsList()
    {
        if (!RuntimeServices.EqualityOperator(m_SharedData.getData("FriendsList"), null))
        {
            object temp = m_SharedData.getData("FriendsList");
            if (!(temp is ArrayList))
                temp = RuntimeServices.Coerce(temp, typeof(ArrayList));
            return (ArrayList)temp;
        }

        ArrayList friends = new ArrayList();
        int index = new int();
        index = 0;
        int i = new int();
        i = 0;
        string strFriends = string.Empty;

        // Calls into the current Unity Android activity through JNI, so this path works only on
        // Android builds.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        strFriends = jo.Call<string>("GetList");
        if (string.IsNullOrEmpty(strFriends))
            return friends;
        // Dashes are removed first so the length checks below count digits and spaces only.
        strFriends = strFriends.Replace("-", string.Empty);
        SMDebug.Log("GetList : " + strFriends);
        string[] splitFriends = strFriends.Split("\n"[0]);
        string query = string.Format("SELECT * FROM main.friends_tbl;");
        ArrayList myfriends = g_DB.ExcuteQueryTable(query, true);
        for (i = 0; i < splitFriends.Length; i++)
        {
            // Each line must be "name<TAB>number"; a line without a tab makes splitInfo[1] throw.
            string[] splitInfo = splitFriends[i].Split("\t"[0]);
            string name = splitInfo[0];
            string phoneNo = splitInfo[1];
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(phoneNo))
                continue;
            // A "+82 " prefix is turned into a leading 0 before the length checks.
            if (phoneNo.Contains("+82 "))
                phoneNo = phoneNo.Replace("+82 ", "0");
            // 10 characters get dashes after the 3rd and 6th digit (3-3-4), 11 get them after the
            // 3rd and 7th (3-4-4), and any other length is skipped.
            if (phoneNo.Length == 10)
            {
                phoneNo = phoneNo.Insert(3, "-");
                phoneNo = phoneNo.Insert(7, "-");
            }
            else if (phoneNo.Length == 11)
            {
                phoneNo = phoneNo.Insert(3, "-");
                phoneNo = phoneNo.Insert(8, "-");
            }
            else
            {
                continue;
            }

            // Only numbers with one of these six three-digit prefixes are kept.
            if (!(phoneNo.StartsWith("010") || phoneNo.StartsWith("011") || phoneNo.StartsWith("016") || phoneNo.StartsWith("017") || phoneNo.StartsWith("018") || phoneNo.StartsWith("019")))
            {
                continue;
            }
            string inv = "false";
            string ing = "false";
            string don = "false";
            // Looks for this number in friends_tbl and copies its flags; setting index to Count
            // ends the loop after the first match, and unmatched numbers keep "false" for all
            // three flags.
            for (index = 0; index < myfriends.Count; index++)
            {
                if (RuntimeServices.EqualityOperator((myfriends[index] as Hashtable)["phoneno"], phoneNo))
                {
                    object inviteValue = (myfriends[index] as Hashtable)["invite"];
                    if (!(inviteValue is string))
                        inviteValue = RuntimeServices.Coerce(inviteValue, typeof(string));
                    inv = ((string)(inviteValue));
                    object ingValue = (myfriends[index] as Hashtable)["ing"];
                    if (!(ingValue is string))
                        ingValue = RuntimeServices.Coerce(ingValue, typeof(string));
                    ing = ((string)(ingValue));
                    object doneValue = (myfriends[index] as Hashtable)["done"];
                    if (!(doneValue is string))
                        doneValue = RuntimeServices.Coerce(doneValue, typeof(string));
                    don = ((string)(doneValue));
                    index = myfriends.Count;
                }
            }

            Hashtable data = new Hashtable();
            data["name"] = name;
            data["phoneno"] = phoneNo;
            data["invite"] = inv;		// invite '초대하기'눌렀을 경우. 
            data["ing"] = ing;			// 초대하기 매시지를 보낼 경우.
            data["done"] = don;	// 초대에 응했는가.

            friends.Add(data);
        }

        // Caches the list so later calls skip the Android call; ClearInvite does not clear this
        // cache.
        m_SharedData.setData("FriendsList", friends);
        return friends;
    }

    /// <summary>
    /// Upsert by phone number: an existing friend row gets invite='true', and a new number is
    /// inserted with invite true and ing and done false.
    /// </summary>
    public virtual void SetFriendInvite(string name, string phoneNo)
    {
        string query = string.Format("SELECT * FROM {0} WHERE phoneno='{1}' ; ", "main.friends_tbl", EscapeSql(phoneNo));
        ArrayList rows = g_DB.ExcuteQueryTable(query, true);
        if (rows.Count > 0)
        {
            query = string.Format("UPDATE {0} SET invite='true' WHERE phoneno='{1}' ; ", "main.friends_tbl", EscapeSql(phoneNo));
            g_DB.ExcuteQueryTable(query, false);
        }
        else
        {
            query = string.Format("INSERT INTO main.friends_tbl VALUES ( '{0}','{1}','{2}','{3}','{4}');",
                EscapeSql(name), EscapeSql(phoneNo), "true", "false", "false");
            g_DB.ExcuteQueryTable(query, false);
        }
    }


    /// <summary>
    /// data1 holds entries "stage|rank" separated by '/'; the entry for this stage is replaced or
    /// appended, and a user without a row gets a new one. For example "1|3/2|5" with stage 2 and
    /// rank 1 becomes "1|3/2|1".
    /// </summary>
    public virtual void UpdateSingleRank(string userid, string stage, string rank)
    {
        string query = string.Format("SELECT data1 FROM main.singleRank_tbl WHERE userid='{0}'", EscapeSql(userid));
        ArrayList res = g_DB.ExcuteQueryTable(query, true);
        string newstr = null;
        if (!RuntimeServices.EqualityOperator(res, null) && res.Count > 0)
        {
            Hashtable data = res[0] as Hashtable;
            object temp = data["data1"];
            if (!(temp is string))
                temp = RuntimeServices.Coerce(temp, typeof(string));
            string prevstr = ((string)(temp));
            // The '/' prefix on the text and the '|' suffix make this match only whole stage keys,
            // so stage "2" does not match an entry for "12".
            if (!RuntimeServices.EqualityOperator(prevstr, null) && ("/" + prevstr).Contains("/" + stage + "|"))
            {
                string[] parts = prevstr.Split("/"[0]);
                string[] stage_rank = null;
                // Rebuilds the string entry by entry, putting a '/' before every entry after the
                // first; every entry must contain '|', or stage_rank[1] throws.
                for (int i = 0; i < parts.Length; i++)
                {
                    stage_rank = parts[i].Split("|"[0]);
                    if (i > 0)
                        newstr = newstr + "/";
                    if (stage.Equals(stage_rank[0]))
                        newstr = newstr + stage_rank[0] + "|" + rank;
                    else
                        newstr = newstr + stage_rank[0] + "|" + stage_rank[1];
                }
            }
            else
            {
                newstr = prevstr + "/" + stage + "|" + rank;
            }

            query = string.Format("UPDATE main.singleRank_tbl SET data1 = '{0}' WHERE userid = '{1}';", EscapeSql(newstr), EscapeSql(userid));
        }
        else
        {
            newstr = stage + "|" + rank;
            query = string.Format("INSERT INTO main.singleRank_tbl ('userid','data1','data2','data3','etc') VALUES ( '{0}','{1}','','','' ) ;", EscapeSql(userid), EscapeSql(newstr));
        }

        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Returns the rank stored for this stage in data1, or "0" when the user or stage is not there.
    /// </summary>
    public virtual string GetSingleRank(string userid, string stage)
    {
        string query = string.Format("SELECT data1 FROM main.singleRank_tbl WHERE userid='{0}';", EscapeSql(userid));
        ArrayList res = g_DB.ExcuteQueryTable(query, true);
        if (res.Count > 0)
        {
            Hashtable data = res[0] as Hashtable;
            object temp = data["data1"];
            if (!(temp is string))
                temp = RuntimeServices.Coerce(temp, typeof(string));
            string prevArr = ((string)(temp));
            if (prevArr != null)
            {
                string[] parts = prevArr.Split("/"[0]);
                if (!RuntimeServices.EqualityOperator(parts, null))
                {
                    string[] stage_rank = null;
                    for (int i = 0; i < parts.Length; i++)
                    {
                        stage_rank = parts[i].Split("|"[0]);
                        if (stage.Equals(stage_rank[0]))
                        {
                            return stage_rank[1];
                        }

                    }

                }

            }
        }

        return "0";
    }
    // TIP: 홈 화면에 일괄 표시하기 위한 문자열 전달.
    public virtual string GetSingleRankStr(string userid)
    {
        string query = string.Format("SELECT * FROM main.singleRank_tbl WHERE userid='{0}';", EscapeSql(userid));
        ArrayList res = g_DB.ExcuteQueryTable(query, true);
        string result = string.Empty;
        if (res.Count > 0)
        {
            Hashtable data = res[0] as Hashtable;
            string etc = string.Empty;
            if (!RuntimeServices.EqualityOperator(data["etc"], null))
            {
                object temp = data["etc"];
                if (!(temp is string))
                    temp = RuntimeServices.Coerce(temp, typeof(string));
                etc = ((string)(temp));
            }

            result = string.Format("{0};{1};{2};{3}", data["data1"], data["data2"], data["data3"], etc);
        }

        return result;
    }

    /// <summary>
    /// Needs at least four ';'-separated fields; it deletes every singleRank_tbl row, not only this
    /// user's, before inserting the one row.
    /// </summary>
    public virtual bool AddLoginSingleRank(string userid, string res)
    {
        // The whole string is escaped before splitting, so each field is already quote-safe.
        string[] rank = EscapeSql(res).Split(";"[0]);
        if (rank.Length < 4)
            return false;
        string query = ("DELETE FROM main.singleRank_tbl ;");
        g_DB.ExcuteQueryTable(query, false);
        query = string.Format("INSERT INTO main.singleRank_tbl VALUES ( '{0}','{1}','{2}','{3}','{4}') ;", EscapeSql(userid), rank[0], rank[1], rank[2], rank[3]);
        g_DB.ExcuteQueryTable(query, false);
        return true;
    }

    // Load Custom Color info
    public virtual ArrayList GetCustomColorInfo()
    {
        // Custom colours are the "USER" parts whose pathname is not the "-1 -1 -1" reset value set
        // by AddLoginColor.
        string query = ("SELECT partsno,pathname FROM main.parts_tbl WHERE name LIKE 'USER %' AND pathname !='-1 -1 -1';");
        return g_DB.ExcuteQueryTable(query, true);
    }

    /// <summary>
    /// True only when the first agreeinfo_tbl row has Tutorial equal to "Y".
    /// </summary>
    public virtual bool CheckTutorial()
    {
        string query = ("SELECT Tutorial FROM main.agreeinfo_tbl ;");
        ArrayList info = g_DB.ExcuteQueryTable(query, true);
        if (info.Count > 0)
        {
            Hashtable data = (Hashtable)(info[0]);
            if (((string)(data["Tutorial"])).Equals("Y"))
            {
                return true;
            }

        }

        return false;
    }

    /// <summary>
    /// Marks the tutorial done on rowid 1 only if an agreement row exists; otherwise it just logs a
    /// warning.
    /// </summary>
    public virtual void SetTutorial()
    {
        string query = ("SELECT Tutorial FROM main.agreeinfo_tbl ;");
        ArrayList info = g_DB.ExcuteQueryTable(query, true);
        if (info.Count > 0)
        {
            query = string.Format("UPDATE main.agreeinfo_tbl SET Tutorial='Y' WHERE rowid=1 ;");
            g_DB.ExcuteQueryTable(query, false);
        }
        else
        {
            SMDebug.LogWarning("Tutorial Set Y ...... but No agree data...");
        }

    }

    /// <summary>
    /// Deletes every friends_tbl row, which resets the invite flags GetFriendsList merges in.
    /// </summary>
    public virtual void ClearInvite()
    {
        string query = ("DELETE FROM main.friends_tbl ;");
        g_DB.ExcuteQueryTable(query, false);
    }

    /// <summary>
    /// Overwrites carid 11's model stats and its upgrade rows for levels 1 to 7 with fixed values,
    /// sending all eight UPDATE statements as one query string.
    /// </summary>
    public virtual void UpgradeSoul()
    {
        string query = string.Format("UPDATE main.carmodel_tbl SET spSpeed='105', smArmor='1450', spArmor='1450' WHERE carid='11';");
        query += string.Format("UPDATE main.upgrade_tbl SET speed='110', handling='15', accel='8.5', armor='1460' WHERE carid='11' AND maxSpeedLevel='1';");
        query += string.Format("UPDATE main.upgrade_tbl SET speed='113', handling='17', accel='9', armor='1470' WHERE carid='11' AND maxSpeedLevel='2';");
        query += string.Format("UPDATE main.upgrade_tbl SET speed='116', handling='19', accel='9.5', armor='1480' WHERE carid='11' AND maxSpeedLevel='3';");
        query += string.Format("UPDATE main.upgrade_tbl SET speed='119', handling='21', accel='10', armor='1490' WHERE carid='11' AND maxSpeedLevel='4';");
        query += string.Format("UPDATE main.upgrade_tbl SET speed='122', handling='23', accel='10.5', armor='1500' WHERE carid='11' AND maxSpeedLevel='5';");
        query += string.Format("UPDATE main.upgrade_tbl SET speed='125', handling='25', accel='11', armor='1510' WHERE carid='11' AND maxSpeedLevel='6';");
        query += string.Format("UPDATE main.upgrade_tbl SET speed='128', handling='27', accel='11.5', armor='1520' WHERE carid='11' AND maxSpeedLevel='7';");
        g_DB.ExcuteQueryTable(query, false);
    }
}
