/*
 * Positions a results-screen name balloon over a car's on-screen position and plays the level-up
 * and retire effects for the player's own car. SetTarget places and configures the balloon, then
 * starts the StartAnim coroutine for the player's car. After a level-up, StartAnim may call
 * checkComment, which asks the server through SMwww whether the comment bonus was already paid.
 * isCommentCB handles the reply and may open the comment dialog. The static m_CommentDone flag,
 * shared by all balloons, stops the check from repeating once it is set.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ResultNameBallon : MonoBehaviour
{
  public Vector3 m_Target;
  public UILabel m_NickName;
  public UILabel m_NickNameShadow;
  /// <summary>
  /// Stored by SetTarget and passed to the camera by OnGalleryBtnClick.
  /// </summary>
  public int m_CarType;
  public GameObject m_GalleryBtn;
  public GameObject m_LevelUpAnim;
  public GameObject m_RetireAnim;
  public AudioClip m_LevelUpSound;
  public AudioClip m_RetireSound;
  /// <summary>
  /// Set through SetRetireAnim, which has to run before SetTarget for the retire effect to be
  /// placed and played.
  /// </summary>
  private bool isRetired;
  private GameObject m_CommentDlg;
  private GameObject m_CommentResultDlg;
  private bool m_NeedCommentDlg;
  [NonSerialized]
  public static bool m_CommentDone;
  public Camera m_MainCamera;

  public virtual void checkComment()
  {
    // Skipped once the bonus is settled and in online or Wi-Fi games; otherwise it attaches an
    // SMwww request that reports back to isCommentCB.
    if (ResultNameBallon.m_CommentDone || SMUtil.isONLINEGame() || SMUtil.isWIFIGame())
      return;
    ((SMwww) gameObject.AddComponent(typeof (SMwww))).isCommentBonus(gameObject, "isCommentCB");
  }

  public virtual void isCommentCB(string result)
  {
    // Keeps only the text before the first ':' and then before the first ';', so "0:x" and "0;x"
    // both give "0".
    string status = result.Split(":"[0])[0].Split(";"[0])[0];
    SMDebug.Log(("isCommentCB() : " + status));
    if (status.Equals("1"))
    {
      SMDebug.Log("comment bonus is already paied!");
      ResultNameBallon.m_CommentDone = true;
    }
    else if (status.Equals("0"))
    {
      SMDebug.Log("Let's get comment bonus!");
      PopupComment();
    }
    else
      SMDebug.LogError("Not defined error from isCommentCB()!");
  }

  /// <summary>
  /// Converts the world target to the balloon's local position, fills both labels, shows or hides
  /// the gallery button and resets the effect objects.
  /// </summary>
  public virtual void SetTarget(Vector3 target, string NickName, bool isMyCar, int carType, int rank, bool isLevelUp)
  {
    this.m_Target = target;
    this.m_NickName.text = NickName;
    this.m_NickNameShadow.text = NickName;
    if (isMyCar)
      this.m_NickName.color = new Color(1f, 0.7226f, 0.132f);
    Vector3 screenPoint = this.m_MainCamera.WorldToScreenPoint(this.m_Target);
    // Centres the screen point and scales it to an 800-unit-high layout, e.g. x 1440 on a
    // 1920x1080 screen gives 480, then 480*800/1080 ≈ 355.6.
    float centeredX = screenPoint.x - Screen.width * 0.5f;
    Vector3 localPosition1 = this.transform.localPosition;
    localPosition1.x = centeredX;
    this.transform.localPosition = localPosition1;
    float scaledX = this.transform.localPosition.x * 800f / Screen.height;
    Vector3 localPosition2 = this.transform.localPosition;
    localPosition2.x = scaledX;
    this.transform.localPosition = localPosition2;
    float centeredY = screenPoint.y - Screen.height * 0.5f;
    Vector3 localPosition3 = this.transform.localPosition;
    localPosition3.y = centeredY;
    this.transform.localPosition = localPosition3;
    float scaledY = this.transform.localPosition.y * 800f / Screen.height;
    Vector3 localPosition4 = this.transform.localPosition;
    localPosition4.y = scaledY;
    this.transform.localPosition = localPosition4;
    this.gameObject.SetActiveRecursively(true);
    if (this.m_GalleryBtn != null)
    {
      if (carType == -1)
      {
        this.m_GalleryBtn.SetActiveRecursively(false);
      }
      else
      {
        // Ranks 0 and 1 put the gallery button on the left (-100) and the rest on the right (100);
        // the retire effect mirrors this at ±90.
        int galleryX = rank == 0 || rank == 1 ? -100 : 100;
        Vector3 galleryPos = this.m_GalleryBtn.transform.localPosition;
        galleryPos.x = galleryX;
        this.m_GalleryBtn.transform.localPosition = galleryPos;
        this.m_CarType = carType;
      }
    }
    // Deactivates all children and then reactivates only the root, so the effect stays hidden
    // until it receives "Play".
    this.m_LevelUpAnim.SetActiveRecursively(false);
    this.m_LevelUpAnim.active = true;
    if (this.m_RetireAnim != null)
    {
      if (this.isRetired)
      {
        int retireX = rank == 0 || rank == 1 ? 90 : -90;
        Vector3 retirePos = this.m_RetireAnim.transform.localPosition;
        retirePos.x = retireX;
        this.m_RetireAnim.transform.localPosition = retirePos;
      }
      this.m_RetireAnim.SetActiveRecursively(false);
      this.m_RetireAnim.active = true;
    }
    if (!isMyCar)
      return;
    this.StartCoroutine(this.StartAnim(isLevelUp, this.isRetired));
  }

  /// <summary>
  /// Plays the AI and quiz unlock effects first, then the retire effect, then the level-up effect,
  /// using waitTime to space them out.
  /// </summary>
  public virtual IEnumerator StartAnim(bool isLevelUp, bool isRetired)
  {
    float waitTime = 0.5f;
    bool aiUp = false;
    bool quizUp = false;
    int levelInt = 0;
    GameObject shareObj = GameObject.Find("/SharedData");
    if (shareObj)
    {
      SharedData share = (SharedData) shareObj.GetComponent(typeof (SharedData));
      Hashtable userInfo = (Hashtable) share.getData("UserInfo");
      // The stored level is reduced by one, so a stored level of 11 gives levelInt 10, which
      // unlocks both AI and quiz.
      levelInt = Convert.ToInt32(userInfo["level"]);
      --levelInt;
    }
    GameObject eventBlock = null;
    if (isLevelUp)
    {
      if (levelInt % 10 == 0)
        aiUp = true;
      if (3 == levelInt || 6 == levelInt || 8 == levelInt || 10 == levelInt || 12 == levelInt || 14 == levelInt || 16 == levelInt || 18 == levelInt || (19 <= levelInt && levelInt <= 39))
        quizUp = true;
    }
    if (aiUp)
    {
      // A single EventBlock instance covers both unlock effects and is destroyed after them.
      if (eventBlock == null)
        eventBlock = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("EventBlock") as GameObject);
      yield return new WaitForSeconds(waitTime);
      GameObject aiAnim = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Offset - Levelup_AI") as GameObject);
      yield return new WaitForSeconds(2.5f);
      aiAnim.SetActiveRecursively(false);
      // Once one effect has waited, the next effect starts without the first 0.5 s delay.
      waitTime = 0.0f;
    }
    if (quizUp)
    {
      if (eventBlock == null)
        eventBlock = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("EventBlock") as GameObject);
      yield return new WaitForSeconds(waitTime);
      GameObject quizAnim = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Offset - Levelup_Quiz") as GameObject);
      yield return new WaitForSeconds(2.5f);
      quizAnim.SetActiveRecursively(false);
      waitTime = 0.0f;
    }
    if (eventBlock != null)
      UnityEngine.Object.Destroy(eventBlock);
    if (this.m_RetireAnim != null && isRetired)
    {
      yield return new WaitForSeconds(waitTime);
      SMUtil.PlayOneTime(this.gameObject, this.m_RetireSound, new Vector3(), 0.2f);
      this.m_RetireAnim.SendMessage("Play", true);
      // The level-up effect starts 2 s after the retire effect.
      waitTime = 2f;
    }
    if (this.m_LevelUpAnim != null && isLevelUp)
    {
      yield return new WaitForSeconds(waitTime);
      SMUtil.PlayOneTime(this.gameObject, this.m_LevelUpSound, new Vector3(), 0.2f);
      this.m_LevelUpAnim.SendMessage("Play", true);
      // The comment check runs when levelInt % 3 == 2, e.g. a stored level of 3 gives levelInt 2.
      if (2 == levelInt % 3 && !ResultNameBallon.m_CommentDone)
        this.checkComment();
    }
  }

  public virtual void SetRetireAnim(bool retired)
  {
    this.isRetired = retired;
  }

  public virtual void OnGalleryBtnClick()
  {
    this.m_MainCamera.SendMessage("OnGalleryBtnClick", this.m_CarType);
  }

  public virtual void PopupComment()
  {
    if (null == this.m_CommentDlg)
      this.m_CommentDlg = SMUtil.MakeDlg("CommentDlg");
    if (null == this.m_CommentDlg)
    {
      SMDebug.LogError("CommentDlg NOT exist!!");
    }
    else
    {
      this.m_CommentDlg.SetActiveRecursively(true);
    }
  }

  public virtual void PopupCommentResult()
  {
    // Marks the bonus as done before the result dialog is built, so it is not offered again even
    // if the dialog is missing.
    ResultNameBallon.m_CommentDone = true;
    if (null == this.m_CommentResultDlg)
      this.m_CommentResultDlg = SMUtil.MakeDlg("CommentResultDlg");
    if (null != this.m_CommentResultDlg)
      return;
    SMDebug.LogError("CommentDlgOK NOT exist!!");
  }

  public virtual void Main()
  {
  }
}
