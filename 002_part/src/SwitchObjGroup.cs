using UnityEngine;

/// <summary>
/// A group of track objects belonging to one colour of a TrapSwitch (m_RedGroup, m_BlueGroup); no
/// script calls into it.
/// </summary>
public class SwitchObjGroup : MonoBehaviour
{
}
