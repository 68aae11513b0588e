using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Main of the "loading" scene: loads the selected stage and the player's car (SharedData
/// "selectedStage", "NickName", "CarModel", or "TrialModel" in a trial drive), keeps both under
/// "LoadedStage" / "LoadedCar" for the race and goes on to SharedData "nextScene". MLoadingMain does
/// the same for a mission, with AI cars.
/// </summary>
public class LoadingMain : MonoBehaviour
{
	public SharedData m_SharedData;
	public UILabel m_StageString;
	public UILabel m_StageShadowString;
	public GameObject m_Stage;
	public GameObject m_LoadedCar;			// "LoadedCar": each loaded car is parented here
	public ArrayList m_CarPositions = new ArrayList();

	public virtual void Start()
	{
		m_SharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		m_StageString.text = (string)m_SharedData.getData("selectedStage");
		m_StageShadowString.text = m_StageString.text;
		StartCoroutine("LoadStage", m_SharedData.getData("selectedStage"));
		StartCoroutine("NextLevel");
	}

	public virtual IEnumerator LoadStage(String stage)
	{
		GameObject oldLoadStage = GameObject.Find("OldLoadedStage");
		if(oldLoadStage != null) {
			Destroy(oldLoadStage);
			AsyncOperation async = Application.LoadLevelAdditiveAsync(stage);
			while(!async.isDone)
				yield return null;
		}
		m_Stage = GameObject.Find("LoadedStage");

		Transform positions = m_Stage.transform.FindChild("Position");
		for(int i = 0; i < positions.GetChildCount(); i++)
			if(positions.GetChild(i).name.Equals("Position_Start"))
				m_CarPositions.Add(positions.GetChild(i));

		Transform start = m_CarPositions[0] as Transform;
		object model = Equals(m_SharedData.getData("trialMode"), 1) ? m_SharedData.getData("TrialModel") : m_SharedData.getData("CarModel");
		StartCoroutine(LoadCar("user", (string)m_SharedData.getData("NickName"), (string)model, start.position, new Vector3(0, start.rotation.eulerAngles.y, 0)));
	}

	/// <summary>
	/// The car scene named partStr (the car model) holds a root of that name with a "Car" child.
	/// </summary>
	public virtual IEnumerator LoadCar(String userType, String userName, String partStr, Vector3 position, Vector3 rotation)
	{
		AsyncOperation async = Application.LoadLevelAdditiveAsync(partStr);
		while(!async.isDone)
			yield return null;

		GameObject car = GameObject.Find(partStr);
		GameObject carObj = car.transform.FindChild("Car").gameObject;
		carObj.transform.position = position;
		carObj.transform.rotation = Quaternion.Euler(rotation);
		car.name = userName;
		car.transform.parent = m_LoadedCar.transform;

		CarGameLogic carLogic = (CarGameLogic)carObj.GetComponent(typeof(CarGameLogic));
		carLogic.m_Type = CarGameLogic.userType_MyCar;
		carLogic.m_isMyCar = true;
		car.SetActiveRecursively(false);
	}

	public virtual IEnumerator NextLevel()
	{
		while(m_LoadedCar.transform.GetChildCount() < 1)
			yield return null;

		DontDestroyOnLoad(m_LoadedCar);
		DontDestroyOnLoad(m_Stage);
		Application.LoadLevel((string)m_SharedData.getData("nextScene"));
	}
}
