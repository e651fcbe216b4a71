/*
 * Keeps the capital status panel in step with the game manager. Start caches the respawn labels,
 * capital health bars and banners under capitalInfoPanel. Each frame Update reads both teams'
 * resources, player counts and capital health, then writes them to the player and enemy sides
 * according to the local player's faction: a Red local sees red as its own side, a Blue local the
 * reverse. Colours and banners are applied once, on the first frame a local player exists, and
 * setFactions guards that.
 */
using UnityEngine;

using Offworld;


public class CapitalInfoPanel : MonoBehaviour
{
    public InterfaceScript interfacescript;
    public GameObject capitalInfoPanel;

    private int _blueResources;
    private int _redResources;

    private int _bluePlayers;
    private int _redPlayers;

    private float _blueHealth;
    private float _redHealth;

    Color _blueColor = new Color(0, 0.4f, 1, 1);
    Color _redColor = new Color(1, 0, 0, 1);

    private UILabel _playerRespawn;
    private UILabel _enemyRespawn;

    private GameObject gameManager;
    private GameManager manager;

    private UITexture playerBanner;
    private UITexture enemyBanner;

    private UISlicedSprite _playerCapitalHP;
    private UISlicedSprite _enemyCapitalHP;

    /// <summary>
    /// Set once SetFactions has run, so Update does not reload and instantiate banner textures
    /// every frame.
    /// </summary>
    private bool setFactions;

    private void Start()
    {
        gameManager = GameObject.Find("GameController");
        manager = gameManager.GetComponent<GameManager>();

        // Each path must exist under capitalInfoPanel, otherwise FindChild returns null and the
        // GetComponent call throws.
        _playerRespawn = capitalInfoPanel.transform.FindChild("PlayerCapital/PlayerRespawnLabel").GetComponent<UILabel>();
        _enemyRespawn = capitalInfoPanel.transform.FindChild("EnemyCapital/EnemyRespawnLabel").GetComponent<UILabel>();

        _playerCapitalHP = capitalInfoPanel.transform.FindChild("PlayerCapital/CapitalHealthBar").GetComponent<UISlicedSprite>();
        _enemyCapitalHP = capitalInfoPanel.transform.FindChild("EnemyCapital/CapitalHealthBar").GetComponent<UISlicedSprite>();

        playerBanner = capitalInfoPanel.transform.FindChild("PlayerCapital/PlayerBanner").GetComponent<UITexture>();
        enemyBanner = capitalInfoPanel.transform.FindChild("EnemyCapital/EnemyBanner").GetComponent<UITexture>();
    }

	// Update is called once per frame
    private void Update()
    {
        UpdateRespawns();

        // SetFactions needs the local player's faction, so it waits until GetLocalPlayer returns
        // non-null.
        if (!setFactions && manager.GetLocalPlayer() != null)
        {
            SetFactions();
        }
	}

    void SetFactions()
    {
        if(manager.GetLocalPlayer().faction == Factions.Red)
        {
            _playerCapitalHP.color = _redColor;
            _enemyCapitalHP.color = _blueColor;

            // Each banner gets a new instance of the loaded texture: a Red local shows the Royal
            // banner on its own side and the Ninja banner on the enemy side.
            playerBanner.mainTexture = (Texture2D)Instantiate(Resources.Load("Interface/Royal_Banner_Small"));
            enemyBanner.mainTexture = (Texture2D)Instantiate(Resources.Load("Interface/Ninja_Banner_Small"));
        }
        if (manager.GetLocalPlayer().faction == Factions.Blue)
        {
            _playerCapitalHP.color = _blueColor;
            _enemyCapitalHP.color = _redColor;

            playerBanner.mainTexture = (Texture2D)Instantiate(Resources.Load("Interface/Ninja_Banner_Small"));
            enemyBanner.mainTexture = (Texture2D)Instantiate(Resources.Load("Interface/Royal_Banner_Small"));
        }

        // Set even when the faction matched neither branch, so this method runs at most once per
        // panel.
        setFactions = true;
    }

    private void UpdateRespawns()
    {
        _blueResources = manager.GetTeamResources(Factions.Blue);
        _redResources = manager.GetTeamResources(Factions.Red);

        _bluePlayers = manager.GetTeamPlayers(Factions.Blue);
        _redPlayers = manager.GetTeamPlayers(Factions.Red);

        _blueHealth = manager.GetCapitalHealth01(Factions.Blue);
        _redHealth = manager.GetCapitalHealth01(Factions.Red);


        // Team values are read every frame, but nothing is written to the labels or bars while
        // there is no local player.
        if (manager.GetLocalPlayer() != null)
        {
            if (manager.GetLocalPlayer().faction == Factions.Red)
            {
                // The respawn figure is resources plus players over a fixed 100, e.g. 40 resources
                // and 3 players show "43/100".
                _playerRespawn.text = (_redResources + _redPlayers) + "/100";
                _enemyRespawn.text = (_blueResources + _bluePlayers) + "/100";

                // A negative health reading skips the resize and leaves the bar at its previous
                // width.
                if (manager.GetCapitalHealth01(Factions.Red) >= 0)
                {
                    // The bar is 78 units wide at full health, scaled by the 0-to-1 capital
                    // health: 0.5 gives 39. Clamp keeps it between 0.01 and 210, so an empty bar
                    // never reaches zero scale. The height stays at 14.
                    _playerCapitalHP.transform.localScale = new Vector3(Mathf.Clamp(78 * _redHealth, 0.01f, 210), 14, 1);
                }

                if (manager.GetCapitalHealth01(Factions.Blue) >= 0)
                {
                    _enemyCapitalHP.transform.localScale = new Vector3(Mathf.Clamp(78 * _blueHealth, 0.01f, 210), 14, 1);
                }
            }
            if (manager.GetLocalPlayer().faction == Factions.Blue)
            {
                _playerRespawn.text = (_blueResources + _bluePlayers) + "/100";
                _enemyRespawn.text = (_redResources + _redPlayers) + "/100";

                if (manager.GetCapitalHealth01(Factions.Blue) >= 0)
                {
                    _playerCapitalHP.transform.localScale = new Vector3(Mathf.Clamp(78 * _blueHealth, 0.01f, 210), 14, 1);
                }

                if (manager.GetCapitalHealth01(Factions.Red) >= 0)
                {
                    _enemyCapitalHP.transform.localScale = new Vector3(Mathf.Clamp(78 * _redHealth, 0.01f, 210), 14, 1);
                }
            }
        }
    }
}
