/*
 * Subscribes to Game's cast event in Start and restarts EnableObject by toggling it whenever a
 * cast's SpellID matches EnableOnSpell's.
 */
using UnityEngine;

public class SpellCastTrigger : MonoBehaviour {

	public Spell EnableOnSpell;
	public GameObject EnableObject;

	void Start () {
		Game.Instance.OnSpellCast += OnSpellCast;
	}

	void OnSpellCast(Spell SpellCast) {
		if(EnableObject && SpellCast && EnableOnSpell && SpellCast.SpellID == EnableOnSpell.SpellID) {
			EnableObject.SetActive(false);
			EnableObject.SetActive(true);
		}
	}
}
