/*
 * Data holder for a notification icon: its kind, its enemy or spell, and its sprite.
 */
using UnityEngine;

public class NewInfoButton : MonoBehaviour
{
    public NewInfoType          InfoType;
    public EnemyAI.EnemyType    EnemyType;
    public Spell                SpellType;

    public UISprite             SpriteIcon;
}
