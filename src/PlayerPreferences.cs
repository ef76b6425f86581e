/*
 * Stores the player's progress and options in PlayerPrefs under the string keys below and reads
 * them back. Progress is taken from the PlayerController and UIManager on the same object and
 * saved on pause, on game over and on destroy. Volumes are saved only on destroy. Each getter
 * returns a default when its key is absent: record 0, one unlocked ship, ship 0, music 0.4, sound
 * 0.8, checkpoint 0 and tutorial not shown.
 */
using UnityEngine;

public class PlayerPreferences : MonoBehaviour 
{
	public static string str_record = "record";
	public static string str_unlockedShips = "unlockedShips";
	public static string str_spaceshipId = "spaceshipId";
	public static string str_lastCheckpoint = "lastCheckpoint";
	public static string str_tutorial = "tutorial";
	public static string str_musicVolume = "musicVolume";
	public static string str_soundVolume = "soundVolume";

	private PlayerController  		scr_playerController;
	private PlayerPreferences		scr_playerPreferences;
	private UIManager				scr_uiManager;

	private void Start()
	{
		GetReferences();
		SubscribeEvents();
	}

	private void GetReferences()
	{
		scr_playerController = GetComponent<PlayerController>();
		scr_uiManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
	}

	private void SubscribeEvents()
	{
		UIManager.GamePause 	+= SavePrefs;
		PlayerController.GameOver 	+= SavePrefs;
	}

	private void OnDestroy()
	{
		// Saves at teardown too, so progress made after the last pause or game over is kept.
		SavePrefs();
		SaveOptions();
		UnsubscriveEvents();
	}

	private void SaveOptions()
	{
		PlayerPrefs.SetFloat(str_musicVolume, scr_uiManager.musicVolume);
		PlayerPrefs.SetFloat(str_soundVolume, scr_uiManager.soundVolume);
	}

	private void UnsubscriveEvents()
	{
		UIManager.GamePause		-= SavePrefs;
		PlayerController.GameOver 	-= SavePrefs;
	}

	private void SavePrefs()
	{
		// PlayerPrefs holds ints, so the record is cast here and cast back to uint in GetRecord.
		PlayerPrefs.SetInt(str_record, (int)scr_playerController.record);
		PlayerPrefs.SetInt(str_unlockedShips, scr_uiManager.unlockedSpacehips);
		PlayerPrefs.SetInt(str_spaceshipId, scr_playerController.currentSpaceship);
		PlayerPrefs.SetInt(str_lastCheckpoint, scr_playerController.lastCheckpoint);
		// Stored as 1 or 0. IsTutorialShown treats only 1 as shown.
		PlayerPrefs.SetInt(str_tutorial, scr_playerController.isTutorialShown ? 1 : 0);
	}

	public uint GetRecord()
	{
		if(PlayerPrefs.HasKey(str_record))
			return (uint)PlayerPrefs.GetInt(str_record);

		else
			return 0;
	}

	public static int GetNumberofUnlockedShips()
	{
		if(PlayerPrefs.HasKey(str_unlockedShips))
			return PlayerPrefs.GetInt(str_unlockedShips);

		else
			return 1;
	}

	public static int GetSpaceShipId()
	{
		if(PlayerPrefs.HasKey(str_spaceshipId))
			return PlayerPrefs.GetInt(str_spaceshipId);

		else
			return 0;
	}

	public static float GetMusicVolume()
	{
		if(PlayerPrefs.HasKey(str_musicVolume))
			return PlayerPrefs.GetFloat(str_musicVolume);

		else
			return 0.4f;
	}

	public static float GetSoundVolume()
	{
		if(PlayerPrefs.HasKey(str_soundVolume))
			return PlayerPrefs.GetFloat(str_soundVolume);

		else
			return 0.8f;
	}

	public static int GetLastCheckpoint()
	{
		if(PlayerPrefs.HasKey(str_lastCheckpoint))
			return PlayerPrefs.GetInt(str_lastCheckpoint);
		
		else
			return 0;
	}

	public static bool IsTutorialShown()
	{
		if(PlayerPrefs.HasKey(str_tutorial))
			return PlayerPrefs.GetInt(str_tutorial) == 1;
		
		else
			return false;
	}
}
