/*
 * Drives the in-game HUD for the local player. Start caches labels, tweens and panels under
 * interfacePanel. Each frame Update sizes the health bar from the aircraft's health ratio and
 * shows hitDevries while the aircraft's hit flag is set. The public methods copy kill and death
 * counts into interfacescript, replay the kill and objective tweens, and point a follow widget at
 * the enemy capital ship.
 */
using UnityEngine;


using Offworld;

public class InterfacePanel : MonoBehaviour 
{
	public InterfaceScript interfacescript;
	public GameObject interfacePanel;
    public GameObject hitDevries;
	
	private GameObject PlayerKillPanel;
	private GameObject ObjectivePanel;
	
	private TweenAlpha PlayerKillAlpha;
	private TweenScale PlayerKillScale;
	private TweenScale reticuleScale;
	
	private UILabel KillCounter;
	private TweenScale KillCounterScale;

	private UILabel PlayerNameLabel;
	/// <summary>
	/// Static, so every InterfacePanel instance shares it, and the last Start to run decides which
	/// label UpdateKills writes to.
	/// </summary>
	private static UILabel PlayerVictimLabel;

    private UISlicedSprite _healthBar;

    private float _healthValue;
    private float _maxHealthValue;

    private int _blueResources;
    private int _redResources;

    private UILabel _playerRespawn;
    private UILabel _enemyRespawn;

    private GameObject HUDPanel;

    private UIFollowTarget FollowCapital;
    private UILabel CapitalLabel;
    private UILabel objectiveLabel;

    private UISlicedSprite CapitalHealthSprite;
    private float capitalHealth;

    private TweenAlpha ObjectiveAlpha;
    private TweenScale ObjectiveScale;

    private InterfaceScript interfaceScript;

    private GameObject gameManager;
    private GameManager manager;

	void Start () 
	{
        interfaceScript = GameObject.Find("Interface").GetComponent<InterfaceScript>();

        gameManager = GameObject.Find("GameController");
        manager = gameManager.GetComponent<GameManager>();

        _healthBar = interfacePanel.transform.FindChild("HealthPanel/HealthMeter").GetComponent<UISlicedSprite>();

		KillCounter = GameObject.Find("CapitalInfoPanelKills/KillsLabel").GetComponent<UILabel>();

		PlayerNameLabel = interfacePanel.transform.FindChild("PlayerKillPanel/PlayerNameLabel").GetComponent<UILabel>();
		PlayerVictimLabel = interfacePanel.transform.FindChild("PlayerKillPanel/PlayerKilledLabel").GetComponent<UILabel>();

		PlayerKillPanel = interfacePanel.transform.FindChild("PlayerKillPanel").gameObject;
		ObjectivePanel = interfacePanel.transform.FindChild("ObjectivePanel").gameObject;

		// Shows the saved player name, falling back to "Player" when none has been stored.
		PlayerNameLabel.text = PlayerPrefs.GetString ("playerName", "Player");

		PlayerKillAlpha = PlayerKillPanel.GetComponent<TweenAlpha> ();
		PlayerKillScale = PlayerKillPanel.GetComponent<TweenScale> ();

		KillCounterScale = interfacePanel.transform.FindChild ("Kills/KillsLabel").GetComponent<TweenScale> ();

		reticuleScale = GameObject.Find ("InterfacePanel/Reticule").GetComponent<TweenScale> ();

        objectiveLabel = interfacePanel.transform.FindChild("ObjectivePanel/PlayerNameLabel").GetComponent<UILabel>();

        // The hit overlay starts hidden; Update shows it again only while the hit flag is set.
        hitDevries.SetActive(false);

        ObjectiveAlpha = ObjectivePanel.GetComponent<TweenAlpha>();
        ObjectiveScale = ObjectivePanel.GetComponent<TweenScale>();
	}

