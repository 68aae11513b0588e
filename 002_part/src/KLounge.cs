using UnityEngine;
using System.Collections;

[System.SerializableAttribute()]
public class KLounge_Bar : MonoBehaviour
{
    public GameObject m_KLounge_title_bg;
    public GameObject m_KLounge_title_point_bg;
    public GameObject m_KLounge_txt;
    public GameObject m_result_bar_grade;
    public GameObject m_result_infobox_expbar;
    public GameObject m_result_infobox_expbar_bg;
    public GameObject m_result_bar_name;
    public GameObject m_result_coin_text;
    /// <summary>
    /// Per-unit scale factors computed in Start: m_posXunit is screen height divided by 800 and is
    /// the one used for X offsets, so those offsets grow with screen height rather than width.
    /// </summary>
    private float m_posXunit;
    private float m_posYunit;
    /// <summary>
    /// Half the screen size, so positions can be written relative to the centre: -halfWidth is the
    /// left edge and halfHeight the top edge.
    /// </summary>
    private float halfHeight;
    private float halfWidth;
    public GameObject m_UserObj;
    public GameObject m_UserObj_shadow;
    public GameObject m_LevelObj;
    public GameObject m_LevelObj_shadow;
    public GameObject m_KpointObj;
    public GameObject m_KpointObj_shadow;
    public GameObject m_Giftnum;
    private ExText m_UserObjTxt;
    private ExText m_UserObjTxt_shadow;
    private ExText m_LevelObjTxt;
    private ExText m_LevelObjTxt_shadow;
    private ExText m_KpointObjTxt;
    private ExText m_KpointObjTxt_shadow;
    private ExText m_GiftnumTxt;
    private Hashtable m_MyInfo;

    public KLounge_Bar()
    {
    }

