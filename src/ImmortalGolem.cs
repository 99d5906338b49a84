/*
 * Shows a floating HUD name label over an EnemyAI. Its text and colour depend on whether the
 * player has the decoder item equipped and whether the enemy is still immortal. Start reads the
 * equip slot and picks the name with SetName, then retries ShowFloatingName each frame until the
 * label exists. Update tracks the enemy's screen position and removes the label once health
 * reaches zero. OnMortality, when decoded, makes the enemy mortal and relabels it.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(EnemyAI))]
public class ImmortalGolem : MonoBehaviour
{
	void Awake ()
    {
	
	}
	
	void Start ()
    {
        // Decoded only when the item in the decoder's equipment slot has the decoder's UID; this
        // is read once at Start and not rechecked.
        if(Game.Instance.GetEquipSlot(DecoderItemPrefab.EquipmentSlot) == DecoderItemPrefab.UID)
        {
            mDecoded = true;
        }
        mEnemy = GetComponent<EnemyAI>();
        SetName();

        StartCoroutine(EnsureFloatText());

        ShowFloatingName();
	}

    /// <summary>
    /// ShowFloatingName bails out while the spell manager is unavailable, so this retries every
    /// frame until a label instance exists.
    /// </summary>
    IEnumerator EnsureFloatText()
    {
        while (!mFloatText)
        {
            ShowFloatingName();
            if (mFloatText)
            {
                yield break;
            }

            yield return null;
        }
    }

	void Update ()
    {
        if (mEnemy.Health <= 0)
        {
            if(mFloatText)
            {
                RemoveFloatingName();
            }

        }
        else if (mFloatText)
        {
            // Reprojects the world position every frame so the label follows the enemy.
            mFloatText.transform.localPosition = Game.Instance.Hud.WorldToHudLocalPos(gameObject.transform.position);
        }
	}

    void SetName()
    {
        if (mDecoded)
        {
            if (mEnemy.Immortal)
            {
                mName = ImmortalText;
                mColor = ImmortalNameColor;
            }
            else
            {
                mName = MortalText;
                mColor = MortalNameColor;
            }
        }
        else
        {
            mName = WizardText;
            mColor = ScrambledNameColor;
        }
    }
    
    void OnMortality()
    {
        // Without the decoder the enemy stays immortal.
        if (!mDecoded) { return; }

        if (mEnemy.Immortal)
        {
            mEnemy.Immortal = false;
            SetName();

            UILabel floatlabel = mFloatText.GetComponentInChildren<UILabel>();
            if(!floatlabel) { return; }

            floatlabel.color = mColor;
            floatlabel.text = mName;
                
        }
    }

    void RemoveFloatingName()
    {
        mFloatText.gameObject.SetActive(false);
        GameObject.Destroy(mFloatText);
    }

    void ShowFloatingName()
    {
        //hack - need post spawning event to happen *after* spellmanager
        if (!Game.Instance.SpellMan) { return; }

        if (!mFloatText)
        {
            if (mDecoded)
            {
                // The decoded and scrambled cases use different label prefabs from the spell
                // manager.
                mFloatText = GameObject.Instantiate(Game.Instance.SpellMan.FloatingNameUI) as GameObject;
            }
            else
            {
                mFloatText = GameObject.Instantiate(Game.Instance.SpellMan.FloatingWizardTextUI) as GameObject;
            }
        }
        if (!mFloatText) { return; }

        mFloatText.SetActive(true);
        mFloatText.transform.parent = Game.Instance.SpellMan.transform;
        mFloatText.transform.localScale = Vector3.one;

        mFloatText.transform.localPosition = Game.Instance.Hud.WorldToHudLocalPos(gameObject.transform.position);

        UILabel floatlabel = mFloatText.GetComponentInChildren<UILabel>();
        if(!floatlabel) { return; }

        floatlabel.color = mColor;
        floatlabel.text = mName;
        TweenPosition[] tps = mFloatText.GetComponentsInChildren<TweenPosition>();
        foreach (TweenPosition tween in tps)
        {
            // Tween endpoints whose y is exactly 50 are moved to TextHeight; other values are left
            // alone.
            if (tween.from.y == 50f)
            {
                tween.from.y = TextHeight;
            }
            if (tween.to.y == 50f)
            {
                tween.to.y = TextHeight;
            }
        }
    }

    public InventoryItem DecoderItemPrefab;
    public string WizardText;
    public string ImmortalText;
    public string MortalText;
    public float TextHeight = 85f;
    public Color ScrambledNameColor;
    public Color ImmortalNameColor;
    public Color MortalNameColor;

    bool mDecoded = false;
    EnemyAI mEnemy;
    Color mColor;
    string mName;
    GameObject mFloatText;
}
