/*
 * Decides whether to spawn a tutorial prefab, then deactivates itself in every case. Awake stops
 * if there is no prefab or the prefab's name is saved as complete. Start checks stars on the
 * previous level and the item conditions before instantiating.
 */
using UnityEngine;

public class TutorialMapLoader : MonoBehaviour
{
	public enum MapName
	{
		SnowForest, DarkForest
	}
	
	public GameObject TutorialPrefab;
	public int UnlockOnLevel;
	public bool MustHaveOneStar;
	public InventoryItem ItemMustBeUnlocked;
	public bool MustNotHaveItem;
	public MapName Chapter;
	
	private void Awake()
	{
		if(TutorialPrefab)
		{
			if(GameSave.Instance && GameSave.Instance.GetTutorialComplete(TutorialPrefab.gameObject.name.ToString())) // has tutorial already been completed, if so remove tutorial from starting
				gameObject.SetActive(false);
		}
		else
			gameObject.SetActive(false);
	}
	
	private void Start()
	{
		var Item = ItemMustBeUnlocked ? Game.Instance.GetInventoryItem(ItemMustBeUnlocked.UID) : null;
		
		var Stars = GameSave.Instance.GetNumStars(Chapter.ToString(), UnlockOnLevel - 1);
		// With MustHaveOneStar, Stars must be above 0; without it, Stars only has to be above -1,
		// so any count of zero or more passes.
		var StarsTest = Stars > (MustHaveOneStar ? 0 : -1);
		if(TutorialPrefab && StarsTest)
		{
			if(!Item || !Item.IsLocked()) // needed item has been unlocked
			{
				if(MustNotHaveItem)
				{
					// With MustNotHaveItem, an item must be set and hold 0 or fewer; with no
					// ItemMustBeUnlocked, nothing loads.
					if(Item && Item.ItemCount <= 0) // Item shouldn't already have been picked up
						LoadTutorial();
				}
				else
					LoadTutorial();
			}
		}
		
        gameObject.SetActive(false);
	}
	
	private void LoadTutorial() 
	{
		var Tutorial = (GameObject)Instantiate(TutorialPrefab);
		if(Tutorial && !Tutorial.activeSelf)
		{
			// Renaming removes Unity's "(Clone)" suffix so the name matches the one TutorialGroup
			// saves and checks; only an inactive instance is renamed and activated.
			Tutorial.name = TutorialPrefab.gameObject.name.ToString();
			Tutorial.SetActive(true);
		}
	}
}
