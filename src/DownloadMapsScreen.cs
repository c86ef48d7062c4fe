/*
 * Lists the levels offered by the update server that are not yet stored locally, lets the player
 * sort them, and downloads the chosen one. AfterLoad requests the level data. OnGetLevelsData then
 * drops local levels, sorts the descriptions and builds one scrolling icon per level.
 * DownloadButtonClicked requests the selected map, and OnGetMap stores it, refreshes the data and
 * plays a popup. LateUpdate rebuilds the list once the popup has faded after OK. The ready flag
 * blocks sorting and downloading while data is missing or a download is under way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DownloadMapsScreen : MonoBehaviour,IScrollListDispatcher
{

	public GameObject levelObjectsContainer;
	public GameObject levelObjectPrefab;
	
	public ScrollListController controller;
	public ScrollListUI scrollListUI;
	
	public GameObject downloadButton;
	public TextMesh infoText;
	public GameObject loadingIndicator;
	
	public MeshFilter sortName;
	public MeshFilter sortDate;
	public MeshFilter sortRating;
	
	public Transform topPosition;
	public Transform bottomPosition;
	
	public Mesh nameOff;
	public Mesh dateOff;
	public Mesh ratingOff;
	
	public Mesh nameOn;
	public Mesh dateOn;
	public Mesh ratingOn;
	
	public GameObject okButton;
	public GameObject popupPanel;
	public GameObject popupText;	
	int popupAnimating = 0; // 0 = stopped;1 = animate in; 2 = animate out
	/// <summary>
	/// Progress of the current popup animation, reset to 0 at each start; the pop-in ends at 2 and
	/// the fade-out ends once it passes 1.
	/// </summary>
	float popupAnimationTime = 0;
	
	/// <summary>
	/// The fade component's own material list, captured in Awake and restored by ClearObjects so
	/// icon materials from earlier builds don't pile up.
	/// </summary>
	Material[] originalMaterialsToFade;
	FadeMaterials fadeMaterials;
	
	MonsterBallModel.LevelDescription[] descriptions;
	
	Hashtable levels;
	Hashtable icons;
	
	MonsterBallModel.LevelDescription currentDescription;
	int currentIndex;
	
	bool ready = false;
	
	/// <summary>
	/// Static, so the sort order and the selected level carry over to later visits of this screen.
	/// </summary>
	static LevelManager.SortedBy sortedBy = LevelManager.SortedBy.Name;
	static string selectedLevel = "";
	
	void Awake()
	{
		fadeMaterials = GetComponent(typeof(FadeMaterials)) as FadeMaterials;
		if (fadeMaterials!=null)
		{
			originalMaterialsToFade = fadeMaterials.materialsToFade;
		}
	}
	
	void LateUpdate()
	{
		if (GUIController.Instance.CurrentScreen!=GUIScreens.DownloadMapsMenu) return;
		if (popupAnimating==0) return;
		if (popupAnimating==1) {
			// At 2.4 units per second the 2-unit pop-in lasts about 0.83 s; the width curve is fed
			// the time minus 0.5, so the width trails the height.
			popupAnimationTime+=Time.deltaTime*2.4f;
			float y = Tween.easeOutElastic(.2f,1.2f,popupAnimationTime);
			float x = Tween.easeOutElastic(.2f,1.2f,popupAnimationTime-.5f);
			popupPanel.transform.localScale = new Vector3(x,y,1);
			if (popupAnimationTime>=2) popupAnimating = 0;
		} else if (popupAnimating==2) {
			// At 2 units per second the alpha falls from 1 to 0 in about 0.5 s.
			popupAnimationTime+=Time.deltaTime*2f;
			float a = Mathf.Lerp(1,0,popupAnimationTime);
			Color c = new Color(popupPanel.renderer.material.color.r,popupPanel.renderer.material.color.g,popupPanel.renderer.material.color.b,a);
			okButton.renderer.material.color = c;
			popupPanel.renderer.material.color = c;
			popupText.renderer.material.color = c;
			if (popupAnimationTime>1) {
				popupAnimating = 0;
				// Once faded, the panel is hidden and its colors made opaque again so the next
				// popup starts visible; the list is then rebuilt from the descriptions that
				// OnGetMap refreshed.
				popupPanel.SetActiveRecursively(false);
				c = new Color(popupPanel.renderer.material.color.r,popupPanel.renderer.material.color.g,popupPanel.renderer.material.color.b,1);
				okButton.renderer.material.color = c;
				popupPanel.renderer.material.color = c;
				popupText.renderer.material.color = Color.white;
				ShowList();
				Resort();
				InstantiateLevelObjects();
				// The downloaded level may have been the last one offered.
				if (descriptions.Length==0)
				{
					HideList();
					infoText.text = "No levels left";
				}	
				ready = true;
			}
		}
	}
	
	void BeforeLoad(GUIScreens from)
	{
	
	}
	
	void AfterLoad(GUIScreens from)
	{
		// The response goes to OnGetLevelsData and any error to OnError.
		NetworkManager.Instance.AddMethodHandler("GetLevelsData",new ResponseDelegate(OnGetLevelsData));
		NetworkManager.Instance.AddErrorHandler(new ErrorDelegate(OnError));
		NetworkManager.Instance.Call("UpdatesRoom","Updates.GetLevelsData",new Hashtable());		
	}
	
	void AfterUnload(GUIScreens to)
	{
		// objects stays null until the list has been built once.
		if (controller.objects!=null)
		{
			ClearObjects();
		}
		loadingIndicator.SetActiveRecursively(false);
	}
	
	void OnGetLevelsData(SmartFoxClientAPI.Data.SFSObject data)
	{
		ShowList();
		Hashtable h = NetworkedCombatEngine.RemoteMapper.MapObject(data);
		SmartFoxClientAPI.Data.SFSObject levelsBunch = h["levels"] as SmartFoxClientAPI.Data.SFSObject;
		// Levels already stored locally are removed, so only downloadable ones remain.
		levels = LevelManager.Instance.RemoveLocalLevels(NetworkedCombatEngine.RemoteMapper.MapObject(levelsBunch));
		ReloadData();
		Resort();
		InstantiateLevelObjects();
		infoText.text = "";
		loadingIndicator.SetActiveRecursively(false);
		downloadButton.renderer.enabled = true;
		if (descriptions.Length==0)
		{
			HideList();
			infoText.text = "No levels left";
		}
		ready = true;
	}
	
	void ReloadData()
	{
		descriptions = LevelManager.Instance.LoadLevelDescriptions(levels);
		icons = LevelManager.Instance.LoadLevelIcons(levels);
	}
	
	void OnError(string msg)
	{
		// Clearing ready blocks sorting and downloading until the data arrives.
		ready = false;
		infoText.text = "Connection error";
		loadingIndicator.SetActiveRecursively(false);
	}
	
	void InstantiateLevelObjects()
	{
		// With no levels there is nothing to build; the callers hide the list and show "No levels
		// left".
		if (descriptions.Length==0) return;
		
		if (controller.objects!=null)
		{
			ClearObjects();
		}
		
		// Icon materials fill the front slots and the fade component's base list follows. For
		// example, 5 levels and 3 base materials give 8 entries: icons at 0–4 and base materials
		// at 5–7.
		Material[] mats = new Material[fadeMaterials.materialsToFade.Length+descriptions.Length];
		GameObject[] objects = new GameObject[descriptions.Length];
		int i = 0;
		
		foreach (MonsterBallModel.LevelDescription description in descriptions)
		{
			objects[i] = Instantiate(levelObjectPrefab) as GameObject;
			objects[i].transform.parent = levelObjectsContainer.transform;
			
			LevelIcon icon = objects[i].GetComponent(typeof(LevelIcon)) as LevelIcon;
			
			icon.icon.renderer.material.mainTexture = MapIconGenerator.GenerateIconForMapFromData(description.Name,(string)icons[description.Name]);
			// Only the Simple mode gets the annihilation icon; every other mode shows the
			// capture-base icon.
			if (description.GameMode==MonsterBallModel.MonsterBallGame.Simple)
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
			
			mats[i] = icon.icon.renderer.material;
			
			i++;
		}
		
		fadeMaterials.materialsToFade.CopyTo(mats,descriptions.Length);
		fadeMaterials.materialsToFade = mats;
		
		controller.objects = objects;
		
		// Restores the previous selection by name. If that level is no longer listed, for instance
		// just after it was downloaded, the middle entry is used: 5 objects give index 2.
		int selectedIndex = GetLevelIndex(selectedLevel);
		if (selectedIndex==-1)
		{
			selectedIndex = objects.Length/2;
		}
		else
		{
			selectedIndex = GetLevelIndex(selectedLevel);
		}
		// InitScrollList goes by SendMessage to the components on this same GameObject.
		SendMessage("InitScrollList",selectedIndex);
	}
	
	/// <summary>
	/// Linear search of the currently sorted descriptions; returns -1 when the name is absent.
	/// </summary>
	int GetLevelIndex(string name)
	{
		for (int i=0;i<descriptions.Length;i++)
		{
			MonsterBallModel.LevelDescription description = descriptions[i];
			if (description.Name==name)
			{
				return i;
			}
		}
		return -1;
	}
	
	void ClearObjects()
	{
		fadeMaterials.materialsToFade = originalMaterialsToFade;
		
		foreach (GameObject o in controller.objects)
		{
			Destroy(o);
		}
	}
	
	/// <summary>
	/// index refers to descriptions in their current sort order; the name is kept statically so the
	/// selection survives rebuilds and re-sorts.
	/// </summary>
	public void CurrentIndex(int index)
	{
		MonsterBallModel.LevelDescription description = descriptions[index];
		selectedLevel = description.Name;
		currentIndex = index;
		currentDescription = description;
	}
	
	public void DownloadButtonClicked()
	{
		if (!ready) return;
		if (descriptions.Length==0) return;
		// A level that is already stored locally is not requested again.
		if (LevelManager.Instance.HasLevel(currentDescription.Name)) return;
		
		HideList();
		infoText.text = "Downloading...";
		loadingIndicator.SetActiveRecursively(true);
		ready = false;
		downloadButton.renderer.enabled = false;
		
		NetworkManager.Instance.AddMethodHandler("GetMap",new ResponseDelegate(OnGetMap));
		
		Debug.Log("Downloading level "+currentDescription.Name);
		
		Hashtable p = new Hashtable();
		p["name"] = currentDescription.Name;
		NetworkManager.Instance.Call("UpdatesRoom","Updates.GetMap",p);
	}
	
	void OnGetMap(SmartFoxClientAPI.Data.SFSObject data) {
		Hashtable h = NetworkedCombatEngine.RemoteMapper.MapObject(data);
		SmartFoxClientAPI.Data.SFSObject levelsBunch = h["levels"] as SmartFoxClientAPI.Data.SFSObject;
		Hashtable levels = NetworkedCombatEngine.RemoteMapper.MapObject(levelsBunch);
		
		LevelManager.Instance.AddLevels(levels);
		// Filtering again drops the map that was just added. The visible list is rebuilt only
		// after the popup fades.
		this.levels = LevelManager.Instance.RemoveLocalLevels(this.levels);
		ReloadData();
		downloadButton.renderer.enabled = true;
		loadingIndicator.SetActiveRecursively(false);
		
		// ready stays false until the fade-out finishes in LateUpdate, so sorting and downloading
		// stay blocked during the popup.
		popupPanel.SetActiveRecursively(true);
		popupAnimating = 1;
		popupAnimationTime = 0;
		infoText.text = "";
	}
	
	public void OkButtonClicked()
	{
		// Starts the fade-out phase handled in LateUpdate.
		popupAnimating = 2;
		popupAnimationTime = 0;
		infoText.text = "";
	}
	
	void HideList()
	{
		scrollListUI.DisableInput();
		levelObjectsContainer.SetActiveRecursively(false);
	}
	
	void ShowList()
	{
		levelObjectsContainer.SetActiveRecursively(true);
		scrollListUI.EnableInput();
	}
	
	/// <summary>
	/// Every button is first set to its off mesh, then only the active sort order is switched on.
	/// </summary>
	void UpdateSortButtons()
	{
		sortName.mesh = nameOff;
		sortDate.mesh = dateOff;
		sortRating.mesh = ratingOff;
		switch(sortedBy)
		{
			case LevelManager.SortedBy.Name:
				sortName.mesh = nameOn;
				break;
			case LevelManager.SortedBy.Date:
				sortDate.mesh = dateOn;
				break;
			case LevelManager.SortedBy.Rating:
				sortRating.mesh = ratingOn;
				break;
		}
	}
	
	/// <summary>
	/// Applies the stored sort order to freshly loaded descriptions, since that order carries over
	/// from earlier visits.
	/// </summary>
	void Resort()
	{
		switch(sortedBy)
		{
			case LevelManager.SortedBy.Name:
				LevelManager.Instance.SortDescriptionsByName(descriptions);
				break;
			case LevelManager.SortedBy.Date:
				LevelManager.Instance.SortDescriptionsByDate(descriptions);
				break;
			case LevelManager.SortedBy.Rating:
				LevelManager.Instance.SortDescriptionsByRating(descriptions);
				break;
		}
		UpdateSortButtons();
	}
	
	/// <summary>
	/// Sorts descriptions in place. An unknown field, or the order already in use, leaves the order
	/// unchanged, yet the buttons and level objects are still rebuilt.
	/// </summary>
	public void SortBy(string field)
	{
		if (!ready) return;
		if (field=="name")
		{
			if (sortedBy!=LevelManager.SortedBy.Name)
			{
				sortedBy = LevelManager.SortedBy.Name;
				LevelManager.Instance.SortDescriptionsByName(descriptions);
			}
		}
		else if (field=="rating")
		{
			if (sortedBy!=LevelManager.SortedBy.Rating)
			{
				sortedBy = LevelManager.SortedBy.Rating;
				LevelManager.Instance.SortDescriptionsByRating(descriptions);
			}
		}
		else if (field=="date")
		{
			if (sortedBy!=LevelManager.SortedBy.Date)
			{
				sortedBy = LevelManager.SortedBy.Date;
				LevelManager.Instance.SortDescriptionsByDate(descriptions);
			}
		}
		UpdateSortButtons();
		InstantiateLevelObjects();
	}

}
