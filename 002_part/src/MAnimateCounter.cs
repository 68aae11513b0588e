/*
 * Runs a stepped scale animation that shows a mission image while it runs and hides it once the
 * last step ends. Each step lerps from the previous target scale to the original scale times that
 * step's factor. When it finishes, the object is turned to 180 degrees on Y and the manager is
 * told the animation ended.
 */
using UnityEngine;
using System.Collections;

public class MAnimateCounter : AnimateCounter {
	
	public GameObject m_MissionImg;	

	public override void Start() { base.Start(); } 

	public override	void CounterStart() {
    	base.CounterStart();
    	m_MissionImg.SetActiveRecursively(true);
    }

    public override IEnumerator Animate() {
		while(!m_Finish) {
			if(m_AnimateStep < m_StepTimes.Length )
			{
             	// m_Time gathers frame deltas, so m_Time / m_AnimateTime moves from 0 to 1 over
             	// the step's duration.
             	m_Time += Time.deltaTime;
				transform.localScale = Vector3.Lerp(m_SrcScale, m_DesScale, m_Time / m_AnimateTime);
	
				if(m_Time >= m_AnimateTime) {
					m_AnimateStep++;
					if(m_AnimateStep < m_StepScales.Length)
					{
						m_Time = 0;
						m_AnimateTime = m_StepTimes[m_AnimateStep];
						m_SrcScale = m_DesScale;
						m_DesScale = new Vector3(m_OrgScale.x * m_StepScales[m_AnimateStep], 
												  m_OrgScale.y * m_StepScales[m_AnimateStep], 1);
					}
					else
					{
           				m_Finish = true;
           				m_MissionImg.SetActiveRecursively(false);
					}
				}
			}
			// WaitForSeconds(0) yields the loop again about once per frame.
			yield return new WaitForSeconds(0); 
		}
		Quaternion localRot = transform.localRotation;
		Vector3 euler = localRot.eulerAngles;
		euler.y = 180;
		localRot.eulerAngles = euler;
		transform.localRotation = localRot;
		m_Manager.AnimationEnd(gameObject);
	}

}
