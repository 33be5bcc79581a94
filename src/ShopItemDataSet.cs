using UnityEngine;

public class ShopItemDataSet : ScriptableObject {

	/// <summary>Distance tiers of the fb.distance.* products; at most 6.</summary>
	public float[] flyerMileTiers;

	static ShopItemDataSet loaded;

	public static ShopItemDataSet instance { get { return loaded ? loaded : (loaded = Resources.Load<ShopItemDataSet>("ShopItemDataSet")); } }
}
