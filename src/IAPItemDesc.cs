/*
 * Serializable record of an item's name, description and price, set by its constructor.
 */
using UnityEngine;


[System.Serializable]
public class IAPItemDesc
{
	public IAPItemDesc ( string Name, string Desc, float Price )
	{
		this.Name = Name;
		this.Desc = Desc;
		this.Price = Price;
	}
	public string Name;
	public string Desc;
	public float Price;
}
