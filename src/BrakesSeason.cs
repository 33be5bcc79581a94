/*
 * Defines a season as an editor-created asset whose inspector fields drive theme selection, a
 * tap-to-open notification and the start and end dates. BuildSeason must run first: it derives the
 * notification id and flag, parses the dates, resolves the linked theme and hands four callbacks
 * to a SeasonsBase.Season. Setup and teardown add and remove the notification. Start and end
 * switch the theme preference, handle the Christmas costume and vehicle, and save once game data
 * has loaded.
 */
using System;
using System.Globalization;
using UnityEngine;

[CreateAssetMenu( fileName = "NewSeasonFile" )]
public class BrakesSeason : SeasonsObjectBase
{
	[Tooltip( "Unique name for the season" )]
	public string identifier = string.Empty;

	[Header( "Theme" )]

	[Tooltip( "The id for the linked theme in the theme list. Empty Means none" )]
	public string locationForSeasonId = string.Empty;

	[Tooltip( "The id for the theme to override. Empty Means none" )]
	public string locationToOverrideId = string.Empty;

	[Tooltip( "Should we set our theme as the default theme?" )]
	public bool setThemeAsDefault = true;

	[Header( "Notification" )]

	[Tooltip( "Prefix with \"t9n:\" to use the translation table" )]
	public string notificationTitle = string.Empty;

	[Tooltip( "Prefix with \"t9n:\" to use the translation table" )]
	public string notificationBody = string.Empty;

	[Tooltip( "Prefix with \"res:\" to use resources folder" )]
	public string notificationIcon = string.Empty;

	[Tooltip( "is the icon an SDF?" )]
	public bool notificationIconSdf = true;

	public Color notificationColor = Color.black;

	[NonSerialized]
	public BrakesThemeInfo themeForSeason;

	public DateTime startDateObj;
	[Tooltip( "dd-mm-yy format" )]
	public string startDate;
	public DateTime endDateObj;
	[Tooltip( "dd-mm-yy format" )]
	public string endDate;

	public bool usingGifts;

	[Tooltip( "This will make the season always finished/over" )]
	public bool stomped;
	[Tooltip( "This will make the season start date always in the past" )]
	public bool earlyStart;

	private bool usingNotification;
	private string NOTIFICATION_ID;
	public const string NOTIFICATION_SUFFIX = "_NOTIFICATION";

	const int SANTA_M = 61;
	const int SANTA_F = 62;
	const int CHRISTMAS_VEHICLE = 44;

	public override void BuildSeason()
	{
		NOTIFICATION_ID = identifier + NOTIFICATION_SUFFIX;
		usingNotification = !string.IsNullOrEmpty( notificationTitle )
				 && !string.IsNullOrEmpty( notificationBody )
				 && !string.IsNullOrEmpty( notificationIcon );

		BuildDateTimes();
		BuildLocations();
		// With earlyStart, a start that is still in the future is pulled back to now, so the
		// season is already running. Otherwise the parsed start is kept.
		season = new SeasonsBase.Season
		(
			identifier,
			( earlyStart && startDateObj > DateTime.Now ) ? DateTime.Now : startDateObj,
			endDateObj,
			usingGifts,
			StartSeason, EndSeason, SetupSeason, TeardownSeason
		);
	}

	void SetupSeason()
	{
		if( usingNotification )
		{
			DraranorMessages.Notification notification = new DraranorMessages.Notification();
			notification.id = NOTIFICATION_ID;
			notification.title = notificationTitle;
			notification.sub = "t9n:notification.expand";
			notification.icon.url = notificationIcon;
			notification.icon.sdf = notificationIconSdf;
			notification.icon.color = notificationColor;
			notification.persist = false;
			notification.onTap = () =>
			{
				DraranorMessages.Popup popup = new DraranorMessages.Popup();
				popup.head = notificationTitle;
				// For the two theme-announcement keys, the body is formatted with the theme's
				// translated name, and Substring(4) drops the four-character "t9n:" prefix to get
				// the bare translation key. Any other body is shown as it is.
				popup.body = themeForSeason != null && ( notificationBody == "t9n:common.newthemeforseason" || notificationBody == "t9n:common.newthemeforever" ) ? Translation.Format( notificationBody.Substring( 4 ), Translation.Get( themeForSeason.themeUIname ) ) : notificationBody;
				popup.icon.url = notificationIcon;
				popup.icon.sdf = notificationIconSdf;
				popup.icon.color = notificationColor;
				// With a linked theme the popup offers a second button besides okay; without one
				// it shows only okay.
				popup.buttons = themeForSeason != null ? new DraranorMessages.Popup.ButtonInfo[] { new DraranorMessages.Popup.ButtonInfo {
						label = "t9n:popup.showme",
						action = () => {
						}
					}, new DraranorMessages.Popup.ButtonInfo {
						label = "t9n:popup.okay",
						action = null
					} } : new DraranorMessages.Popup.ButtonInfo[] { new DraranorMessages.Popup.ButtonInfo {
					label = "t9n:popup.okay",
					action = null
				} };
				DraranorMessages.ShowPopup( popup );
			};
			DraranorMessages.AddNotification( notification );
		}
	}

