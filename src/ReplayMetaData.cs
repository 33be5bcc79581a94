/*
 * Holds one replay entry parsed from a JSON dictionary and formats its fields for display, looking
 * up vehicle, costume and theme labels in the shared info sets.
 */
using System;
using System.Collections.Generic;

public class ReplayMetaData
{
	public string id;
	public string dataURL;

	public string name;
	public float distance;
	public int rank = -1;

	private int themeID;
	private int vehicleID;
	private int driverID;
	private int costumeID;

	public void Parse( int r, Dictionary<string, object> scoreData )
	{
		rank = r;
		ParseMeta( scoreData );
	}

	public void ParseMeta( Dictionary<string, object> metaData )
	{
		// Each of these keys must exist, and a missing one throws; only "user" is optional.
		id = metaData["_id"] as string;
		dataURL = metaData["data"] as string;
		if ( metaData.ContainsKey("user") )
		{
			name = (metaData["user"] as Dictionary<string, object>)["name"] as string;
		}
		// The score is divided by 1000 and truncated to whole metres: 12345 gives 12, shown as
		// "12m".
		distance = (int)(Convert.ToInt32(metaData["score"]) / 1000f);

		themeID = Convert.ToInt32(metaData["theme"]);
		vehicleID = Convert.ToInt32(metaData["vehicle"]);
		driverID = Convert.ToInt32(metaData["driver"]);
		costumeID = Convert.ToInt32(metaData["costume"]);
	}

	public string GetName()
	{
		return name;
	}

	public string GetDistance()
	{
		return distance.ToString() + "m";
	}

	public string GetRank()
	{
		// Rank is zero-based and -1 means unranked: 0 displays "1." and -1 displays nothing.
		return rank < 0 ? string.Empty : ( rank + 1 ) + ".";
	}

	public string GetVehicle()
	{
		VehicleInfo vehicleInfo = VehicleInfoSet.instance.data[vehicleID];

		return( vehicleInfo.label );
	}

	public string GetCostume()
	{
		CostumeItemInfo costumeInfo = CostumeInfoSet.instance.data[costumeID];

		return( costumeInfo.label );
	}

	public int GetDriver()
	{
		return driverID;
	}

	public string GetTheme()
	{
		// Any id other than -1 must index the theme set.
		if ( themeID == -1 ) return "Random";

		BrakesThemeInfo themeInfo = ThemeInfoSet.instance.data[themeID] as BrakesThemeInfo;

		return( Translation.Get( themeInfo.themeUIname ) );
	}
}
