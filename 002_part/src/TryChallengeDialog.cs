/*
 * Controls a confirm dialog with OK and Cancel buttons. Awake briefly activates the dialog so
 * GameObject.Find can locate the buttons, which it only does for active objects, and then hides it
 * again. OnBtnClick compares the clicked object with those cached buttons. On OK, it picks an
 * action based on which network connection objects exist and may tell the main camera to change
 * page. Cancel and the Escape key close the dialog.
 */
using UnityEngine;

[System.Serializable]
public class TryChallengeDialog : MonoBehaviour
{
    private GameObject m_TryChalOKBtn;
    private GameObject m_TryChalCancelBtn;
    private GameObject m_OldSelectedBtn;

    public void Awake()
    {
        // Must run before the Find calls; otherwise inactive buttons stay null and no click ever
        // matches them.
        show();
        m_TryChalOKBtn = GameObject.Find("TryOK");
        m_TryChalCancelBtn = GameObject.Find("TryCancel");
        hide();
    }

    public void Start()
    {

    }

    public bool isShow()
    {
        // Reports this object's own active flag, which show and hide set along with all children.
        return gameObject.active;
    }

    public void show()
    {
        if (gameObject)
            gameObject.SetActiveRecursively(true);
    }
    public void hide()
    {
        if (gameObject)
            gameObject.SetActiveRecursively(false);
    }

    public void Update()
    {
        //按下ESC
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            hide();
        }

    }

    public void OnBtnClick(GameObject btn)
    {
        //取得MainCamera
        GameObject mainCamera = GameObject.Find("Main Camera");
        // A missing camera is only logged; the later sends check for it and are skipped.
        if (mainCamera == null)
            SMDebug.Log("Cannot Find (Main Camera)");

        if (btn == m_TryChalOKBtn)
        {
            bool changePage = false;

            //已經是連線狀態
            if (GameObject.Find("/NetConnection/OnlineNetwork"))
            {
                SMDebug.Log("Already Challenge Mode! We don't need to redirect page!");
                changePage = false;
            }
            else if (GameObject.Find("/NetConnection/WifiNetwork"))
            {
                //離開區域網遊玩
                Network.RemoveRPCs(Network.player);
                Network.Disconnect();
                SMDebug.Log("Let's move to multiMain!");
                changePage = true;
            }
            else
            {
                //一個人試玩狀態
                PlayerPrefs.SetInt("PlayNumber", 0);
                changePage = true;
            }

            //決定是否要換頁
            if (changePage && mainCamera)
                mainCamera.SendMessage("goTryChallenge", SendMessageOptions.DontRequireReceiver);
        }
        //Cancel
        else if (btn == m_TryChalCancelBtn)
        {
            // Hidden before the camera is told about the cancel.
            hide();
            if (mainCamera)
                mainCamera.SendMessage("cancelTryChallenge", SendMessageOptions.DontRequireReceiver);
        }
    }
}
