using UnityEngine;

/// <summary>
/// The pause menu's option panel (PauseDialog.m_OptionDlg); no script calls into it.
/// </summary>
public class OptionDialog : MonoBehaviour
{
}