    /// <summary>
    /// Order matters here: the point background must be placed before gapWidth is measured, and the
    /// title background's scale must be set before its centre is computed. Worked example for a
    /// 1280x800 screen: halfWidth 640, halfHeight 400, txt at (-510, 371), point_bg at x 525,
    /// gapWidth 1035-131-115 = 789, title_bg centre x -510+131+394.5 = 15.5.
    /// </summary>
    public virtual void Start()
    {
        Vector3 position = this.m_KLounge_txt.transform.position;
        this.halfHeight = ((float) Screen.height) * 0.5f;
        this.halfWidth = ((float) Screen.width) * 0.5f;
        this.m_posXunit = this.halfHeight / 400;
        this.m_posYunit = this.halfWidth / 640;
        // Anchors the label 130 units in from the left edge and 29 below the top.
        position.x = -this.halfWidth + 131f - 1;
        position.y = this.halfHeight - 32f + 3;
        this.m_KLounge_txt.transform.position = position;
        position.x = this.halfWidth - 115f;
        position.y = this.m_KLounge_txt.transform.position.y;
        this.m_KLounge_title_point_bg.transform.position = position;
        // position still carries the label's original z, so the point text is drawn 5 units nearer
        // the camera than its background.
        float z = position.z - 5;
        Vector3 pos = this.m_KpointObj.transform.position;
        pos.z = z;
        this.m_KpointObj.transform.position = pos;
        position = this.m_KLounge_txt.transform.position;
        // Stretches the middle background over the space between the label's 131-unit width and
        // the point box's 115-unit width.
        float gapWidth = ((this.m_KLounge_title_point_bg.transform.position.x - this.m_KLounge_txt.transform.position.x) - 131f) - 115f;
        Vector3 localScale = this.m_KLounge_title_bg.transform.localScale;
        localScale.x = gapWidth;
        this.m_KLounge_title_bg.transform.localScale = localScale;
        // Centres the stretched background by adding half its new scale to the label's right end;
        // its z stays equal to the label's z, and every later z is taken relative to it.
        position.x = position.x + (131f + (this.m_KLounge_title_bg.transform.localScale.x * 0.5f));
        position.y = this.m_KLounge_txt.transform.position.y;
        this.m_KLounge_title_bg.transform.position = position;
        // X offsets scale with m_posXunit, so with a 400-unit half height they equal plain units,
        // e.g. the name lands at -640+370+18 = -252.
        position.x = (-this.halfWidth + (this.m_posXunit * 370)) + 18f;
        Vector3 namePos = this.m_result_bar_name.transform.position;
        namePos.x = position.x;
        this.m_result_bar_name.transform.position = namePos;
        float y = this.m_KLounge_txt.transform.position.y;
        namePos = this.m_result_bar_name.transform.position;
        namePos.y = y;
        this.m_result_bar_name.transform.position = namePos;
        float nameZ = this.m_KLounge_title_bg.transform.position.z - 5f;
        namePos = this.m_result_bar_name.transform.position;
        namePos.z = nameZ;
        this.m_result_bar_name.transform.position = namePos;
        // The grade and exp bar share this offset; the bar sits a further 82 units right of the
        // grade.
        position.x = (-this.halfWidth + (this.m_posXunit * 0x26a)) + 18f;
        Vector3 gradePos = this.m_result_bar_grade.transform.position;
        gradePos.x = position.x;
        this.m_result_bar_grade.transform.position = gradePos;
        gradePos = this.m_result_bar_grade.transform.position;
        gradePos.y = this.halfHeight - 18f;
        this.m_result_bar_grade.transform.position = gradePos;
        // Grade and exp bar go 10 units in front of the title background, while the name and the
        // bar's background sit 5 in front, keeping each bar above its own background.
        float gradeZ = this.m_KLounge_title_bg.transform.position.z - 10f;
        gradePos = this.m_result_bar_grade.transform.position;
        gradePos.z = gradeZ;
        this.m_result_bar_grade.transform.position = gradePos;
        SMDebug.Log(this.m_result_bar_grade.transform.localScale.x.ToString());
        position.x = (-this.halfWidth + (this.m_posXunit * 0x26a)) + 100f;
        Vector3 barPos = this.m_result_infobox_expbar.transform.position;
        barPos.x = position.x;
        this.m_result_infobox_expbar.transform.position = barPos;
        Vector3 barBgPos = this.m_result_infobox_expbar_bg.transform.position;
        barBgPos.x = position.x;
        this.m_result_infobox_expbar_bg.transform.position = barBgPos;
        barPos = this.m_result_infobox_expbar.transform.position;
        // Both bar layers get the same y, 48 below the top edge, so only z separates them.
        barPos.y = ((this.halfHeight - 64) + 11f) + 5f;
        this.m_result_infobox_expbar.transform.position = barPos;
        barBgPos = this.m_result_infobox_expbar_bg.transform.position;
        barBgPos.y = ((this.halfHeight - 64) + 11f) + 5f;
        this.m_result_infobox_expbar_bg.transform.position = barBgPos;
        float barZ = this.m_KLounge_title_bg.transform.position.z - 10f;
        barPos = this.m_result_infobox_expbar.transform.position;
        barPos.z = barZ;
        this.m_result_infobox_expbar.transform.position = barPos;
        float barBgZ = this.m_KLounge_title_bg.transform.position.z - 5f;
        barBgPos = this.m_result_infobox_expbar_bg.transform.position;
        barBgPos.z = barBgZ;
        this.m_result_infobox_expbar_bg.transform.position = barBgPos;
        SMDebug.Log(this.m_result_infobox_expbar.transform.localScale.x.ToString());
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Each setter looks up its ExText components on every call, so it needs no prior caching and
    /// does not depend on Start having run. The same string goes to the label and its shadow copy
    /// to keep them matching.
    /// </summary>
    public virtual void SetUserName(string userName)
    {
        this.m_UserObjTxt = (ExText) this.m_UserObj.transform.GetComponent(typeof(ExText));
        this.m_UserObjTxt_shadow = (ExText) this.m_UserObj_shadow.transform.GetComponent(typeof(ExText));
        this.m_UserObjTxt.SetText(userName);
        this.m_UserObjTxt_shadow.SetText(userName);
    }

    public virtual void SetUserLevel(string levelStr)
    {
        this.m_LevelObjTxt = (ExText) this.m_LevelObj.transform.GetComponent(typeof(ExText));
        this.m_LevelObjTxt_shadow = (ExText) this.m_LevelObj_shadow.transform.GetComponent(typeof(ExText));
        this.m_LevelObjTxt.SetText(levelStr);
        this.m_LevelObjTxt_shadow.SetText(levelStr);
    }

    public virtual void SetKPoint(string kpointStr)
    {
        this.m_KpointObjTxt = (ExText) this.m_KpointObj.transform.GetComponent(typeof(ExText));
        this.m_KpointObjTxt_shadow = (ExText) this.m_KpointObj_shadow.transform.GetComponent(typeof(ExText));
        this.m_KpointObjTxt.SetText(kpointStr);
        this.m_KpointObjTxt_shadow.SetText(kpointStr);
    }

    /// <summary>
    /// The gift count has no shadow object, so only one label is updated.
    /// </summary>
    public virtual void SetGiftNum(string GiftNum)
    {
        this.m_GiftnumTxt = (ExText) this.m_Giftnum.transform.GetComponent(typeof(ExText));
        this.m_GiftnumTxt.SetText(GiftNum);
    }

    public virtual void Main()
    {
    }
}


/// <summary>
/// Carries only empty Unity hooks and a constructor, so attaching it adds no behaviour.
/// </summary>
[System.SerializableAttribute()]
public class KLounge_SubMainUI : MonoBehaviour
{
    public KLounge_SubMainUI()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Main()
    {
    }
}


/// <summary>
/// Like the main sub UI, every method here is empty.
/// </summary>
[System.SerializableAttribute()]
public class KLounge_SubPopupUI : MonoBehaviour
{
    public KLounge_SubPopupUI()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Main()
    {
    }
}
