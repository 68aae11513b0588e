/*
 * Roulette screen controller that looks up its start button, stop button and background by fixed
 * hierarchy paths in Start and logs a warning for each one it cannot find. RouletteStart sets the
 * started flag that Update checks. RouletteStop only logs.
 */
using System;
using UnityEngine;

[Serializable]
public class RouletteMain : MonoBehaviour
{
  private GameObject m_StopBtnGO;
  private GameObject m_StartBtnGO;
  private GameObject m_RouletteBgGO;
  private bool m_StartRoulette;

  public RouletteMain()
  {
  }

  public virtual void Start()
  {
    // The paths must match the scene hierarchy exactly, or the lookup returns null and the
    // warnings below fire.
    this.m_StartBtnGO = GameObject.Find("/UI Root_Roulette (2D)/Camera/Anchor/Roulette_Event/Offset - Roulette/Roulette/Btn_Strat");
    this.m_StopBtnGO = GameObject.Find("/UI Root_Roulette (2D)/Camera/Anchor/Roulette_Event/Offset - Roulette/Roulette/Btn_Stop");
    this.m_RouletteBgGO = GameObject.Find("/UI Root_Roulette (2D)/Camera/Anchor/Roulette_Event/Offset - Roulette/Roulette/Sprite (Roulette_bg)");
    if (null == this.m_StartBtnGO)
      SMDebug.LogWarning("Can't find Roulette Start button!");
    if (null == this.m_StopBtnGO)
      SMDebug.LogWarning("Can't find Roulette Stop button!");
    if (!(null == this.m_RouletteBgGO))
      return;
    SMDebug.LogWarning("Can't find Roulette Background!");
  }

  public virtual void Update()
  {
    // Update does nothing until RouletteStart has set the flag.
    if (!this.m_StartRoulette)
      return;
  }

  public virtual void RouletteStart()
  {
    SMDebug.Log("RouletteStart()!");
    this.m_StartRoulette = true;
  }

  public virtual void RouletteStop()
  {
    SMDebug.Log("RouletteStop()!");
  }

  public virtual void Main()
  {
  }
}