	void TeardownSeason()
	{
		if( usingNotification )
			DraranorMessages.RemoveNotification( NOTIFICATION_ID );
	}

	void StartSeason( Action onComplete )
	{
		// Declared before it is assigned so the handler can unsubscribe itself. Removing a handler
		// that was never added, as on the immediate path, does nothing.
		Action onGameLoaded = null;

		onGameLoaded = () =>
		{
			bool doingSteamStartup = false;

			if( themeForSeason != null && setThemeAsDefault && !doingSteamStartup )
			{
				// FindIndex yields -1 when the theme is not in the set.
				int themeID = Array.FindIndex( ThemeInfoSet.instance.data, ( data ) => ( data == themeForSeason ) );

				ThemeInfo.SetThemePreference( themeID );
				ThemeInfo.SetTheme( themeID );

				// Unlock Santa and Sleigh. Set Costume and Vehicle?
				if( DraranorString.Compare( identifier, "Christmas" ) )
				{
					GameData.SetCostumeUnlocked( SANTA_M );
					GameData.SetCostumeUnlocked( SANTA_F );
					GameData.SetVehicleUnlocked( CHRISTMAS_VEHICLE );

					// Equip
					if( !doingSteamStartup )
					{
						// Each driver index has its own Santa costume, and only the current driver
						// is changed.
						if( GameData.GetDriver() == 0 )
							GameData.SetCostume( 0, SANTA_M );
						if( GameData.GetDriver() == 1 )
							GameData.SetCostume( 1, SANTA_F );

						GameData.SetVehicle( CHRISTMAS_VEHICLE );
					}
				}
			}

			SeasonsBase.SaveGame();

			if( onComplete != null )
				onComplete();

			GameData.gameLoaded -= onGameLoaded;
		};

		// Runs now if game data is ready, or else when the load event fires, so saving and
		// onComplete never run before the data exists.
		if( GameData.IsLoaded() )
			onGameLoaded();
		else
			GameData.gameLoaded += onGameLoaded;
	}

	void EndSeason( Action onComplete )
	{
		// if we are using this as the theme preference, reset back to default
		if( setThemeAsDefault && themeForSeason != null )
		{
			int themeID = Array.FindIndex( ThemeInfoSet.instance.data, ( data ) => ( data == themeForSeason ) );
			// Resets only if the player still prefers this season's theme, so a theme the player
			// picked is kept.
			if( ThemeInfo.GetThemePreference() == themeID )
			{
				themeID = 0;

				ThemeInfo.SetThemePreference( themeID );
				ThemeInfo.SetTheme( themeID );

				// un Equip Santa stuff
				if( DraranorString.Compare( identifier, "Christmas" ) )
				{
					// Costumes are reverted only if the Santa one is still equipped.
					if( GameData.GetDriver() == 0 && GameData.GetCostume( 0 ) == SANTA_M )
						GameData.SetCostume( 0, 0 );
					if( GameData.GetDriver() == 1 && GameData.GetCostume( 1 ) == SANTA_F )
						GameData.SetCostume( 1, 1 );

					if( GameData.GetVehicle() == CHRISTMAS_VEHICLE )
						GameData.SetVehicle( 0 );
				}
			}
		}

		Action onGameLoaded = null;

		onGameLoaded = () =>
		{
			SeasonsBase.SaveGame();

			if( onComplete != null )
				onComplete();

			GameData.gameLoaded -= onGameLoaded;
		};

		if( GameData.IsLoaded() )
			onGameLoaded();
		else
			GameData.gameLoaded += onGameLoaded;
	}

	/// <summary>
	/// Leaves themeForSeason unchanged when no id is set. Otherwise it becomes the theme whose UI
	/// name matches, or null if none does.
	/// </summary>
	void BuildLocations()
	{
		if( string.IsNullOrEmpty( locationForSeasonId ) )
			return ;

		themeForSeason = Array.Find( ThemeInfoSet.instance.data, ( t ) => {

			BrakesThemeInfo info = t as BrakesThemeInfo;
			return DraranorString.Compare( info.themeUIname, locationForSeasonId );
			} ) as BrakesThemeInfo;
	}

	private void BuildDateTimes()
	{
		// Australian culture reads the day before the month, matching the dd-mm-yy tooltip.
		CultureInfo culture = CultureInfo.CreateSpecificCulture( "en-AU" );

		// Stomped seasons get fixed past dates one day apart, so they are always over.
		if( stomped )
		{
			startDateObj = new DateTime( 2016, 1, 1 );
			endDateObj = new DateTime( 2016, 1, 2 );
			return ;
		}

		// Empty strings keep whatever the date fields already hold.
		if( !string.IsNullOrEmpty( startDate ) )
			startDateObj = DateTime.Parse( startDate, culture );
		if( !string.IsNullOrEmpty( endDate ) )
			endDateObj = DateTime.Parse( endDate, culture );
	}
}