	private void Update()
	{
        // Stays 0 when there is no local player, which gives the bar zero width. A local player
        // with no spawned player object gets the 0.01 minimum instead.
        float hpNormalized = 0;
        
        if(manager.GetLocalPlayer() != null)
        {
            if (manager.GetLocalPlayer().player != null)
            {
                _healthValue = manager.GetLocalPlayer().player.aircraft.health;
                _maxHealthValue = manager.GetLocalPlayer().player.aircraft.maxHealth;
                // The ratio is clamped to 0.01..1, e.g. 50 of 200 health gives 0.25, which becomes
                // a bar width of 24.5 below.
                hpNormalized = Mathf.Clamp(_healthValue / _maxHealthValue, 0.01f, 1);
                if (manager.GetLocalPlayer().player.aircraft.hit == true)
                {
                
                    hitDevries.SetActive(true);
                }
                else
                {
                    hitDevries.SetActive(false);
                }
            }
            else { hpNormalized = 0.01f; }
        }

        // 98 units is the full-health width and 12 the fixed height.
        _healthBar.transform.localScale = new Vector3(hpNormalized * 98, 12, 1);
	}

    public void UpdateDeaths()
    {
        // Mirrors the local player's death count into interfacescript._deaths and needs a local
        // player to exist.
        interfacescript._deaths = manager.GetLocalPlayer().deaths;
    }

    public void SetCapitalFollow()
    {
        HUDPanel.SetActive(true);
        
        string faction = string.Empty;
        string capitalName = string.Empty;
        
        // The follow target is the opposing capital: a Red local tracks "CapitalShip(Blue)"
        // labelled Ninja Capital, and a Blue local tracks "CapitalShip(Red)" labelled Royal
        // Capital.
        if(manager.GetLocalPlayer().faction == Factions.Red)
        {
            capitalHealth = manager.GetCapitalHealth01(Factions.Blue);

            faction = "Blue";
            capitalName = "Ninja Capital";
        }
        else if(manager.GetLocalPlayer().faction == Factions.Blue)
        {
            capitalHealth = manager.GetCapitalHealth01(Factions.Red);

            faction = "Red";
            capitalName = "Royal Capital";
        }

        FollowCapital.target = GameObject.Find("CapitalShip(" + faction + ")").transform;
        CapitalLabel.text = capitalName;
        Debug.Log(capitalHealth);

        FollowCapital.enabled = true;
    }

    public void PlayObjective()
    {
        // When the local team has zero or fewer resources, the banner reads Sudden Death instead
        // of the normal objective.
        if (manager.GetTeamResources(manager.GetLocalPlayer().faction) <= 0)
        {
            objectiveLabel.text = "Sudden Death!";
        }
        else { objectiveLabel.text = "Destroy all enemies!"; }
        
        // Rewinding before Play makes each call restart the objective animation from its
        // beginning, even if it is still running.
        ObjectiveAlpha.Reset();
        ObjectiveScale.Reset();

        ObjectiveAlpha.Play(true);
        ObjectiveScale.Play(true);
    }
    private void ResetObjective()
    {
        // The tweens are disabled before being rewound, which leaves the panel in its start state
        // without playing.
        ObjectiveAlpha.enabled = false;
        ObjectiveScale.enabled = false;
        ObjectiveAlpha.Reset();
        ObjectiveScale.Reset();
    }

    /// <summary>
    /// Plays the kill tweens, names the victim, and refreshes both the kill counter label and
    /// interfacescript._kills from the local player's kill total.
    /// </summary>
    public void UpdateKills(string victim)
    {
        PlayKillAnimations();
        PlayerVictimLabel.text = victim + "!";
        KillCounter.text = manager.GetLocalPlayer().kills.ToString();

        interfacescript._kills = manager.GetLocalPlayer().kills;
    }

	private void PlayKillAnimations()
	{
		PlayerKillAlpha.Reset ();
		PlayerKillScale.Reset ();
		PlayerKillAlpha.Play (true);
		PlayerKillScale.Play (true);
		KillCounterScale.Play (true);
	}

	private void ResetKillAnimations()
	{
		// Same pattern as ResetObjective: the tweens stop first, then the panel tweens are rewound
		// so the next kill plays from the start.
		PlayerKillAlpha.enabled = false;
		PlayerKillScale.enabled = false;
		KillCounterScale.enabled = false;
		PlayerKillAlpha.Reset ();
		PlayerKillScale.Reset ();
	}
	

	private void ResetReticuleAnimations()
	{
		// Rewinds the reticule tween and then disables it, so it stays at its starting scale.
		reticuleScale.Reset ();
		reticuleScale.enabled = false;
	}

    private void CheckForHit()
    {

    }

	public void OnInterfacePanel()
	{
	}
}
