using UnityEngine;
using System.Collections;
using MonsterBallModel;

/// <summary>
/// Screen script of the MapSelectMenu: the list of the levels held here; the centred one is the active level.
/// </summary>
public class MapSelectScreen : MonoBehaviour, IScrollListDispatcher
{
	public static MapSelectScreen Instance;

	public GameObject levelObjectsContainer;
	public GameObject levelObjectPrefab;

	public ScrollListController controller;

	public Transform topPosition;
	public Transform bottomPosition;

	Material[] originalMaterialsToFade;
	FadeMaterials fadeMaterials;

	int currentIndex;

	void Awake()
	{
		Instance = this;
		fadeMaterials = GetComponent(typeof(FadeMaterials)) as FadeMaterials;
		if (fadeMaterials!=null)
		{
			originalMaterialsToFade = fadeMaterials.materialsToFade;
		}
	}

	void BeforeLoad(GUIScreens from)
	{
		InstantiateLevelObjects();
	}

	void AfterUnload(GUIScreens to)
	{
		if (controller.objects!=null)
		{
			ClearObjects();
		}
	}

	void InstantiateLevelObjects()
	{
		if (controller.objects!=null)
		{
			ClearObjects();
		}

		IList levels = LevelManager.Instance.Levels;
		Material[] mats = new Material[fadeMaterials.materialsToFade.Length+levels.Count];
		GameObject[] objects = new GameObject[levels.Count];

		for (int i=0;i<levels.Count;i++)
		{
			LevelDescription description = LevelManager.Instance.GetDescription(i);
			objects[i] = Instantiate(levelObjectPrefab) as GameObject;
			objects[i].transform.parent = levelObjectsContainer.transform;

			LevelIcon icon = objects[i].GetComponent(typeof(LevelIcon)) as LevelIcon;

			icon.icon.renderer.material.mainTexture = MapIconGenerator.GenerateIconForMapFromXML(description.Name,levels[i] as string);
			if (description.GameMode==MonsterBallGame.Simple)
			{
				icon.levelType.mesh = icon.annihilationIcon;
			}
			else
			{
				icon.levelType.mesh = icon.captureBaseIcon;
			}
			icon.nameText.text = description.Name;

			TextWrapper.WrapText(icon.descriptionText,description.Description,2.65f);

			icon.rating.DisplayRating(description.Rating);

			(icon.deleteButton.GetComponent(typeof(DeleteButton)) as DeleteButton).levelName = description.Name;

			mats[i] = icon.icon.renderer.material;
		}

		fadeMaterials.materialsToFade.CopyTo(mats,levels.Count);
		fadeMaterials.materialsToFade = mats;

		controller.objects = objects;

		int selectedIndex = LevelManager.Instance.ActiveIndex;
		if (selectedIndex==-1)
		{
			selectedIndex = 0;
		}
		if (objects.Length>0)
		{
			SendMessage("InitScrollList",selectedIndex);
		}
	}

	void ClearObjects()
	{
		fadeMaterials.materialsToFade = originalMaterialsToFade;

		foreach (GameObject o in controller.objects)
		{
			Destroy(o);
		}
		controller.objects = null;
	}

	public void CurrentIndex(int index)
	{
		currentIndex = index;
		LevelManager.Instance.ActiveIndex = index;
	}

	public int GetCurrentIndex()
	{
		return currentIndex;
	}

	void DeleteButtonClicked(string levelName)
	{
		DeleteMapMenu.LevelName = levelName;
		GUIController.Instance.GoToScreen(GUIScreens.DeleteMapMenu);
	}
}
