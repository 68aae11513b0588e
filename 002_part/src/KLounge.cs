using UnityEngine;
using System.Collections;

/// <summary>
/// Header bar for the lounge screen. Positions are set as if one world unit is one pixel, with the
/// origin at the screen centre. They are worked out only once, in Start, so a later screen resize
/// moves nothing.
/// </summary>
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
    private float m_posXunit;
    private float m_posYunit;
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

    public virtual void Start()
    {
        Vector3 position = this.m_KLounge_txt.transform.position;
        this.halfHeight = ((float) Screen.height) * 0.5f;
        this.halfWidth = ((float) Screen.width) * 0.5f;
        // The name and grade columns both scale from halfHeight / 400. On a screen 800 pixels high
        // the unit is 1.
        this.m_posXunit = this.halfHeight / 400;
        this.m_posYunit = this.halfWidth / 640;
        position.x = -this.halfWidth + 131f - 1;
        position.y = this.halfHeight - 32f + 3;
        this.m_KLounge_txt.transform.position = position;
        // position still holds the text's z, so the badge takes the same depth as the title text.
        position.x = this.halfWidth - 115f;
        position.y = this.m_KLounge_txt.transform.position.y;
        this.m_KLounge_title_point_bg.transform.position = position;
        // The points text sits 5 below the badge's z, keeping the same layering against the badge.
        float z = position.z - 5;
        Vector3 pos = this.m_KpointObj.transform.position;
        pos.z = z;
        this.m_KpointObj.transform.position = pos;
        // Reload from the text, because position now holds the badge's x and y.
        position = this.m_KLounge_txt.transform.position;
        // This is the gap left between the text and the badge after 131 on the text side and 115
        // on the badge side. On a 1280 by 800 screen the text is at -510 and the badge at 525,
        // giving 1035 - 246 = 789.
        float num2 = ((this.m_KLounge_title_point_bg.transform.position.x - this.m_KLounge_txt.transform.position.x) - 131f) - 115f;
        Vector3 localScale = this.m_KLounge_title_bg.transform.localScale;
        localScale.x = num2;
        this.m_KLounge_title_bg.transform.localScale = localScale;
        // Centre the stretched background half its scale past text + 131. With the numbers above
        // that is -510 + 131 + 394.5 = 15.5, so it runs from -379 to 410 if one unit of scale is
        // one pixel wide. This reads the scale, so it must come after the scale is set.
        position.x = position.x + (131f + (this.m_KLounge_title_bg.transform.localScale.x * 0.5f));
        position.y = this.m_KLounge_txt.transform.position.y;
        this.m_KLounge_title_bg.transform.position = position;
        position.x = (-this.halfWidth + (this.m_posXunit * 370)) + 18f;
        float x = position.x;
        Vector3 vector4 = this.m_result_bar_name.transform.position;
        vector4.x = x;
        this.m_result_bar_name.transform.position = vector4;
        float y = this.m_KLounge_txt.transform.position.y;
        Vector3 vector5 = this.m_result_bar_name.transform.position;
        vector5.y = y;
        this.m_result_bar_name.transform.position = vector5;
        // All z offsets are taken from the title background. The name and bar background sit 5
        // below it, and the grade and bar sit 10 below.
        float num3 = this.m_KLounge_title_bg.transform.position.z - 5f;
        Vector3 vector6 = this.m_result_bar_name.transform.position;
        vector6.z = num3;
        this.m_result_bar_name.transform.position = vector6;
        // 0x26a is 618 units of m_posXunit. The bar below starts 82 further right, at + 100.
        position.x = (-this.halfWidth + (this.m_posXunit * 0x26a)) + 18f;
        float num7 = position.x;
        Vector3 vector7 = this.m_result_bar_grade.transform.position;
        vector7.x = num7;
        this.m_result_bar_grade.transform.position = vector7;
        float num8 = this.halfHeight - 18f;
        Vector3 vector8 = this.m_result_bar_grade.transform.position;
        vector8.y = num8;
        this.m_result_bar_grade.transform.position = vector8;
        float num4 = this.m_KLounge_title_bg.transform.position.z - 10f;
        Vector3 vector9 = this.m_result_bar_grade.transform.position;
        vector9.z = num4;
        this.m_result_bar_grade.transform.position = vector9;
        Vector3 vector10 = this.m_result_bar_grade.transform.localScale;
        SMDebug.Log(vector10.x.ToString());
        position.x = (-this.halfWidth + (this.m_posXunit * 0x26a)) + 100f;
        float num9 = position.x;
        Vector3 vector11 = this.m_result_infobox_expbar.transform.position;
        vector11.x = num9;
        this.m_result_infobox_expbar.transform.position = vector11;
        float num10 = position.x;
        Vector3 vector12 = this.m_result_infobox_expbar_bg.transform.position;
        vector12.x = num10;
        this.m_result_infobox_expbar_bg.transform.position = vector12;
        // This is halfHeight - 48, a row under the title row.
        float num11 = ((this.halfHeight - 64) + 11f) + 5f;
        Vector3 vector13 = this.m_result_infobox_expbar.transform.position;
        vector13.y = num11;
        this.m_result_infobox_expbar.transform.position = vector13;
        float num12 = ((this.halfHeight - 64) + 11f) + 5f;
        Vector3 vector14 = this.m_result_infobox_expbar_bg.transform.position;
        vector14.y = num12;
        this.m_result_infobox_expbar_bg.transform.position = vector14;
        float num5 = this.m_KLounge_title_bg.transform.position.z - 10f;
        Vector3 vector15 = this.m_result_infobox_expbar.transform.position;
        vector15.z = num5;
        this.m_result_infobox_expbar.transform.position = vector15;
        float num6 = this.m_KLounge_title_bg.transform.position.z - 5f;
        Vector3 vector16 = this.m_result_infobox_expbar_bg.transform.position;
        vector16.z = num6;
        this.m_result_infobox_expbar_bg.transform.position = vector16;
        Vector3 vector17 = this.m_result_infobox_expbar.transform.localScale;
        SMDebug.Log(vector17.x.ToString());
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// The ExText is looked up on every call. An object without one gives null, and SetText then
    /// throws. The shadow gets the same string so both stay matched.
    /// </summary>
    public virtual void SetUserName(string userName)
    {
        object obj2 = this.m_UserObj.transform.GetComponent(typeof(ExText));
        this.m_UserObjTxt = (ExText) obj2;
        object obj3 = this.m_UserObj_shadow.transform.GetComponent(typeof(ExText));
        this.m_UserObjTxt_shadow = (ExText) obj3;
        this.m_UserObjTxt.SetText(userName);
        this.m_UserObjTxt_shadow.SetText(userName);
    }

    public virtual void SetUserLevel(string levelStr)
    {
        object obj2 = this.m_LevelObj.transform.GetComponent(typeof(ExText));
        this.m_LevelObjTxt = (ExText) obj2;
        object obj3 = this.m_LevelObj_shadow.transform.GetComponent(typeof(ExText));
        this.m_LevelObjTxt_shadow = (ExText) obj3;
        this.m_LevelObjTxt.SetText(levelStr);
        this.m_LevelObjTxt_shadow.SetText(levelStr);
    }

    public virtual void SetKPoint(string kpointStr)
    {
        object obj2 = this.m_KpointObj.transform.GetComponent(typeof(ExText));
        this.m_KpointObjTxt = (ExText) obj2;
        object obj3 = this.m_KpointObj_shadow.transform.GetComponent(typeof(ExText));
        this.m_KpointObjTxt_shadow = (ExText) obj3;
        this.m_KpointObjTxt.SetText(kpointStr);
        this.m_KpointObjTxt_shadow.SetText(kpointStr);
    }

    /// <summary>
    /// The gift count has no shadow copy.
    /// </summary>
    public virtual void SetGiftNum(string GiftNum)
    {
        object obj2 = this.m_Giftnum.transform.GetComponent(typeof(ExText));
        this.m_GiftnumTxt = (ExText) obj2;
        this.m_GiftnumTxt.SetText(GiftNum);
    }

    public virtual void Main()
    {
    }
}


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
