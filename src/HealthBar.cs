/*
 * Drives a health bar with an optional shield bar, reading an enemy's values when one is set or
 * else Game's values when IsCastle is set. LifeTime counts down every frame; once it runs out a
 * castle bar is hidden, and an enemy bar is destroyed when the enemy is gone, dead or no longer
 * the selected target.
 */
using UnityEngine;


public class HealthBar : MonoBehaviour
{
	public UISprite HealthFill;
	public UISprite ShieldFill;
	public UISprite ShieldBG;

	public EnemyAI Enemy;

	public float LifeTime { get; set; }
	public bool IsCastle { get; set; }
	
	private void UpdateFill( float FillPct )
	{
		if ( HealthFill )
		{
		    HealthFill.fillAmount = FillPct;
			// Half or more is green, a quarter or more yellow, below that red; 0.3 shows yellow.
			if ( 0.5f <= FillPct )
			{
				HealthFill.color = Color.green;
			}
		    else if(0.25 <= FillPct )
			{
				HealthFill.color = Color.yellow;
			}
			else
			{
				HealthFill.color = Color.red;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( Enemy && Enemy.gameObject )
		{
			if ( 0 < Enemy.Shield )
			{
				ShieldFill.gameObject.SetActive( true );
				ShieldBG.gameObject.SetActive( true );
				ShieldFill.fillAmount = Enemy.ShieldPct;
			}
			else
			{
				ShieldFill.gameObject.SetActive( false );
				ShieldBG.gameObject.SetActive( false );
			}
			if (0 < Enemy.Health)
			{
				UpdateFill(Enemy.HealthPct);
			}
			else
			{
				UpdateFill(0);
			}
		}
		else if ( IsCastle )
		{
			if ( 0 < Game.Instance.Shield )
			{
				ShieldFill.gameObject.SetActive( true );
				ShieldBG.gameObject.SetActive( true );
				ShieldFill.fillAmount = Game.Instance.ShieldPct;
			}
			else
			{
				ShieldFill.gameObject.SetActive( false );
				ShieldBG.gameObject.SetActive( false );
			}
			UpdateFill( Game.Instance.HealthPct );
		}
		
		LifeTime -= Time.deltaTime;
		if ( 0.0f >= LifeTime )
		{
			if (IsCastle)
			{
				gameObject.SetActive(false);
			}
			else if ( !Enemy || 0.0f >= Enemy.Health || Game.Instance.SelectedTarget != Enemy.gameObject )
			{
				Destroy(gameObject);
			}
		}
	}
}
