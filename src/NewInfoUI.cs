/*
 * Shows clickable notification icons when items become unlocked or when callers report a new enemy
 * or spell. OnItemsLoaded collects every item that is locked, or is a journal with no count. A
 * never-ending coroutine rechecks those items one per frame, removing each that becomes available
 * and raising the notice for its type. Icons come from a pool: GetPooledInfo reuses a released
 * button or instantiates the prefab. Clicking an icon opens the matching menu or info panel and
 * returns the icon to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewInfoUI : MonoBehaviour
{
    public GameObject   InfoIconPrefab;
    public UIGrid       Grid;
    public GameObject       JournalPageObj;

    /// <summary>
    /// Gives each handed-out icon a distinct name and keeps rising across reuse.
    /// </summary>
    private int InfoID;

    /// <summary>
    /// Items still waiting to unlock; OnItemsLoaded rebuilds this list and CheckForUnlockedItems
    /// shrinks it.
    /// </summary>
    private List<InventoryItem>     LockedItems     = new List<InventoryItem>();
    /// <summary>
    /// GetPooledInfo moves buttons into the active list and ReleasePooledInfo moves them back to
    /// the pool.
    /// </summary>
    private List<NewInfoButton>     ActiveInfoList  = new List<NewInfoButton>();
    private List<NewInfoButton>     PooledInfoList  = new List<NewInfoButton>();

	// Use this for initialization
	void Start()
    {
        InfoID = 0;
        Game.Instance.OnItemsLoaded += OnItemsLoaded;
        // Called once directly so the list is filled before the coroutine starts, and again
        // whenever items reload.
        OnItemsLoaded();

        StartCoroutine( CheckForUnlockedItems() );
	}

    private void OnItemsLoaded()
    {
        // Check for equipment not in the loadout.
        LockedItems.Clear();
        foreach ( InventoryItem Item in Game.Instance.Items.Values )
        {
            if ( Item )
            {
                // A journal counts as locked while its count is zero or below, even if IsLocked is
                // false.
                if ( Item.IsLocked() || ( Item.Type == InventoryItem.ItemType.Journal && Item.ItemCount <= 0 ) )
                {
                    LockedItems.Add( Item );
                }
            }
        }
    }

    /// <summary>
    /// Checks one item per frame. A still-locked item advances Idx, while a removed one leaves Idx
    /// in place so the next item slides into that slot. With [A, B, C] where B unlocks, the frames
    /// check A, then B (removed and notified), then C at index 1.
    /// </summary>
    IEnumerator CheckForUnlockedItems()
    {
        while ( true )
        {
            // Wait one game frame.
            yield return null;

            int Idx = 0;
            while ( Idx < LockedItems.Count )
            {
                yield return null;
                // OnItemsLoaded can clear and refill the list while this coroutine waits, so the
                // index is rechecked after each frame.
                if ( Idx >= LockedItems.Count ) break;
                InventoryItem Item = LockedItems[Idx];
                if ( Item )
                {
                    if ( Item.IsLocked() || ( Item.Type == InventoryItem.ItemType.Journal && Item.ItemCount <= 0 ) )
                    {
                        Idx++;
                    }
                    else
                    {
                        LockedItems.RemoveAt( Idx );
                        switch ( Item.Type )
                        {
                            case InventoryItem.ItemType.Equipment:	NotifyNewEquip( Item ); break;
                            case InventoryItem.ItemType.Castle:		NotifyNewCastle( Item ); break;
                            case InventoryItem.ItemType.Journal:	NotifyNewJournal( Item ); break;
                            default:								NotifyNewItem( Item ); break;
                        }
                    }
                }
                else
                {
                    // Destroyed or null entries are dropped without a notice.
                    LockedItems.RemoveAt( Idx );
                }
            }
        }
    }

    /// <summary>
    /// Takes the oldest pooled button first, or instantiates the prefab and hooks its click once,
    /// so reused buttons are not subscribed again. Returns null when the pool is empty and no
    /// prefab is set.
    /// </summary>
    NewInfoButton GetPooledInfo()
    {
        NewInfoButton Info = null;
        if ( PooledInfoList.Count > 0 )
        {
            Info = PooledInfoList[0];
            PooledInfoList.RemoveAt( 0 );
        }

        if ( !Info && InfoIconPrefab )
        {
            GameObject NewObj = Instantiate( InfoIconPrefab ) as GameObject;
            Info = NewObj.GetComponent<NewInfoButton>();
            UIEventListener.Get( Info.gameObject ).onClick += OnInfoClick;
        }

        if ( Info )
        {
            ActiveInfoList.Add( Info );
            Info.gameObject.SetActive( true );
            Info.name = string.Format( "InfoButton{0}", InfoID++ );
            // Each button is parented under this object and reset to local origin and unit scale
            // before the caller sets its type and icon.
            Info.transform.parent = transform;
            Info.transform.localPosition = Vector3.zero;
            Info.transform.localScale = Vector3.one;
        }

        return Info;
    }

    void ReleasePooledInfo( NewInfoButton Info )
    {
        if ( Info )
        {
            ActiveInfoList.Remove( Info );
            Info.gameObject.SetActive( false );
            PooledInfoList.Add( Info );
        }
    }

    void OnInfoClick( GameObject GameObj )
    {
        // Clicks are ignored while a tutorial is running.
        if ( Game.Instance.CurrentTutorial == null )
        {
            NewInfoButton Info = ( GameObj ) ? GameObj.GetComponent<NewInfoButton>() : null;
            if ( Info )
            {
                switch ( Info.InfoType )
                {
                    case NewInfoType.Castle:	Game.Instance.Hud.OpenMenu( HudUI.MenuType.Inventory ); break;
                    case NewInfoType.Equip:		Game.Instance.Hud.OpenMenu( HudUI.MenuType.Inventory ); break;
                    case NewInfoType.Item:		Game.Instance.Hud.OpenMenu( HudUI.MenuType.Inventory ); break;
                    case NewInfoType.Enemy:		Game.Instance.Hud.ShowEnemyInfo( Info.EnemyType ); break;
                    case NewInfoType.Spell:		Game.Instance.Hud.ShowSpellInfo( Info.SpellType ); break;
                    case NewInfoType.Journal:	Game.Instance.Hud.OpenMenu( HudUI.MenuType.Spells ); break;
                }

                // The button is released whatever its type, and the grid is repositioned to close
                // the gap.
                ReleasePooledInfo( Info );
                Grid.Reposition();
            }
        }
    }

    /// <summary>
    /// True when any shown button has this type. Castle, equip and item notices check it so at most
    /// one of each is shown, while enemy and spell notices add a button on every call.
    /// </summary>
    bool InfoTypeActive( NewInfoType Type )
    {
        return ( ( ActiveInfoList.FindIndex( Iter => Iter && Iter.InfoType == Type ) != -1 ) ? true : false );
    }

    public void NotifyNewCastle( InventoryItem Item )
    {
        if ( InfoTypeActive( NewInfoType.Castle ) )   return;

        NewInfoButton Info = GetPooledInfo();
        if ( Info )
        {
            Info.InfoType = NewInfoType.Castle;
            if ( Info.SpriteIcon )
            {
                Info.SpriteIcon.spriteName = "NewCastleIcon";
                Info.SpriteIcon.MakePixelPerfect();
            }
            Grid.Reposition();
        }
    }

    public void NotifyNewEquip( InventoryItem Item )
    {
        if ( InfoTypeActive( NewInfoType.Equip ) )  return;

        NewInfoButton Info = GetPooledInfo();
        if ( Info )
        {
            Info.InfoType = NewInfoType.Equip;
            if ( Info.SpriteIcon )
            {
                Info.SpriteIcon.spriteName = "NewEquipIcon";
                Info.SpriteIcon.MakePixelPerfect();
            }
            Grid.Reposition();
        }
    }

    public void NotifyNewItem( InventoryItem Item )
    {
        if ( InfoTypeActive( NewInfoType.Item ) )   return;

        NewInfoButton Info = GetPooledInfo();
        if ( Info )
        {
            Info.InfoType = NewInfoType.Item;
            if ( Info.SpriteIcon )
            {
                Info.SpriteIcon.spriteName = "NewItemIcon";
                Info.SpriteIcon.MakePixelPerfect();
            }
            Grid.Reposition();
        }
    }

    /// <summary>
    /// Journal unlocks add no button. Instead, the info card with the matching UID, searched among
    /// inactive children too, has its description object turned on.
    /// </summary>
    public void NotifyNewJournal( InventoryItem Item )
    {
        if ( JournalPageObj && Item )
        {
            InfoCardUI[] ObjList = JournalPageObj.GetComponentsInChildren<InfoCardUI>( true );
            foreach ( InfoCardUI Obj in ObjList )
            {
                if ( Obj && Obj.InvItem && Obj.InvItem.UID == Item.UID )
                {
                    if ( Obj.DescObj != null )
                        Obj.DescObj.SetActive( true );
                    break;
                }
            }
        }
    }

    public void NotifyNewEnemy( EnemyAI.EnemyType Type )
    {
        NewInfoButton Info = GetPooledInfo();
        if ( Info )
        {
            Info.InfoType = NewInfoType.Enemy;
            Info.EnemyType = Type;
            if ( Info.SpriteIcon )
            {
                Info.SpriteIcon.spriteName = "NewEnemyIcon";
                Info.SpriteIcon.MakePixelPerfect();
            }
            Grid.Reposition();
        }
    }
    
    public void NotifyNewSpell( Spell NewSpell )
    {
        NewInfoButton Info = GetPooledInfo();
        if ( Info )
        {
            Info.InfoType = NewInfoType.Spell;
            Info.SpellType = NewSpell;
            if ( Info.SpriteIcon )
            {
                Info.SpriteIcon.spriteName = "NewSpellIcon";
                Info.SpriteIcon.MakePixelPerfect();
            }
            Grid.Reposition();
        }
    }
}
