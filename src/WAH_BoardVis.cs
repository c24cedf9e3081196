/*
 * Runs one round of the game on a Width by Height grid, keeping the player, enemy and gem
 * positions as integer grid cells and moving the spawned visuals to match. Awake picks random
 * starting cells and builds the tiles and gem. After IntroDuration seconds, Update calls
 * CompleteStartup, which spawns the player and enemies and subscribes to the metronome. Beat A
 * steps each enemy; beat B steps the player from the combined input, then checks for death or a
 * gem pickup. Each gem raises the score, moves the gem and drops a tile, and every fifth gem adds
 * an enemy; after game over any key returns to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class WAH_BoardVis : GALRINIA_BaseBehaviour 
{

	/// <summary>
	/// Enemies placed at start; SpawnNewEnemy raises it, and it bounds every enemy loop. It must
	/// not exceed MaxEnemies, which sizes the enemy position and visual arrays.
	/// </summary>
	public int NumEnemies = 4;
	public int MaxEnemies = 16;

	/// <summary>
	/// Grid size in cells; cell (x, y) sits at local position (x * TileSize.x, 0, y * TileSize.y).
	/// </summary>
	public int Width = 32;
	public int Height = 16;

	public Transform TilePrefab;
	public Transform PlayerPrefab;
	public Transform EnemyPrefab;
	public Transform GemPrefab; 
	public AudioClip EnterClip;
	public AudioClip GemClip;
	public AudioClip CameraClip;

	public GameObject GameCamera;

	public Text ScoreText;
	public Text GameOverText;
	public Image[] DirDisplays; 
	/// <summary>
	/// Indexed by the WAH_InputCollector input codes, 0 (none) through 4 (left), so it needs at
	/// least five entries.
	/// </summary>
	public Sprite[] DirDisplaySprites;

	private WAH_TileVis[,] Tiles;
	private WAH_PlayerVis Player;
	private WAH_EnemyVis[] Enemies;
	private GameObject Gem; 

	public ParticleEmitter GemTakenEmitter;

	public Vector2 TileSize = Vector2.one;

	private AudioSource m_rAudioSource;

	/// <summary>
	/// Logical grid cells; a move changes them as soon as it starts, before the visual arrives, so
	/// every collision check uses the destination cell.
	/// </summary>
	private int m_iPlayerPosX;
	private int m_iPlayerPosY;
	private int m_iGemPositionX;
	private int m_iGemPositionY;

	/// <summary>
	/// Sized MaxEnemies; only the first NumEnemies slots are live.
	/// </summary>
	private int[] m_iEnemyPosX;
	private int[] m_iEnemyPosY;

	private float m_fIntroCounter;

	public float IntroDuration = 1.0f;

	/// <summary>
	/// True until the intro countdown ends and CompleteStartup has run.
	/// </summary>
	private bool m_bIntroShowing = true;
	private bool m_bGameOver;


	private int m_iScore;


	public override void Awake()
	{
		base.Awake();

		// Only the first NumPlayers direction displays are shown, because Update indexes them by
		// player number.
		for( int iDir = 0; iDir < DirDisplays.Length; ++iDir )
		{
			if( iDir < WAH_SceneManager.Instance.NumPlayers )
			{
				DirDisplays[iDir].gameObject.SetActive(true);
			}
			else
			{
				DirDisplays[iDir].gameObject.SetActive(false);
			}
		}

		m_iPlayerPosX = Random.Range(0, Width);
		m_iPlayerPosY = Random.Range(0, Height);

		m_iEnemyPosX = new int[MaxEnemies];
		m_iEnemyPosY = new int[MaxEnemies];

		// Each enemy is redrawn until it lands on neither the player's cell nor the cell of an
		// earlier enemy.
		for (int i = 0; i < NumEnemies; ++i)
		{
			bool bValidPos = false;

			while (!bValidPos)
			{
				m_iEnemyPosX[i] = UnityEngine.Random.Range(0, Width);
				m_iEnemyPosY[i] = UnityEngine.Random.Range(0, Height);

				bValidPos = true;

				if (m_iPlayerPosX == m_iEnemyPosX[i] && m_iPlayerPosY == m_iEnemyPosY[i])
				{
					bValidPos = false;
				}
				else
				{
					for (int j = 0; j < i; ++j)
					{
						if (m_iEnemyPosX[j] == m_iEnemyPosX[i] && m_iEnemyPosY[j] == m_iEnemyPosY[i])
						{
							bValidPos = false;
							break;
						}
					}
				}
			}
		}
			
		Tiles = new WAH_TileVis[Width, Height];
		for (int h = 0; h < Height; ++h)
		{
			for (int w = 0; w < Width; ++w)
			{
				Tiles[w, h] = ((Transform)Instantiate(TilePrefab, new Vector3(w * TileSize.x, 0.0f, h * TileSize.y), Quaternion.identity)).GetComponent<WAH_TileVis>();
				Tiles[w, h].transform.parent = transform;
			}
		}

		Gem = ((Transform)Instantiate(GemPrefab, Vector3.zero, Quaternion.identity)).gameObject;
		Gem.transform.parent = transform;
		Gem.transform.localPosition = new Vector3(0.0f, 0.6f, 0.0f);

		m_rAudioSource = GetComponent<AudioSource>();
		m_rAudioSource.clip = CameraClip;
		m_rAudioSource.volume = 0.1f;
		m_rAudioSource.Play();
		// Runs after the player and enemy cells are chosen, because it rejects cells they occupy.
		InstantiateNewGem();

		UpdateScoreText();

		m_fIntroCounter = IntroDuration;
	}

	/// <summary>
	/// Called once from Update when the intro ends: spawns the player and the first NumEnemies
	/// enemies at their chosen cells, then subscribes to the metronome so that beats start driving
	/// moves.
	/// </summary>
	public void CompleteStartup()
	{
		Player = ((Transform)Instantiate(PlayerPrefab, Vector3.zero, Quaternion.identity)).GetComponent<WAH_PlayerVis>();
		Player.transform.parent = transform; 

		Player.SetPosition(new Vector3(m_iPlayerPosX * TileSize.x, 0.7f, m_iPlayerPosY * TileSize.y));

		Enemies = new WAH_EnemyVis[MaxEnemies];
		for (int i = 0; i < NumEnemies; ++i)
		{
			Enemies[i] = ((Transform)Instantiate(EnemyPrefab, Vector3.zero, Quaternion.identity)).GetComponent<WAH_EnemyVis>();
			Enemies[i].transform.parent = transform; 
			Enemies[i].SetPosition(new Vector3(m_iEnemyPosX[i] * TileSize.x, 0.85f, m_iEnemyPosY[i] * TileSize.y));
		}

		WAH_SceneManager.Instance.Metronome.RegisterListener(m_rMessageHandler);
		WAH_SceneManager.Instance.Metronome.Play(); 

		m_rMessageHandler.RegisterDelegate(GALRINIA_Message.DefaultMessages.Metronome.A, OnMetronomeA);
		m_rMessageHandler.RegisterDelegate(GALRINIA_Message.DefaultMessages.Metronome.B, OnMetronomeB);

		m_rAudioSource.clip = EnterClip;
		m_rAudioSource.volume = 0.25f;

		m_rAudioSource.Play();
	}


	public override void Update()
	{
		base.Update();

		if (m_bIntroShowing)
		{
			// Counts down IntroDuration seconds; the flag is cleared right after CompleteStartup,
			// so startup runs only once.
			m_fIntroCounter -= Time.deltaTime;
			if (m_fIntroCounter <= 0.0f)
			{
				CompleteStartup(); 
				m_bIntroShowing = false; 
			}
		}
		else if (!m_bGameOver)
		{
			// Shows each player's own direction; the Changed animation fires only when the sprite
			// switches to a real direction, not when input is released.
			for( int iPlayer = 0; iPlayer < WAH_SceneManager.Instance.NumPlayers; ++iPlayer )
			{
				Sprite rSprite = DirDisplaySprites[WAH_InputCollector.Instance.GetCurrentInput(iPlayer)]; 	

				if (DirDisplays[iPlayer].sprite != rSprite && rSprite != DirDisplaySprites[WAH_InputCollector.NoInput] )
				{
					DirDisplays[iPlayer].GetComponent<Animator>().SetTrigger("Changed"); 
				}
				DirDisplays[iPlayer].sprite = rSprite;
			}
		}
		else if (Input.anyKeyDown == true)
		{
			// After game over, any key returns to the menu scene.
			Application.LoadLevel("menu"); 
		}
	}

	private void OnDestroy()
	{
		// Undoes the metronome registration made in CompleteStartup.
		WAH_SceneManager.Instance.Metronome.UnregisterListener(m_rMessageHandler);
		m_rMessageHandler.FreeMessages();
	}


	/// <summary>
	/// Beat A steps every live enemy; no enemy moves after game over.
	/// </summary>
	private void OnMetronomeA( GALRINIA_Message rMsg )
	{
		if (!m_bGameOver)
		{
			for (int i = 0; i < NumEnemies; ++i)
			{
				UpdateEnemyMovement(i);
			}
		}
	}


	/// <summary>
	/// Beat B steps the player, then tests the new cell. A death ends the round and skips the gem
	/// check, so a losing move never collects a gem.
	/// </summary>
	private void OnMetronomeB( GALRINIA_Message rMsg )
	{
		if (!m_bGameOver)
		{

			UpdatePlayerMovement();
			if (CheckDeathCondition())
			{
				m_bGameOver = true;
				GameOverText.GetComponent<Animator>().SetTrigger("Enter"); 
			}
			else
			{
				CheckGemTaken(); 
			}
		}
	}


	/// <summary>
	/// The player moves only when not already moving and when all players agree on a direction
	/// (CurrentTotalInput); NoInput or disagreement leaves it still. There is no bounds check here,
	/// because leaving the grid is caught by CheckFall in the death check.
	/// </summary>
	private void UpdatePlayerMovement()
	{
		if (Player.CurrentState != typeof(WAH_PlayerVis_MovingState))
		{
			Vector3 vDest = Player.CurrentPos;

			// On screen the move is half a tile, against the grid axis: Y-1 moves +z and X+1 moves -x.
			switch( WAH_InputCollector.Instance.CurrentTotalInput )
			{
			case WAH_InputCollector.UpInput:
				m_iPlayerPosY--;
				vDest.z += TileSize.y / 2.0f;
				Player.StartMovement(vDest);
				break;

			case WAH_InputCollector.RightInput:
				m_iPlayerPosX++;
				vDest.x -= TileSize.x / 2.0f;
				Player.StartMovement(vDest);
				break;

			case WAH_InputCollector.DownInput:
				m_iPlayerPosY++;
				vDest.z -= TileSize.y / 2.0f;
				Player.StartMovement(vDest);
				break;

			case WAH_InputCollector.LeftInput:
				m_iPlayerPosX--;
				vDest.x += TileSize.x / 2.0f;
				Player.StartMovement(vDest);
				break;
			}
		}
	}


	private void UpdateEnemyMovement(int iEnemy)
	{
		// An enemy that is already moving ignores this beat.
		if (Enemies[iEnemy].CurrentState != typeof(WAH_EnemyVis_MovingState))
		{
			Vector3 vDest = Enemies[iEnemy].CurrentPos;

			// Random.Range with int arguments excludes the maximum, so 0 to 3 becomes 1 to 4, the
			// same up, right, down, left order as the input codes.
			int iRnd = Random.Range(0, 4) + 1;

			switch (iRnd)
			{
			case 1:
				// Each case moves only if the target cell is on the grid, not fallen, free of
				// other enemies and not the gem; otherwise the enemy waits this beat. The player's
				// cell is allowed, and the next beat B counts that as a death.
				if (!CheckFall(m_iEnemyPosX[iEnemy], m_iEnemyPosY[iEnemy] - 1) && !CheckEnemy(m_iEnemyPosX[iEnemy], m_iEnemyPosY[iEnemy] - 1))
				{
					if (m_iGemPositionX != m_iEnemyPosX[iEnemy] || m_iGemPositionY != m_iEnemyPosY[iEnemy] - 1)
					{
						m_iEnemyPosY[iEnemy]--;
						vDest.z += TileSize.y / 2.0f;
						Enemies[iEnemy].StartMovement(vDest);
					}
				}
				break;

			case 2:
				if (!CheckFall(m_iEnemyPosX[iEnemy] + 1, m_iEnemyPosY[iEnemy]) && !CheckEnemy(m_iEnemyPosX[iEnemy] + 1, m_iEnemyPosY[iEnemy]))
				{
					if (m_iGemPositionX != m_iEnemyPosX[iEnemy] + 1 || m_iGemPositionY != m_iEnemyPosY[iEnemy])
					{
						m_iEnemyPosX[iEnemy]++;
						vDest.x -= TileSize.x / 2.0f;
						Enemies[iEnemy].StartMovement(vDest);
					}
				}
				break;

			case 3:
				if (!CheckFall(m_iEnemyPosX[iEnemy], m_iEnemyPosY[iEnemy] + 1) && !CheckEnemy(m_iEnemyPosX[iEnemy], m_iEnemyPosY[iEnemy] + 1))
				{
					if (m_iGemPositionX != m_iEnemyPosX[iEnemy] || m_iGemPositionY != m_iEnemyPosY[iEnemy] + 1)
					{
						m_iEnemyPosY[iEnemy]++;
						vDest.z -= TileSize.y / 2.0f;
						Enemies[iEnemy].StartMovement(vDest);
					}
				}
				break;

			case 4:
				if (!CheckFall(m_iEnemyPosX[iEnemy] - 1, m_iEnemyPosY[iEnemy]) && !CheckEnemy(m_iEnemyPosX[iEnemy] - 1, m_iEnemyPosY[iEnemy]))
				{
					if (m_iGemPositionX != m_iEnemyPosX[iEnemy] - 1 || m_iGemPositionY != m_iEnemyPosY[iEnemy])
					{
						m_iEnemyPosX[iEnemy]--;
						vDest.x += TileSize.x / 2.0f;
						Enemies[iEnemy].StartMovement(vDest);
					}
				}
				break;
			}
		}
	}


	/// <summary>
	/// A cell off the grid counts as a fall. The bounds tests come first, so Tiles is never indexed
	/// out of range; for example, with Width 32, x = 32 returns true without reading Tiles.
	/// </summary>
	public bool CheckFall(int x, int y)
	{
		bool bResult = false;

		if (x < 0 || y < 0 || x >= Width || y >= Height || Tiles[x, y].Fallen)
		{
			bResult = true;
		}

		return bResult;
	}


	public bool CheckPlayerFall()
	{
		return CheckFall(m_iPlayerPosX, m_iPlayerPosY);
	}


	public bool CheckPlayer(int x, int y)
	{
		bool bResult = false;

		if (x == m_iPlayerPosX && y == m_iPlayerPosY)
		{
			bResult = true;
		}

		return bResult;
	}


	/// <summary>
	/// Scans only the first NumEnemies slots, so a candidate that SpawnNewEnemy writes into slot
	/// NumEnemies is not matched against itself.
	/// </summary>
	public bool CheckEnemy(int x, int y)
	{
		bool bResult = false;

		for (int i = 0; i < NumEnemies; ++i)
		{
			if (x == m_iEnemyPosX[i] && y == m_iEnemyPosY[i])
			{
				bResult = true;
				break;
			}
		}

		return bResult;
	}


	/// <summary>
	/// Falling is tested before enemies, so on a missing tile the player falls and never explodes.
	/// The check also plays the matching player animation.
	/// </summary>
	public bool CheckDeathCondition()
	{
		bool bResult = false;

		if (CheckPlayerFall())
		{
			Player.Fall();
			bResult = true;
		}
		else if (CheckEnemy(m_iPlayerPosX, m_iPlayerPosY))
		{
			Player.Explode();
			bResult = true;
		}

		return bResult;
	}


	/// <summary>
	/// Redraws until the cell holds neither the player nor an enemy, then moves the gem visual
	/// there.
	/// </summary>
	public void InstantiateNewGem()
	{
		bool bValidPos = false;
		while (bValidPos == false)
		{
			m_iGemPositionX = Random.Range(0, Width);
			m_iGemPositionY = Random.Range(0, Height);

			bValidPos = true;
			if (CheckPlayer(m_iGemPositionX, m_iGemPositionY) || CheckEnemy(m_iGemPositionX, m_iGemPositionY))
			{
				bValidPos = false;
			}
		}

		Gem.transform.localPosition = new Vector3(m_iGemPositionX * TileSize.x, 0.6f, m_iGemPositionY * TileSize.y);
	}


	/// <summary>
	/// Adds one enemy while below MaxEnemies, using slot NumEnemies and a cell clear of the gem,
	/// enemies and player; at MaxEnemies it does nothing. NumEnemies is incremented last, which
	/// makes the enemy live for the next beat A.
	/// </summary>
	public void SpawnNewEnemy()
	{
		if (NumEnemies < MaxEnemies)
		{
			bool bValidPos = false;

			while (!bValidPos)
			{
				m_iEnemyPosX[NumEnemies] = Random.Range(0, Width);
				m_iEnemyPosY[NumEnemies] = Random.Range(0, Height);

				bValidPos = true;

				if ((m_iGemPositionX == m_iEnemyPosX[NumEnemies] && m_iGemPositionY == m_iEnemyPosY[NumEnemies]) ||
					CheckEnemy(m_iEnemyPosX[NumEnemies], m_iEnemyPosY[NumEnemies]) ||
					CheckPlayer(m_iEnemyPosX[NumEnemies], m_iEnemyPosY[NumEnemies]))
				{
					bValidPos = false;
				}
			}

			Enemies[NumEnemies] = ((Transform)Instantiate(EnemyPrefab, Vector3.zero, Quaternion.identity)).GetComponent<WAH_EnemyVis>();
			Enemies[NumEnemies].transform.parent = transform;
			Enemies[NumEnemies].SetPosition(new Vector3(m_iEnemyPosX[NumEnemies] * TileSize.x, 0.85f, m_iEnemyPosY[NumEnemies] * TileSize.y));
			NumEnemies++;
			m_rAudioSource.clip = EnterClip;
			m_rAudioSource.volume = 0.5f;
			m_rAudioSource.Play();
		}
	}


	/// <summary>
	/// The gem moves before DropATile and SpawnNewEnemy run, so both avoid its new cell.
	/// </summary>
	public void CheckGemTaken()
	{
		if (CheckPlayer(m_iGemPositionX, m_iGemPositionY))
		{
			m_iScore++;
			GemTakenEmitter.transform.localPosition = new Vector3(m_iGemPositionX * TileSize.x, 0.7f, m_iGemPositionY * TileSize.y);
			GemTakenEmitter.Emit();
			InstantiateNewGem();
			UpdateScoreText();
			DropATile();
			m_rAudioSource.clip = GemClip;
			m_rAudioSource.volume = 1.0f;
			m_rAudioSource.Play();

			// Every fifth gem adds an enemy: scores 5, 10 and 15 each call SpawnNewEnemy.
			if (m_iScore % 5 == 0)
			{
				SpawnNewEnemy();
			}
		}
	}


	public void UpdateScoreText()
	{
		ScoreText.text = "Score: " + m_iScore;
	}


	/// <summary>
	/// Marks one random tile as fallen, never one under the gem, the player or an enemy, and never
	/// one already down. It keeps drawing until such a tile comes up.
	/// </summary>
	public void DropATile()
	{
		int x = 0;
		int y = 0;

		bool bValidPos = false;
		while (bValidPos == false)
		{
			x = Random.Range(0, Width);
			y = Random.Range(0, Height);

			bValidPos = true;
			if ((m_iGemPositionX == x && m_iGemPositionY == y) ||
				CheckPlayer(x, y) || CheckEnemy(x, y) || 
				Tiles[x, y].Fallen)
			{
				bValidPos = false;
			}
		}

		Tiles[x, y].Fall();
	}
}
