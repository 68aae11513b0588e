/*
 * Builds and restyles a car in a Unity scene from parts rows that it queries through kRacingDB. It
 * also drives the car's animated turning, its eye and mouth decoration timing, its driving stats
 * and a shield effect. SetParts is the entry point for parts: it gets the rows from GetPartsKeys,
 * which caches them per part id in m_KeyHash, then acts on the row's parts type. It either
 * instantiates prefabs through LoadParts, retextures the wheel rims, recolors body materials or
 * applies decals. Instances are tracked per part id in m_CurParts, and loaded prefabs go into the
 * static m_PartsPool, so Awake must run before any parts call because it creates these tables.
 * Update advances the decoration cycle set by CarDecoAni or SetFixedDeco and the turn started by
 * rotateAnim.
 */
using System.Collections;

[System.Serializable]
public class CarParts : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Parent of every instantiated part, and the subtree searched for CarBody-tagged objects when
    /// body color, synced color or decals are applied.
    /// </summary>
    public UnityEngine.GameObject m_Parts;
    ArrayList myPartsList = new ArrayList();
    private CarAbility orgAbility;
    private CarAbility addAbility;
    private CarAbility upAbility;
    private CarAbility myCarAbility;
    /// <summary>
    /// Optional objects whose CarDecorate components are fetched in Start and again in
    /// SetFixedDeco.
    /// </summary>
    public UnityEngine.GameObject m_CarDecoEye;
    public UnityEngine.GameObject m_CarDecoMouth;
    public UnityEngine.Texture2D m_BoosterDeco;
    public CarDecorate m_DecoEye = null;
    private CarDecorate m_DecoMouth = null;
    /// <summary>
    /// Filled from the root SharedData object in OnEnable, and looked up again in GetPartsKeys and
    /// SetAbility if it is still null.
    /// </summary>
    public kRacingDB m_Database;
    public UnityEngine.GameObject m_CurrentCar;
    public int m_cid;
    /// <summary>
    /// Expected as three space-separated floats, for example "0 0 1". It is used only for color
    /// parts whose name starts with USER, and any other field count leaves the row's color in
    /// place.
    /// </summary>
    public string m_CustomColor;
    /// <summary>
    /// Last body color applied, later copied onto the Pa_ materials of the other CarBody objects.
    /// </summary>
    public UnityEngine.Color m_CarColor;
    /// <summary>
    /// Caches PartsKeys by part id alone, so a cached entry is returned for any cid until
    /// ClearPartKeys removes it.
    /// </summary>
    Hashtable m_KeyHash;
    /// <summary>
    /// Maps cid plus prefab name to the loaded prefab. It is shared by all instances, but every
    /// Awake replaces it with a new empty table.
    /// </summary>
    [System.NonSerialized] public static Hashtable m_PartsPool;
    /// <summary>
    /// Part id to the GameObject array currently attached for it. Only body, head and rear parts
    /// are ever stored here.
    /// </summary>
    Hashtable m_CurParts;
    ArrayList m_CurPartsData;
    /// <summary>
    /// True only when Start found both decoration components. Update's decoration timing does
    /// nothing without it.
    /// </summary>
    bool hasDeco = false;
    /// <summary>
    /// Decoration index sent to the eye and mouth. It cycles 0 to 5 in animated mode.
    /// </summary>
    int idx = 0;
    float decoTime = 2;
    float deltaTime = 0;
    /// <summary>
    /// Fixed decoration chosen by SetFixedDeco. Zero means no fixed mode.
    /// </summary>
    int decoIdx = 0;
    int fixeddecoIdx = 0;
    float fixeddecoTime = 0.5f;
    /// <summary>
    /// When true, Update steps through decoration indices 0 to 5 instead of holding the fixed one.
    /// </summary>
    public bool CarDecoAni = false;
    public int xSpeed = 5;
    public float ySpeed = 2.5f;
    public float yMinLimit = -20;
    public float yMaxLimit = 80;
    public float orbitDamping = 4;
    /// <summary>
    /// Receive the yaw and pitch the car has when Start runs.
    /// </summary>
    float x;
    float y;
    SharedData m_SharedData;
    CarGameLogic m_CarLogic;
    /// <summary>
    /// Rim texture scale and offset that SetParts restores when a wheel part is turned off. They
    /// are taken from the scene in Start or from a row in SavePrevParts.
    /// </summary>
    UnityEngine.Vector2 m_PrevTScale;
    UnityEngine.Vector2 m_PrevTOffset;
    /// <summary>
    /// Keeps the rim capture in Start to a single pass, so values saved by SavePrevParts beforehand
    /// are still overwritten by it.
    /// </summary>
    bool m_InitPrev = false;
    UnityEngine.Vector3 targetEulerAngle;
    /// <summary>
    /// Yaw in degrees that Update turns toward while rotAnim is true.
    /// </summary>
    float targetAngle;
    bool rotAnim = false;
    float diff;
    bool rotating = false;
    /// <summary>
    /// Update declares its own local rotSpeed of 3, which hides this field there.
    /// </summary>
    int rotSpeed = 1;
    public virtual int GetCid() { return m_cid; }
    /// <summary>
    /// Creates the key cache, the pool and the current-parts table that SetParts, GetPartsKeys and
    /// LoadParts use.
    /// </summary>
    public virtual void Awake() {
        m_KeyHash = new Hashtable();
        m_PartsPool = new Hashtable();
        m_CurParts = new Hashtable();
    }

    // Use this for initialization
    public virtual void Start() {
        m_CarLogic = (CarGameLogic)GetComponent ( typeof ( CarGameLogic ) );
        if ( m_CarDecoEye != null )
            m_DecoEye = (CarDecorate)m_CarDecoEye.GetComponent ( typeof ( CarDecorate ) );
        if ( m_CarDecoMouth != null )
            m_DecoMouth = (CarDecorate) m_CarDecoMouth.GetComponent ( typeof ( CarDecorate ) );
        // Both components are needed, because Update always sends each decoration step to the eye
        // and the mouth together.
        if ( m_DecoEye != null && m_DecoMouth != null )
            hasDeco = true;
        UnityEngine.Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        if ( !m_InitPrev ) {
            // Finds Wheels under an object named Mesh. The rim is the first child of the first
            // child of each wheel. The fields are overwritten for every wheel, so the last wheel's
            // values remain.
            var wheels = UnityEngine.GameObject.Find ( "Mesh/Wheels" );
            foreach ( UnityEngine.Transform wheel in wheels.transform ) {
                var rimModel = wheel.transform.GetChild ( 0 ).transform.GetChild ( 0 ).gameObject;
                m_PrevTScale = rimModel.renderer.material.GetTextureScale ( "_MainTex" );
                m_PrevTOffset = rimModel.renderer.material.GetTextureOffset ( "_MainTex" );
                // A near-zero scale is treated as unset: both the saved value and the material are
                // set to (1,1), so a later revert does not collapse the rim texture.
                if ( m_PrevTScale.magnitude < 0.01f ) {
                    m_PrevTScale.x = 1.0f;
                    m_PrevTScale.y = 1.0f;
                    rimModel.renderer.material.SetTextureScale ( "_MainTex", m_PrevTScale );
                }
            }
            m_InitPrev = true;
        }
    }

    public virtual void OnEnable() {
        // Binds the database found on the root object named SharedData. If none is found, the
        // field keeps its previous value.
        UnityEngine.GameObject sharedData = UnityEngine.GameObject.Find ( "/SharedData" );
        if ( sharedData != null )
            m_Database = (kRacingDB) sharedData.GetComponent ( typeof ( kRacingDB ) );
    }

    /// <summary>
    /// Saves the previous.
    /// </summary>
    /// <param name="cid">Cid.</param>
    /// <param name="pid">Pid.</param>
    public virtual void SavePrevParts ( int cid, int pid ) {
        // Only wheel parts (type 1) record anything. The first row's sx, sy, px and py become the
        // rim values that a later deactivating SetParts restores. The casts unbox, so these
        // entries must hold boxed floats.
        PartsKeys partsKeys = GetPartsKeys ( cid, pid );
        int ptype = partsKeys.ptype;
        ArrayList data = null;
        Hashtable hash = null;
        switch ( ptype ) {
            case 1:     // Wheel
                data = partsKeys.res;
                hash = (Hashtable)data[0];
                m_PrevTScale = new UnityEngine.Vector2 ( (float)hash["sx"], (float)hash["sy"] );
                m_PrevTOffset = new UnityEngine.Vector2 ( (float)hash["px"], (float)hash["py"] );
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Applies (active true) or removes (active false) one part and returns the negation of
    /// changed. Example: the first SetParts(cid, 12, true) builds part 12 and returns false.
    /// Calling it again returns true at once with no work. SetParts(cid, 12, false) then destroys
    /// it and returns true. Turning off an untracked part returns false unless its type is 1
    /// (wheel) or 5, which hold no instances and so take the removal path anyway.
    /// </summary>
    public virtual bool SetParts ( int cid, int pid, bool active ) {
        m_cid = cid;
        int i;
        UnityEngine.GameObject obj = null;
        UnityEngine.Color color;
        UnityEngine.GameObject[] partObjects = (UnityEngine.GameObject[])m_CurParts[pid];
        bool changed = false;
        ArrayList arr = null;
        Hashtable hash = null;
        UnityEngine.GameObject mainCarGameObject = null;
        ArrayList findList = null;
        // May run a database query on first use of this pid. The rows it returns drive every case
        // below.
        PartsKeys partsKeys = GetPartsKeys ( cid, pid );
        int ptype = partsKeys.ptype;
        if ( active ) {
            if ( partObjects == null ) {
                changed = true;
            }
            else {
                return true;
            }
        }
        else if ( partObjects == null && ptype != 1 && ptype != 5 ) {
            return false;
        }
        else {
            changed = false;
        }
        switch ( ptype ) {
            case 1:     // Wheel
                // Activating wheel part 0 leaves the rims as they are.
                if ( changed && pid == 0 )
                    break;
                // 내가 가진 차량의 타이어와 타이어휠을 조합한 오신 방식
                UnityEngine.GameObject wheels = UnityEngine.GameObject.Find ( "Mesh/Wheels" );
                arr = partsKeys.res;
                hash = (Hashtable)arr[0];
                UnityEngine.Vector2 texture_scale = new UnityEngine.Vector2 ( (float)hash["sx"], (float)hash["sy"] );
                UnityEngine.Vector2 texture_offset = new UnityEngine.Vector2 ( (float)hash["px"], (float)hash["py"] );
                // On deactivation the row values are replaced by the saved rim values, which
                // reverts the rims to the scene or SavePrevParts state.
                if ( changed == false ) {
                    texture_scale = m_PrevTScale;
                    texture_offset = m_PrevTOffset;
                }
                foreach ( UnityEngine.Transform wheel in wheels.transform ) {
                    var rimModel = wheel.transform.GetChild ( 0 ).transform.GetChild ( 0 ).gameObject;
                    rimModel.renderer.material.SetTextureScale ( "_MainTex", texture_scale );
                    rimModel.renderer.material.SetTextureOffset ( "_MainTex", texture_offset );
                }
                break;

            case 2:     // Head
            case 0:     // Body
            case 3:     // Rear
                if ( changed ) {
                    arr = partsKeys.res;
                    // LoadParts returns one instance per row, in row order, so arr[i] describes
                    // partObjects[i].
                    partObjects = LoadParts ( partsKeys );
                    string syncColor = string.Empty;
                    for ( i = 0; i < partObjects.Length; ++i ) {
                        hash = (Hashtable)arr[i];
                        obj = partObjects[i];
                        obj.SetActiveRecursively ( true );
                        obj.transform.parent = m_Parts.transform;
                        // The row's rx..rz, sx..sz and px..pz columns give the instance's local
                        // rotation (as Euler angles), scale and position under m_Parts.
                        UnityEngine.Vector3 rot1 = new UnityEngine.Vector3 ( (float)hash["rx"], (float)hash["ry"], (float)hash["rz"] );
                        UnityEngine.Vector3 scale1 = new UnityEngine.Vector3 ( (float)hash["sx"], (float)hash["sy"], (float)hash["sz"] );
                        obj.transform.localPosition = new UnityEngine.Vector3 ( (float)hash["px"], (float)hash["py"], (float)hash["pz"] );
                        UnityEngine.Quaternion localRot = obj.transform.localRotation;
                        localRot.eulerAngles = rot1;
                        obj.transform.localRotation = localRot;
                        obj.transform.localScale = scale1;
                        // for CarBody color
                        syncColor = hash["syncColor"] as string;
                        if ( syncColor.Equals ( "T" ) ) {
                            obj.transform.gameObject.tag = "CarBody";
                        }
                        else if ( syncColor.Length > 0 ) {
                            string[] strColors = syncColor.Split ( ' ' );
                            if ( strColors.Length == 3 ) {
                                UnityEngine.Color tempColor = new UnityEngine.Color ( UnityScript.Lang.UnityBuiltins.parseFloat ( strColors[0] ), UnityScript.Lang.UnityBuiltins.parseFloat ( strColors[1] ), UnityScript.Lang.UnityBuiltins.parseFloat ( strColors[2] ) );
                                for ( int r = 0; r < ( obj.renderer.materials ).Length; r++ )
                                    obj.renderer.materials[r].SetColor ( "_Color", tempColor );
                            }
                        }
                    }
                    // The pid cannot already be present here, because an activating call for a
                    // tracked pid returned earlier.
                    m_CurParts.Add ( pid, partObjects );

                    // Only the last row's syncColor decides this step. The color of the first Body
                    // material on the first CarBody object found is copied onto the Pa_ materials
                    // of every later CarBody object, so new parts match the current paint.
                    if ( syncColor.Equals ( "T" ) ) {
                        findList = SMUtil.findChildArrayWithTag ( "CarBody", m_Parts );
                        mainCarGameObject = findList[0] as UnityEngine.GameObject;
                        for ( i = 0; i < mainCarGameObject.renderer.materials.Length; i++ ) {
                            if ( mainCarGameObject.renderer.materials[i].name.Contains ( "Body" ) ) {
                                m_CarColor = mainCarGameObject.renderer.materials[i].color;
                                break;
                            }
                        }
                        for ( i = 1; i < findList.Count; i++ ) {
                            mainCarGameObject = findList[i] as UnityEngine.GameObject;
                            for ( int j = 0; j < mainCarGameObject.renderer.materials.Length; j++ ) {
                                if ( mainCarGameObject.renderer.materials[j].name.Contains ( "Pa_" ) )
                                    mainCarGameObject.renderer.materials[j].SetColor ( "_Color", m_CarColor );
                            }
                        }
                    }
                }
                else {
                    // Destroys the instances and forgets the pid. The prefabs stay in m_PartsPool
                    // for reuse.
                    partObjects = (UnityEngine.GameObject[])m_CurParts[pid];
                    if ( partObjects != null ) {
                        for ( i = 0; i < partObjects.Length; ++i ) {
                            obj = partObjects[i];
                            UnityEngine.Object.Destroy ( obj );
                        }
                    }
                    m_CurParts.Remove ( pid );
                }
                break;

            case 4:     // Color
                if ( changed ) {
                    arr = partsKeys.res;
                    hash = (Hashtable)arr[0];
                    // The row's px, py and pz columns hold the red, green and blue values.
                    color = new UnityEngine.Color ( (float)hash["px"], (float)hash["py"], (float)hash["pz"] );
                    if ( ( hash["name"] as string ).StartsWith ( "USER" ) ) {
                        // 사용자 색상인 경우
                        string[] strColors = m_CustomColor.Split ( ' ' );
                        if ( strColors.Length == 3 ) {
                            UnityEngine.Color newCustomColor = new UnityEngine.Color ( UnityScript.Lang.UnityBuiltins.parseFloat ( strColors[0] ), UnityScript.Lang.UnityBuiltins.parseFloat ( strColors[1] ), UnityScript.Lang.UnityBuiltins.parseFloat ( strColors[2] ) );
                            if ( color.Equals ( newCustomColor ) == false ) {
                                // 이전 색상값과 다를때 DB에 업데이트
                                color = newCustomColor;
                                m_Database.UpdateUserColor2 ( pid, color );
                            }
                        }
                    }
                } else {
                    // Turning color off paints white through the same two material passes, and the
                    // break skips the shared pass below.
                    color = new UnityEngine.Color ( 1, 1, 1 );
                    UnityEngine.GameObject carbodymain;
                    carbodymain = SMUtil.findChildWithTag ( "CarBody", m_Parts );
                    for ( i = 0; i < carbodymain.renderer.materials.Length; i++ ) {
                        if ( carbodymain.renderer.materials[i].name.Contains ( "Body" ) )
                            carbodymain.renderer.materials[i].SetColor ( "_Color", color );
                    }
                    findList = SMUtil.findChildArrayWithTag ( "CarBody", m_Parts );
                    for ( i = 1; i < findList.Count; i++ ) {
                        carbodymain = findList[i] as UnityEngine.GameObject;
                        for ( int j = 0; j < carbodymain.renderer.materials.Length; j++ ) {
                            if ( carbodymain.renderer.materials[j].name.Contains ( "Pa_" ) )
                                carbodymain.renderer.materials[j].SetColor ( "_Color", color );
                        }
                    }
                    m_CarColor = color;
                    break;
                }
                // Body materials are set only on the first CarBody object found, and Pa_ materials
                // only on the CarBody objects after it.
                mainCarGameObject = SMUtil.findChildWithTag ( "CarBody", m_Parts );
                for ( i = 0; i < mainCarGameObject.renderer.materials.Length; i++ ) {
                    if ( mainCarGameObject.renderer.materials[i].name.Contains ( "Body" ) )
                        mainCarGameObject.renderer.materials[i].SetColor ( "_Color", color );
                }
                findList = SMUtil.findChildArrayWithTag ( "CarBody", m_Parts );
                for ( i = 1; i < findList.Count; i++ ) {
                    mainCarGameObject = findList[i] as UnityEngine.GameObject;
                    for ( int j = 0; j < mainCarGameObject.renderer.materials.Length; j++ ) {
                        if ( mainCarGameObject.renderer.materials[j].name.Contains ( "Pa_" ) )
                            mainCarGameObject.renderer.materials[j].SetColor ( "_Color", color );
                    }
                }
                m_CarColor = color;
                break;

            // Type 5 applies decals to the DecalRenderer on the CarBody object, which must exist.
            // setDecal is first called with an empty name and a null texture.
            case 5:
                if ( changed ) {
                    DecalRenderer decalRenderer = (DecalRenderer) SMUtil.findChildWithTag ( "CarBody", m_Parts ).GetComponent ( typeof ( DecalRenderer ) );
                    decalRenderer.setDecal ( string.Empty, null );
                    arr = partsKeys.res;
                    hash = (Hashtable)arr[0];
                    string decalInfos = m_Database.GetDecalStr ( (int)hash["partsno"] );
                    // The text between the first and second '!' is split on ',' into name:texture
                    // pairs. For example "x!front:star,side:flame" loads CarModel/decal/star and
                    // CarModel/decal/flame and passes them to setDecal as "front" and "side".
                    string[] decalInfo = decalInfos.Split ( '!' )[1].Split ( ',' );
                    for ( int j = 0; j < decalInfo.Length; j++ ) {
                        string[] decalNameStr = decalInfo[j].Split ( ':' );
                        UnityEngine.Texture decalTexture = UnityEngine.Resources.Load ( "CarModel/decal/" + decalNameStr[1] ) as UnityEngine.Texture;
                        decalRenderer.setDecal ( decalNameStr[0], decalTexture );
                    }
                }
                else {
                    DecalRenderer decalRenderer = (DecalRenderer) SMUtil.findChildWithTag ( "CarBody", m_Parts ).GetComponent ( typeof ( DecalRenderer ) );
                    decalRenderer.setDecal ( string.Empty, null );
                }
                break;

            default:
                break;
        }
        return !changed;
    }

    /// <summary>
    /// Loads the parts.
    /// </summary>
    /// <returns>The parts.</returns>
    /// <param name="partsKeys">Parts keys.</param>
    UnityEngine.GameObject[] LoadParts ( PartsKeys partsKeys ) {
        // Each call instantiates new copies, but each prefab is loaded from Resources under Parts/
        // only on a pool miss. Its key (cid plus name) then stays in the static pool until the
        // next Awake clears it.
        string[] keys = partsKeys.keys;
        string[] names = partsKeys.names;
        UnityEngine.GameObject[] loadObjs = new UnityEngine.GameObject[keys.Length];
        for ( int i = 0; i < keys.Length; i++ ) {
            UnityEngine.GameObject partsObj = (UnityEngine.GameObject) m_PartsPool[keys[i]];
            if ( partsObj == null ) {
                partsObj = UnityEngine.Resources.Load ( "Parts/" + names[i] ) as UnityEngine.GameObject;
                m_PartsPool.Add ( keys[i], partsObj );
            }

            loadObjs[i] = UnityEngine.Object.Instantiate ( partsObj ) as UnityEngine.GameObject;
        }
        return loadObjs;
    }

    /// <summary>
    /// Forces the next GetPartsKeys for this pid to query again, which is needed when the same pid
    /// must be resolved for a different car.
    /// </summary>
    public virtual void ClearPartKeys ( int pid ) {
        m_KeyHash.Remove ( pid );
    }

    /// <summary>
    /// Joins the part's general row with its detail rows for this car or for carid -1. The type
    /// comes from the first row, and zero rows give type 0 with empty arrays.
    /// </summary>
    private PartsKeys GetPartsKeys ( int cid, int pid ) {
        PartsKeys partsKeys = (PartsKeys) m_KeyHash[pid];
        if ( partsKeys == null ) {
            string selectedCarSQL = null;
            selectedCarSQL = "SELECT A.name, A.pathname, A.partstype, A.syncColor, B.* FROM main.parts_tbl as A, main.partsDetail_tbl as B WHERE ";
            selectedCarSQL = selectedCarSQL + "B.partsno = " + pid + " AND (B.carid = " + cid + " OR B.carid = -1) " + "AND A.partsno=B.partsno;";
            if ( null == m_Database ) {
                SMDebug.LogWarning ( "DB is null!======" );
                UnityEngine.GameObject sharedData = UnityEngine.GameObject.Find ( "/SharedData" );
                if ( sharedData != null )
                    m_Database = (kRacingDB) sharedData.GetComponent ( typeof ( kRacingDB ) );
            }
            ArrayList arr = m_Database.excuteQuery ( selectedCarSQL, true );
            Hashtable hash = null;
            int length = arr.Count;
            string[] keys = new string[length];
            string[] names = new string[length];
            int ptype = 0;
            for ( int j = 0; j < length; j++ ) {
                hash = (Hashtable)arr[j];
                if ( j == 0 ) ptype = (int)hash["partstype"];
                string addpath = (string)hash["path"];
                // A non-empty path column wins. Otherwise the name is pathname + "_0" + subno:
                // pathname "wing" with subno 2 gives "wing_02", and with cid 7 the key is
                // "7wing_02".
                if ( !string.IsNullOrEmpty ( addpath )
                    && UnityScript.Lang.Extensions.get_length ( addpath ) > 0 )
                    names[j] = addpath;
                else
                    names[j] = hash["pathname"] + "_0" + hash["subno"];
                keys[j] = cid + names[j];
            }
            partsKeys = new PartsKeys ();
            partsKeys.SetData ( pid, ptype, keys, names, arr );
            m_KeyHash.Add ( pid, partsKeys );
        }
        return partsKeys;
    }

    public virtual void Update() {
        // Animated mode: every decoTime seconds both decorations get the next index, wrapping from
        // 5 back to 0. Subtracting rather than zeroing carries any overshoot, so at decoTime 2, a
        // frame at 2.1 s leaves 0.1 s toward the next step.
        if ( CarDecoAni ) {
            deltaTime += UnityEngine.Time.deltaTime;
            if ( hasDeco && deltaTime > decoTime ) {
                deltaTime -= decoTime;
                m_DecoEye.SetCarDecoTime ( idx, decoTime );
                m_DecoMouth.SetCarDecoTime ( idx, decoTime );
                idx++;
                if ( idx > 5 )
                    idx = 0;
            }
        }
        else if ( decoIdx > 0 ) {
            deltaTime += UnityEngine.Time.deltaTime;
            if ( hasDeco ) {
                if ( idx == decoIdx ) {
                    if ( deltaTime > decoTime ) {
                        deltaTime -= fixeddecoTime;
                        idx = fixeddecoIdx;
                        m_DecoEye.SetCarDecoTime ( idx, fixeddecoTime );
                        m_DecoMouth.SetCarDecoTime ( idx, fixeddecoTime );
                    }
                }
                else {
                    if ( deltaTime > decoTime ) {
                        deltaTime -= decoTime;
                        idx = decoIdx;
                        m_DecoEye.SetCarDecoTime ( idx, decoTime );
                        m_DecoMouth.SetCarDecoTime ( idx, decoTime );
                    }
                }
            }
        }
        if ( rotAnim ) {
            const float rotSpeed = 3.0f;
            // Close to the target (within 10 degrees either way round the circle), the car steps
            // 0.5 degrees per frame. Farther away it eases in with LerpAngle.
            if ( UnityEngine.Mathf.Abs ( UnityEngine.Mathf.DeltaAngle ( targetAngle, this.transform.eulerAngles.y ) ) < 10 ) {
                // The signed shortest gap from the target to the current yaw. A positive gap means
                // the car has passed the target, so the step is negative.
                diff = UnityEngine.Mathf.DeltaAngle ( targetAngle, this.transform.eulerAngles.y );
                float incVal = 0.5f;
                if ( diff > 0 ) incVal *= -1;

                float value = this.transform.eulerAngles.y + incVal;
                UnityEngine.Vector3 vec = this.transform.eulerAngles;
                vec.y = value;
                this.transform.eulerAngles = vec;

                diff = UnityEngine.Mathf.DeltaAngle ( targetAngle, this.transform.eulerAngles.y );
                // Once the remaining gap falls under the threshold, the yaw snaps exactly to
                // targetAngle and the animation ends.
                if ( UnityEngine.Mathf.Abs ( diff ) < ( incVal + 0.1f ) ) {
                    value = targetAngle;
                    vec = this.transform.eulerAngles;
                    vec.y = value;
                    this.transform.eulerAngles = vec;
                    rotAnim = false;
                }
            }
            else {
                // Moves a fraction deltaTime * 3 of the remaining gap each frame. At 60 fps that
                // is 0.05, so a 90-degree gap shrinks by 4.5 degrees on the first frame.
                float angle = UnityEngine.Mathf.LerpAngle ( this.transform.eulerAngles.y, targetAngle, UnityEngine.Time.deltaTime * rotSpeed );
                UnityEngine.Vector3 vec = this.transform.eulerAngles;
                vec.y = angle;
                this.transform.eulerAngles = vec;
            }
        }
    }

    /// <summary>
    /// Only records the target. Update performs the turn over the following frames, and setAngle
    /// cancels it.
    /// </summary>
    public virtual void rotateAnim ( float angle ) {
        rotAnim = true;
        targetAngle = angle;
    }

    public virtual float getAngle () {
        return this.transform.eulerAngles.y;
    }

    /// <summary>
    /// Jumps straight to the yaw and stops any turn rotateAnim started.
    /// </summary>
    public virtual void setAngle ( float angle ) {
        UnityEngine.Vector3 vec = this.transform.eulerAngles;
        vec.y = angle;
        this.transform.eulerAngles = vec;
        rotAnim = false;
    }

    /// <summary>
    /// Turns the car at once by angle degrees around its own up axis. It does not stop a rotateAnim
    /// turn, so Update keeps steering toward targetAngle.
    /// </summary>
    public virtual void rotateCar ( float angle ) {
        rotating = true;
        UnityEngine.Quaternion oldQuat = this.transform.rotation;
        this.transform.Rotate ( 0, angle, 0 );
        UnityEngine.Quaternion newQuat = this.transform.rotation;
        rotating = false;
        this.transform.rotation = newQuat;
    }

    /// <summary>
    /// Resets the car.
    /// </summary>
    public virtual void ResetCar () {
        // Zeroes pitch and roll and sets the yaw to -90 degrees. Each axis is written through its
        // own Euler round trip, in that order.
        UnityEngine.Vector3 recVector = UnityEngine.Vector3.zero;
        float value = recVector.x;
        UnityEngine.Quaternion orgRot = this.transform.rotation;
        UnityEngine.Vector3 temp = orgRot.eulerAngles;
        temp.x = value;
        orgRot.eulerAngles = temp;
        this.transform.rotation = orgRot;

        value = -90f;
        orgRot = this.transform.rotation;
        temp = orgRot.eulerAngles;
        temp.y = value;
        orgRot.eulerAngles = temp;
        this.transform.rotation = orgRot;

        value = recVector.z;
        orgRot = this.transform.rotation;
        temp = orgRot.eulerAngles;
        temp.z = value;
        orgRot.eulerAngles = temp;
        this.transform.rotation = orgRot;
    }

    public virtual void SetAbility () {
        // Uses the Name entry of SharedData as the user id, with a speed ratio of 1.
        UnityEngine.GameObject sharedData = UnityEngine.GameObject.Find ( "/SharedData" );
        SharedData sharedObj = (SharedData) sharedData.GetComponent ( typeof ( SharedData ) );
        string id = (string) sharedObj.getData ( "Name" );
        SetAbility ( id, 1f );
    }

    public virtual void SetAbility ( string id ) {
        SetAbility ( id, 1f );
    }

    public virtual void SetAbility ( string id, float ratio ) {
        // A zero or negative ratio is treated as 1, so it can never zero or flip the top speed.
        if ( ratio <= 0 ) ratio = 1;
        SMDebug.Log ( string.Format ( "SetAbility id={0}, Speed ratio={1}", id, ratio.ToString () ) );
        if ( null == m_Database ) {
            UnityEngine.GameObject sharedData = UnityEngine.GameObject.Find ( "/SharedData" );
            SharedData sharedObj = (SharedData) sharedData.GetComponent ( typeof ( SharedData ) );
            SMDebug.LogWarning ( "DB is null!======" );
            if ( sharedData != null )
                m_Database = (kRacingDB) sharedData.GetComponent ( typeof ( kRacingDB ) );
        }
        int index = 0;
        string userID = id;
        // Without a user-info row for this id, no stats change.
        if ( m_Database.GetUserInfo ( userID ).Count > 0 ) {
            Hashtable userHash = (Hashtable)m_Database.GetUserInfo ( userID )[index];
            Hashtable ponyDefaultHash = (Hashtable)m_Database.GetDefaultCarInfo ( userID )[index];
            CarControl carControl = (CarControl)GetComponent ( typeof ( CarControl ) );

            // Each stat is the default value plus its add value, and it is written only when
            // positive, otherwise the component keeps its value. For example, speed 100 plus add
            // 20 at ratio 0.5 gives maxSpeed 60.
            float armor = (float)ponyDefaultHash["armor"];
            float addArmor = (float)ponyDefaultHash["add_armor"];
            float handling = (float)ponyDefaultHash["handling"];
            float addHandling = (float)ponyDefaultHash["add_handling"];
            float accel = (float)ponyDefaultHash["accel"];
            float addAccel = (float)ponyDefaultHash["add_accel"];
            float speed = (float)ponyDefaultHash["speed"];
            float addSpeed = (float)ponyDefaultHash["add_speed"];

            // mass(무게)
            if ( armor + addArmor > 0 )
                rigidbody.mass = armor + addArmor;
            // steerMax (핸들링)
            if ( handling + addHandling > 0 )
                carControl.steerMax = handling + addHandling;
            // motorPerformancePeak(가속_엔진)
            if ( accel + addAccel > 0 )
                carControl.motorPerformancePeak = accel + addAccel;
            // Records the peak that results, whether or not it was changed just above.
            carControl.orgMotorPerformancePeak = carControl.motorPerformancePeak;
            // 최고속도
            if ( ( speed + addSpeed ) * ratio > 0 )
                carControl.maxSpeed = ( speed + addSpeed ) * ratio;
        }

    }

    /// <summary>
    /// Sets the fixed index and step time that Update alternates with. Only index 3 also sets the
    /// alternate to index 5 for 0.5 s, and other indices keep the earlier alternate. The components
    /// are fetched if Start did not find both, but hasDeco is not set here.
    /// </summary>
    public virtual void SetFixedDeco ( int idx, float t ) {
        decoIdx = idx;
        decoTime = t;
        if ( idx == 3 ) {
            fixeddecoTime = 0.5f;
            fixeddecoIdx = 5;
        }
        if ( hasDeco == false ) {
            if ( m_CarDecoEye != null )
                m_DecoEye = (CarDecorate)m_CarDecoEye.GetComponent ( typeof ( CarDecorate ) );
            if ( m_CarDecoMouth != null )
                m_DecoMouth = (CarDecorate) m_CarDecoMouth.GetComponent ( typeof ( CarDecorate ) );
        }
        // The bool conversion of a Unity object is false for null or destroyed objects, so a
        // missing decoration is skipped.
        if ( (bool) m_DecoEye ) m_DecoEye.SetCarDecoTime ( decoIdx, decoTime );
        if ( (bool) m_DecoMouth ) m_DecoMouth.SetCarDecoTime ( decoIdx, decoTime );
    }

    public virtual void SetFixedDeco ( int idx ) {
        SetFixedDeco ( idx, 1.0f );
    }

    public virtual void SetShield ( bool enable ) {
        // Sets isRendered on every FrontEffectRenderer found in the car's hierarchy.
        UnityEngine.Component[] effectComponents = gameObject.GetComponentsInChildren ( typeof ( FrontEffectRenderer ) );
        if ( effectComponents != null ) {
            foreach ( UnityEngine.Component effectComponent in effectComponents ) {
                FrontEffectRenderer effect = (FrontEffectRenderer) effectComponent.GetComponent ( typeof ( FrontEffectRenderer ) );
                effect.isRendered = enable;
            }
        }
        else
            SMDebug.Log ( "frontEffectRenderer is null!!" );
    }
}
