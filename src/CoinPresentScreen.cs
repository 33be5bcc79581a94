/*
 * Runs the open-a-present screen that follows a game. Awake wires the buttons and spawns the
 * present model, and points the present's AE_SendMessage at this object. The first press on
 * OpenPresent plays the opening sound and fires the Open animation trigger. OpenPresent then picks
 * a coin reward, saves it, plays the coin reveal and shows either the prize banner or the reward
 * banner. A later press leaves for the GameOver screen. The collecting and collected flags make
 * one press open the present and the next one leave.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

public class CoinPresentScreen : MonoBehaviour
{
	private Transform		    rewardBanner;
	private Transform		    prizeBanner;
	private Animator		    presentAnim;

	public GameObject		    coinPresentObj;

	private bool			    collecting;
	private bool			    collected;

	private GameObject		    present;

	private Transform		    blingPoint;

	private Transform		    coinIcon;
	private OscillatingMover	coinScaler;

	private Button 		        backButton;

	// Use this for initialization
	void Awake( )
	{
		rewardBanner = transform.Find( "RewardBanner" );

		backButton = transform.Find( "OpenPresent" ).GetComponent< Button >( );
        backButton.interactable = true;
		backButton.onClick.AddListener( CollectPresent );

        prizeBanner = transform.Find("PrizeBanner");
        // The prize banner's button goes to the Prize screen instead of GameOver, and destroys the
        // present model on the way.
        prizeBanner.Find("Root/Button").GetComponent<Button>().onClick.AddListener(delegate
        {
            CommonScreen.instance.ToggleDistances(true);
            HUDManager.instance.GoToScreen(HUDManager.Screen.Prize);
            Destroy(present);
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
        });

        CommonScreen.instance.endScreenfade.SetActive( false );
		
		present = Instantiate( coinPresentObj );
		present.GetComponentInChildren< AE_SendMessage >( ).reciever = gameObject;
		presentAnim = present.GetComponentInChildren< Animator >( );

        blingPoint = transform.Find("BlingPoint");

        coinIcon = transform.Find("Coin");
        coinScaler = coinIcon.GetComponent<OscillatingMover>();
    }

    void OnEnable()
    {
        // The player's vehicle is hidden while this screen is shown, so only the present model is
        // visible.
        if(GameManager.instance.playerVehicle.gameObject != null)
            GameManager.instance.playerVehicle.gameObject.SetActive(false);

        CommonScreen.instance.ToggleDistances(false);

        Gamepad.SetFirstButtonForNavigation(backButton);

        Fader.instance.FadeIn( 0.2f );
    }
	
	public void CollectPresent( )
	{
        // Interaction is switched off before the collecting check, so every press disables the
        // button until OpenPresent turns it back on.
        backButton.interactable = false;

        if ( collecting ) return;

		AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );

		// A press after the reward has been shown acts as the way out.
		if ( collected )
		{
            CommonScreen.instance.ToggleDistances(true);
			HUDManager.instance.GoToScreen( HUDManager.Screen.GameOver );
			Destroy( present );
            return;
		}

		collecting = true;

        var audio = present.transform.Find("Audio").GetComponent<AudioSource>();

        audio.Play();

		presentAnim.SetTrigger( "Open" );
    }

    /// <summary>
    /// Nothing in this class calls this method. The first present ever collected always gives 200
    /// coins. After that, Random.value decides: below 0.6 gives 100, below 0.9 gives 150, and
    /// anything else gives 200. For example, a roll of 0.75 gives 150.
    /// </summary>
    private void OpenPresent()
    {
        collecting = false;
        collected = true;

        int coinVal;

        if( GameData.GetPresentsCollected() == 0 )
        {
            coinVal = 200;
            AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.PresentAwardLarge );
        }
        else
        {
            float roll = UnityEngine.Random.value;

            if( roll < 0.6f )
            {
                coinVal = 100;
                AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.PresentAwardMedium );
            }
            else if( roll < 0.9f )
            {
                coinVal = 150;
                AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.PresentAwardMedium );
            }
            else
            {
                coinVal = 200;
                AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.PresentAwardLarge );
            }
        }

        coinIcon.gameObject.SetActive(true);
        StartCoroutine(AnimateCoinIn());
        coinIcon.GetComponentInChildren<Text>().text = coinVal.ToString();

        CoinBlinger.instance.SpawnBling( CoinBlinger.instance.canvasRect.InverseTransformPoint( blingPoint.position ), coinVal );

        // The coins and the collected count are saved before the banner is chosen, so the total
        // checked below already includes this reward.
        GameData.AddPresentCoins(coinVal);
        GameData.SetPresentCollected();

        GameData.Save(false);

        Analytics.PresentCollected(coinVal);

        // reveal next window
        if (GameData.GetTotalCoinCount() >= 200)
        {
            prizeBanner.gameObject.SetActive(true);

            Gamepad.SetFirstButtonForNavigation(prizeBanner.Find("Root/Button").GetComponent<Button>());
        }
        else
        {
            rewardBanner.Find("Root/Text").GetComponent<Text>().text = Translation.Format("gameoverscreen.bling", new object[] { coinVal });
            rewardBanner.gameObject.SetActive(true);
            backButton.interactable = true;
        }
    }

    /// <summary>
    /// Scales the coin icon up from zero to its starting scale over 0.25 seconds. At 60 frames per
    /// second that takes about 15 frames.
    /// </summary>
    private IEnumerator AnimateCoinIn()
    {
        float duration = 0.25f;
        float lerp = 0f;
        float progress = 0f;

        Vector3 startScale = coinIcon.localScale;
        coinIcon.localScale = Vector3.zero;

        while (progress < 1f)
        {
            lerp += Time.deltaTime;
            progress = lerp / duration;
            // The last frame can push progress past 1, so the scale is set back to exactly
            // startScale after the loop, before the oscillating mover takes over.
            coinIcon.localScale = Vector3.Slerp(Vector3.zero, startScale, progress);
            yield return 0;
        }

        coinIcon.localScale = startScale;
        coinScaler.enabled = true;
    }
}
