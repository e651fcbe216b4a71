/*
 * Fills in the game-over screen once. Awake finds the game manager, the interface script and four
 * flag textures. Start caches the labels and hides every flag, and the first Update calls
 * setWinner. setWinner shows the kill and death totals from the interface script, a win or loss
 * header for the local player, and the winning side's flags and description.
 */
using UnityEngine;

public class GameOverPanel : MonoBehaviour
{
    private UILabel GameOverDesc;
    private UILabel GameOverHeader;

    private UILabel KillLabel;
    private UILabel DeathLabel;

    private UITexture NinjaFlag;
    private UITexture RoyalFlag;
    private UITexture NinjaFlag2;
    private UITexture RoyalFlag2;

    private InterfaceScript interfaceScript;

    private GameObject gameManager;
    private GameManager manager;

    private bool displayWinner;

    private void Awake()
    {
        gameManager = GameObject.Find("GameController");
        manager = gameManager.GetComponent<GameManager>();
        interfaceScript = GameObject.Find("Interface").GetComponent<InterfaceScript>();
        // The flags are found here, before Start deactivates them, because GameObject.Find does
        // not return inactive objects and could not locate them afterwards.
        NinjaFlag  = GameObject.Find("NinjaBackground").GetComponent<UITexture>();
        RoyalFlag  = GameObject.Find("RoyalBackground").GetComponent<UITexture>();
        NinjaFlag2 = GameObject.Find("NinjaBackground2").GetComponent<UITexture>();
        RoyalFlag2 = GameObject.Find("RoyalBackground2").GetComponent<UITexture>();
    }

	// Use this for initialization
	void Start () 
    {
        GameOverDesc   = GameObject.Find("GameOverDesc").GetComponent<UILabel>();
        GameOverHeader = GameObject.Find("GameOverHeader").GetComponent<UILabel>();

        KillLabel  = GameObject.Find("KillAmountLabel").GetComponent<UILabel>();
        DeathLabel = GameObject.Find("DeathAmountLabel").GetComponent<UILabel>();

        NinjaFlag.gameObject.SetActive(false);
        RoyalFlag.gameObject.SetActive(false);
        NinjaFlag2.gameObject.SetActive(false);
        RoyalFlag2.gameObject.SetActive(false);

	}
	
	// Update is called once per frame
	void Update () 
    {
        // displayWinner limits setWinner to the first frame; later frames do nothing.
        if (!displayWinner)
        {
            setWinner();
            displayWinner = true;
        }
	}

    void setWinner()
    {
        // Resets the manager's primary weapon choice to LongGun when the result is shown.
        manager.playerPrimaryWeapon = Offworld.AircraftWeapons.LongGun;

       KillLabel.text = interfaceScript._kills.ToString();
       DeathLabel.text = interfaceScript._deaths.ToString();

       // Without a local player the header keeps its scene text, while the kills, deaths and flags
       // are still set.
       if (manager.GetLocalPlayer() != null)
       {
           if (manager.winningFaction == manager.GetLocalPlayer().faction)
           {
               GameOverHeader.text = "You have won the battle!";
           }
           else if (manager.winningFaction != manager.GetLocalPlayer().faction)
           {
               GameOverHeader.text = "You were defeated...";
           }
       }

        // Blue winners show the Ninja flags and Red winners the Royal flags. Any other value
        // leaves all four hidden, as Start left them.
        if (manager.winningFaction == Offworld.Factions.Blue)
        {
            NinjaFlag.gameObject.SetActive(true);
            RoyalFlag.gameObject.SetActive(false);
            NinjaFlag2.gameObject.SetActive(true);
            RoyalFlag2.gameObject.SetActive(false);
            GameOverDesc.text = "The Ninja seperatists prevailed!";
        }
        if (manager.winningFaction == Offworld.Factions.Red)
        {
            NinjaFlag.gameObject.SetActive(false);
            RoyalFlag.gameObject.SetActive(true);
            NinjaFlag2.gameObject.SetActive(false);
            RoyalFlag2.gameObject.SetActive(true);
            GameOverDesc.text = "The Royal family is victorious!";
        }
    }
}
