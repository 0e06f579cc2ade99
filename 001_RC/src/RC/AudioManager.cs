/*
 * Plays background music chosen by game state and short effects through a growing pool of
 * AudioSources, all on one instance kept across scenes. InitAudio clones the prefab once; OnEnable
 * fills the per-category maps and subscribes to option and game-state events, then startAudio
 * shuffles playlists and starts music. playOstClip, polled every half second, restarts music when
 * the category changes and moves a wrapping per-category index forward each time the music source
 * falls silent. Effects borrow a pool source that is idle and tagged SoundFree, while special
 * effects reserve one under the SoundActive tag and are re-triggered by Update each frame. Mute
 * state follows the sound options and the application's pause and focus.
 */
using System.Collections.Generic;
using UnityEngine;
using RC;

namespace RC
{
	/// <summary>
	/// The static entry points forward to the instance in instanceCache and do nothing, or return
	/// false, while it is null.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{

		public enum OSTClipsCategory
		{
			 Menu = 0
			,Constructor
			,InGame
			,Tournament
		}

		/// <summary>
		/// Ids are grouped by range: 10000s menu music, 20000s constructor, 30000s game, 40000s
		/// tournament and 50000s effects; FXClips entries are found by ClipName.
		/// </summary>
		public enum ClipNameID
		{

			MenuOST_1				=10000
			,MenuOST_2				=10001
			,ConstructorOST_1		=20000
			,GameOST_1				=30000
			,GameOST_2				=30001
			,TournamentOST_1		=40000

			,Click_base				=50000
			,Click_clothes			=50001
			,Click_getpart			=50002
			,Click_putpart			=50003
			,Click_sold				=50004
			,Loot_battary			=50005
			,Loot_checkpoint		=50006
			,Loot_coins				=50007
			,Loot_dropbox			=50008
			,Loot_newrecord			=50009
			,Part_boost				=50010
			,Part_crash				=50011
			,Part_energylow			=50012
			,Part_explosion			=50013
			,Part_hithead			=50014
			,Part_metallbox			=50015
			,Part_motorA			=50016
			,Part_motorB			=50017
			,Part_motorC			=50018
			,Part_otherHitGround	=50019
			,Part_otherHitPart		=50020
			,Part_sleightBell		=50021
			,Part_smithersHit		=50022
			,Part_wheelgroundHit	=50023
			,UI_LevelEndFail		=50024
			,UI_LevelEndFinish		=50025
			,Part_energylowlong		=50027
		}

		/// <summary>
		/// Looping effects that keep a reserved pool source between PlaySpecialFx and
		/// StopSpecialFx; Update keeps them sounding.
		/// </summary>
		public enum SpecialAudioEffect
		{
			 BoostFx = 0
			,FlightFx
			,MotorFx
		}

		[SerializeField]
		private AudioSource fxAudioSourcePref;
		/// <summary>
		/// The only music source; its mute flag also decides whether playOstClip stops or starts
		/// tracks.
		/// </summary>
		[SerializeField]
		private AudioSource ostAudioSource;

		[SerializeField]
		private List<AudioClipExt> FXClips = new List<AudioClipExt>();
		[SerializeField]
		private List<AudioClipExt> MenuOSTClips = new List<AudioClipExt>();
		[SerializeField]
		private List<AudioClipExt> ConstructorOSTClips = new List<AudioClipExt>();
		[SerializeField]
		private List<AudioClipExt> GameOSTClips = new List<AudioClipExt>();
		[SerializeField]
		private List<AudioClipExt> TournamentOSTClips = new List<AudioClipExt>();

		/// <summary>
		/// Index of the next clip to play in each category, filled in OnEnable and advanced with
		/// wraparound by playOstClip.
		/// </summary>
		private Dictionary<OSTClipsCategory, int> indexOfClipInCategory 
			= new Dictionary<OSTClipsCategory, int>();
		private Dictionary<OSTClipsCategory, List<AudioClipExt>> listOfClipsPerCategory 
			= new Dictionary<OSTClipsCategory, List<AudioClipExt>>();

		/// <summary>
		/// Grows on demand in getVacantAudioSource; each source lives on a child object of this
		/// manager and is never removed from the list.
		/// </summary>
		private List<AudioSource> poolOfFxAudioSources = new List<AudioSource>();

		/// <summary>
		/// Whether each special effect should keep sounding; specialEffectSource holds the pool
		/// source reserved for it.
		/// </summary>
		private Dictionary<SpecialAudioEffect, bool> activeSpecialEffect 
			= new Dictionary<SpecialAudioEffect, bool>();
		private Dictionary<SpecialAudioEffect, AudioSource> specialEffectSource 
			= new Dictionary<SpecialAudioEffect, AudioSource>();

		/// <summary>
		/// Instances come from Instantiate in InitAudio, not from this constructor.
		/// </summary>
		private AudioManager()
		{
			
		}

		/// <summary>
		/// activeOSTCategory is set by gameStateChanged; activeOSTCategoryOld is the category
		/// playOstClip last switched to, and both start at Menu.
		/// </summary>
		private OSTClipsCategory activeOSTCategory;
		private OSTClipsCategory activeOSTCategoryOld;

		/// <summary>
		/// Flipped by StartControlFxAudio and StopControlFxAudio; each real change stops every
		/// effect.
		/// </summary>
		public static bool controlFxAudioEnabled;

		private static AudioManager instanceCache;

		/// <summary>
		/// Write-only; when true it lets plaingFlightFx play even while the event it checks is not
		/// active.
		/// </summary>
		public static bool PlayAnywayFlightFx
		{

			set
			{
				playAnywayFlightFx = value;
			}
		}

		private static bool playAnywayFlightFx = false;

		public static AudioManager Instance
		{

			get
			{
				return instanceCache;
			}
		}

		/// <summary>
		/// Clones the given prefab only on the first call; later calls change nothing, so the first
		/// prefab passed is the one used.
		/// </summary>
		public static void InitAudio(AudioManager audioManager)
		{

			if (instanceCache == null)
			{

				AudioManager newInstance = Instantiate(audioManager) as AudioManager;

				instanceCache = newInstance;
			}
		}

		private void Start()
		{
			 // Polls twice a second, so a new track starts within about half a second after the
			 // current one ends or the category changes.
			 InvokeRepeating("playOstClip", 0.0f, 0.5f);
		}

		private void OnEnable()
		{
			// Dictionary.Add throws on an existing key, so this setup expects to run once per
			// instance.
			indexOfClipInCategory.Add(OSTClipsCategory.Menu, 0);
			indexOfClipInCategory.Add(OSTClipsCategory.Constructor, 0);
			indexOfClipInCategory.Add(OSTClipsCategory.InGame, 0);
			indexOfClipInCategory.Add(OSTClipsCategory.Tournament, 0);

			listOfClipsPerCategory.Add(OSTClipsCategory.Menu, 			MenuOSTClips);
			listOfClipsPerCategory.Add(OSTClipsCategory.Constructor, 	ConstructorOSTClips);
			listOfClipsPerCategory.Add(OSTClipsCategory.InGame, 		GameOSTClips);
			listOfClipsPerCategory.Add(OSTClipsCategory.Tournament, 	TournamentOSTClips);

			// Undone in OnDisable, so the option and game-state events stop reaching this instance
			// while it is disabled.
			CoreDataOptions.soundEffectActiveCacheWasChanged 	+= soundEffectStateChanged;
			CoreDataOptions.soundMusicActiveWasChanged 			+= soundMusicStateChanged;
			CoreData.GameStateChanged							+= gameStateChanged;

			// Runs after the maps are filled, because playOstClip reads them straight away.
			startAudio();
		}

		private void Update()
		{
			plaingMotorFx();
			plaingBoostFx();
			plaingFlightFx();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// Pausing mutes everything; resuming restores each mute from the options rather than
			// unmuting both outright.
			if(pauseStatus)
			{
				PauseAudio();
			}
			else
			{
				PlayAudio();
			}
		}

		private void OnApplicationFocus(bool focusStatus)
		{
			if(focusStatus)
			{
				PlayAudio();
			}
			else
			{
				PauseAudio();
			}
		}

		private void OnDisable()
		{
			// Mutes before unsubscribing.
			PauseAudio();

			CoreDataOptions.soundEffectActiveCacheWasChanged 	-= soundEffectStateChanged;
			CoreDataOptions.soundMusicActiveWasChanged 			-= soundMusicStateChanged;
			CoreData.GameStateChanged							-= gameStateChanged;
		}

		private void OnApplicationQuit()
		{
			PauseAudio();
		}

		private void soundEffectStateChanged()
		{
			setMuteForFx(!CoreDataOptions.soundEffectActive);
		}

		private void soundMusicStateChanged()
		{
			setMuteForAudio(!CoreDataOptions.soundMusicActive);
		}

		/// <summary>
		/// Only sets the category; the music itself changes on the next playOstClip poll. States
		/// not listed keep the current category.
		/// </summary>
		private void gameStateChanged(object sender, System.EventArgs e)
		{
			if(Instance == null)
			{
				return;
			}

			switch(CoreData.gameState)
			{
				case CoreData.GameState.mainMenu:
				case CoreData.GameState.startLoadingMenu:
					activeOSTCategory = OSTClipsCategory.Menu;
					break;
				
				case CoreData.GameState.carBuild:
				case CoreData.GameState.roverBuilderMenu:
					activeOSTCategory = OSTClipsCategory.Constructor;
					break;
				
				case CoreData.GameState.startGame:
					// At game start, the Tournament mode gets its own music and every other mode
					// uses InGame.
					switch(CoreData.gameMode.Id)
					{
						case CoreData.GameModeId.Tournament:
							activeOSTCategory = OSTClipsCategory.Tournament;
							break;
						
						default:
							activeOSTCategory = OSTClipsCategory.InGame;
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Matching is by clip asset name against playing pool sources, so a muted source that is
		/// still playing counts as active.
		/// </summary>
		public static bool IsFxActive(ClipNameID clipName)
		{
			if(Instance == null)
			{
				return false;
			}

			return Instance.isFxActive(clipName);
		}

		public static void PlayFx(ClipNameID clipName)
		{
			if(Instance == null)
			{
				return;
			}

			// Effects are dropped while the scene cross-fade is running.
			if(SceneSwitcher.CrossFadeActive)
			{
				return;
			}
			
			Instance.playFx(clipName);
		}

		public static void StopFx(ClipNameID clipName)
		{
			if(Instance == null)
			{
				return;
			}

			Instance.stopFx(clipName);
		}

		public static void PlayLootFx(BaseLoot.LootType lootType)
		{
			if(Instance == null)
			{
				return;
			}

			if(SceneSwitcher.CrossFadeActive)
			{
				return;
			}
			
			// Loot types not listed below fall back to the coin sound.
			ClipNameID cnfx = ClipNameID.Loot_coins;

			switch(lootType)
			{
				case BaseLoot.LootType.Battary:
					cnfx = ClipNameID.Loot_battary;
					break;
				
				case BaseLoot.LootType.DropBox:
					cnfx = ClipNameID.Loot_dropbox;
					break;
				
				case BaseLoot.LootType.Money01:
				case BaseLoot.LootType.Money03:
				case BaseLoot.LootType.Money05:
				case BaseLoot.LootType.Pumpkin:
				case BaseLoot.LootType.Token:
					cnfx = ClipNameID.Loot_coins;
					break;
			}

			// stopFx mutes any copy already playing and playFx takes a different free source, so a
			// repeated pickup is heard once, from the start.
			Instance.stopFx(cnfx);
			Instance.playFx(cnfx);
		}

		/// <summary>
		/// The default force of -1 plays at the clip's own volume; any other value scales the
		/// volume in playHitFx.
		/// </summary>
		public static void PlayHitFx(ClipNameID clipName, float force = -1.0f)
		{
			if(Instance == null)
			{
				return;
			}

			if(SceneSwitcher.CrossFadeActive)
			{
				return;
			}
			
			Instance.playHitFx(clipName, force);
		}

		public static void PauseAudio()
		{
			if(Instance == null)
			{
				return;
			}

			Instance.setMuteForFx(true);
			Instance.setMuteForAudio(true);
		}

		public static void PlayAudio()
		{
			if(Instance == null)
			{
				return;
			}

			// Restores mutes from the options instead of unmuting both sources.
			Instance.setMuteForFx(!CoreDataOptions.soundEffectActive);
			Instance.setMuteForAudio(!CoreDataOptions.soundMusicActive);
		}

		public static void PlaySpecialFx(SpecialAudioEffect spFx)
		{
			if(Instance == null)
			{
				return;
			}

			Instance.playSpecialFx(spFx);
		}

		public static void StopSpecialFx(SpecialAudioEffect spFx)
		{
			if(Instance == null)
			{
				return;
			}

			Instance.stopSpecialFx(spFx);
		}
		
		public static void StartControlFxAudio()
		{
			if(Instance == null)
			{
				return;
			}

			// Only a real change of the flag reaches turnOffAllFx; a repeated call returns early.
			if(!controlFxAudioEnabled)
			{
				controlFxAudioEnabled = true;
			}
			else
			{
				return;
			}
			
			Instance.turnOffAllFx();
		}

		public static void StopControlFxAudio()
		{
			if(Instance == null)
			{
				return;
			}

			if(controlFxAudioEnabled)
			{
				controlFxAudioEnabled = false;
			}
			else
			{
				return;
			}
			
			Instance.turnOffAllFx();
		}

		private void startAudio()
		{
			// Shuffle is applied to the menu, game and constructor lists; tournament clips keep
			// their inspector order.
			MenuOSTClips = MenuOSTClips.Shuffle();

			GameOSTClips = GameOSTClips.Shuffle();

			ConstructorOSTClips = ConstructorOSTClips.Shuffle();

			// Keeps the manager, and the pool sources under it, alive across scene loads.
			DontDestroyOnLoad(gameObject);

			PlayAudio();

			// Starts the first track now, before Start sets up the repeating poll.
			playOstClip();
		}

		private void playOstClip()
		{
			int indexOfClip = 0;

			// Reads the saved index first; a category missing from either map logs a warning and
			// plays nothing.
			if(indexOfClipInCategory.ContainsKey(activeOSTCategory))
			{
				indexOfClip = indexOfClipInCategory[activeOSTCategory];
			}
			else
			{
				Debug.LogWarning("AudioManager.playOstClip : category " + activeOSTCategory + " not registered.");
				return;
			}

			if(!listOfClipsPerCategory.ContainsKey(activeOSTCategory))
			{
				Debug.LogWarning("AudioManager.playOstClip : category clips " + activeOSTCategory + " not added.");
				return;
			}

			// A switch stops the current track only while music is unmuted; when muted, the old
			// category stays recorded and the switch happens once music is unmuted.
			if(activeOSTCategoryOld != activeOSTCategory && !ostAudioSource.mute)
			{
				ostAudioSource.Stop();
				activeOSTCategoryOld = activeOSTCategory;
			}

			// Each category list needs at least one clip, since the saved index is read without a
			// count check. Example: 3 clips and index 2 plays clip 2 and stores 0.
			if(!ostAudioSource.mute && !ostAudioSource.isPlaying)
			{
				AudioClipExt cl = listOfClipsPerCategory[activeOSTCategory][indexOfClip];
				// usePitch true keeps the source's pitch, and isAudioClip true takes the mute from
				// the music option.
				playTrack(ostAudioSource, cl, 0.0f, false, true);

				indexOfClip++;
				indexOfClip = (indexOfClip >= listOfClipsPerCategory[activeOSTCategory].Count ) ? 0 : indexOfClip;
				indexOfClipInCategory[activeOSTCategory] = indexOfClip;
			}

		}

		private void playHitFx(ClipNameID clipName, float force = -1.0f)
		{
			// A source is taken, and may be created, before the clip is looked up, even if no clip
			// matches.
			AudioSource audioSrc = getVacantAudioSource();

			foreach( AudioClipExt cl in FXClips )
			{
				if(cl.ClipName == clipName)
				{
					float minForce 		= 10.0f;
					float maxForce 		= 20.0f;
					float minVolume 	= 0.2f;
					float cachedVolume 	= cl.Volume;

					// Example: force 15 on a clip of volume 1 gives percent 0.5 and volume 0.5 ×
					// 0.8 = 0.4; force 12 gives 0.16, raised to 0.2; below 10 nothing plays; above
					// 20 playTrack caps the volume at 1.
					if(force != -1.0f)
					{
						if(force < minForce)
						{
							return;
						}

						float percent = (force - minForce) / (maxForce - minForce);
						float tempVolume = percent * (cachedVolume - minVolume);
							  tempVolume = tempVolume < minVolume ? minVolume : tempVolume;
						

						// Overwrites the shared clip's Volume only until playTrack has copied it
						// to the source, then restores it below.
						cl.Volume = tempVolume;
					}

					playTrack(audioSrc, cl);

					cl.Volume = cachedVolume;
					
					return;
				}
			}
		}	

		private bool isFxActive(ClipNameID clipName)
		{
			foreach( AudioClipExt cl in FXClips )
			{
				if(cl.ClipName == clipName)
				{
					foreach( AudioSource audioSrc in poolOfFxAudioSources)
					{
						if(audioSrc.isPlaying && audioSrc.clip.name.Equals(cl.Clip.name))
						{
							return true;
						}
					}					
				}
			}

			return false;
		}

		private void playFx(ClipNameID clipName)
		{
			AudioSource audioSrc = getVacantAudioSource();

			foreach( AudioClipExt cl in FXClips )
			{
				if(cl.ClipName == clipName)
				{
					playTrack(audioSrc, cl);

					return;
				}
			}
		}

		/// <summary>
		/// Mutes matching sources instead of stopping them, so they stay busy and are not handed
		/// out until their clip ends.
		/// </summary>
		private void stopFx(ClipNameID clipName)
		{
			foreach( AudioClipExt cl in FXClips )
			{
				if(cl.ClipName == clipName)
				{
					foreach( AudioSource audioSrc in poolOfFxAudioSources)
					{
						if(audioSrc.isPlaying && audioSrc.clip.name.Equals(cl.Clip.name))
						{
							audioSrc.mute = true;
						}
					}					
				}
			}
		}

		/// <summary>
		/// Loads a clip into a source with pitch clamped to -3..3, volume to 0..1 and start time to
		/// 0..clip length, where an offset past the end restarts at 0. Loop is always off, so
		/// callers repeat a clip by calling again.
		/// </summary>
		private void playTrack
			(
				AudioSource audioSource, 
				AudioClipExt audioClip, 
				float startState = 0.0f, 
				bool usePitch = false, 
				bool isAudioClip = false
			)
		{
			if(audioClip == null)
			{
				return;
			}

			// When usePitch is false the clip's own pitch is applied; when true the source keeps
			// its current pitch.
			if(!usePitch)
			{

				audioSource.pitch = audioClip.Pitch;

				audioSource.pitch = audioSource.pitch < -3.0f ? -3.0f : audioSource.pitch;
				audioSource.pitch = audioSource.pitch > 3.0f ? 3.0f : audioSource.pitch;

			}

			audioSource.clip = audioClip.Clip;

			audioSource.volume = audioClip.Volume < 0.0f ? 0.0f : audioClip.Volume;
			audioSource.volume = audioSource.volume > 1.0f ? 1.0f : audioSource.volume;

			audioSource.time = startState < 0.0f ? 0.0f : startState;
			audioSource.time = audioSource.time > audioClip.Clip.length ? 0.0f : audioSource.time;

			audioSource.loop = false;

			if(isAudioClip)
			{
				audioSource.mute = !CoreDataOptions.soundMusicActive;	
			}
			else
			{
				audioSource.mute = !CoreDataOptions.soundEffectActive;
			}
			
			audioSource.Play();
		}

		/// <summary>
		/// Only reserves a source; tagging it SoundActive hides it from getVacantAudioSource, and
		/// the plaing methods in Update start the sound.
		/// </summary>
		private void playSpecialFx(SpecialAudioEffect spFx)
		{
			if(activeSpecialEffect.ContainsKey(spFx) && activeSpecialEffect[spFx])
			{
				return;
			}

			activeSpecialEffect[spFx] = true;
			specialEffectSource[spFx] = getVacantAudioSource();
			specialEffectSource[spFx].tag = TagPresets.SoundActive;
		}

		/// <summary>
		/// Returns the reserved source to the pool by stopping it and tagging it SoundFree again.
		/// </summary>
		private void stopSpecialFx(SpecialAudioEffect spFx)
		{
			if(activeSpecialEffect.ContainsKey(spFx))
			{
				activeSpecialEffect[spFx] = false;
			}
			
			if(specialEffectSource.ContainsKey(spFx))
			{
				specialEffectSource[spFx].mute = true;
				specialEffectSource[spFx].Stop();
				specialEffectSource[spFx].tag = TagPresets.SoundFree;
				specialEffectSource.Remove(spFx);
			}
		}

		private void setMuteForFx(bool mute)
		{
			foreach(AudioSource audioSrc in poolOfFxAudioSources)
			{
				if(audioSrc != null)
				{
					audioSrc.mute = mute;
					// Also resets pitch to 1, so a speed-based motor pitch lasts only until the
					// next Update sets it again.
					audioSrc.pitch = 1.0f;
				}
			}
		}

		private void setMuteForAudio(bool mute)
		{
			if(ostAudioSource != null)
			{
				ostAudioSource.mute = mute;
				ostAudioSource.pitch = 1.0f;
			}

		}

		/// <summary>
		/// Frees every pool source and drops all special-effect bookkeeping, so special effects
		/// must be started again afterwards.
		/// </summary>
		private void turnOffAllFx()
		{
			foreach(AudioSource audioSrc in poolOfFxAudioSources)
			{
				audioSrc.Stop();
				audioSrc.tag = TagPresets.SoundFree;
			}

			activeSpecialEffect.Clear();
			specialEffectSource.Clear();
		}

		/// <summary>
		/// A source is vacant when idle and tagged SoundFree; a reused one is reset to defaults.
		/// Otherwise a new source is made, tagged free and parented here so it survives scene
		/// loads.
		/// </summary>
		private AudioSource getVacantAudioSource()
		{
			foreach(AudioSource audioSrc in poolOfFxAudioSources)
			{
				if(!audioSrc.isPlaying && audioSrc.tag.Equals(TagPresets.SoundFree))
				{
					audioSrc.pitch 	= 1.0f;
					audioSrc.volume	= 1.0f;
					audioSrc.time 	= 0.0f;
					audioSrc.mute 	= !CoreDataOptions.soundEffectActive;

					return audioSrc;
				}
			}

			GameObject vacantAudioSourceObject = new GameObject("FxAudioSource");

			AudioSource newAudioSrc = vacantAudioSourceObject.AddComponent<AudioSource>();

			vacantAudioSourceObject.transform.parent = gameObject.transform;

			poolOfFxAudioSources.Add(newAudioSrc);

			newAudioSrc.tag = TagPresets.SoundFree;

			return newAudioSrc;
		}

		private void plaingMotorFx()
		{
			if(!activeSpecialEffect.ContainsKey(SpecialAudioEffect.MotorFx))
			{
				return;
			}

			if(!specialEffectSource.ContainsKey(SpecialAudioEffect.MotorFx))
			{
				return;
			}

			if(specialEffectSource[SpecialAudioEffect.MotorFx] == null)
			{
				return;
			}

			if(CoreData.gameState != CoreData.GameState.gameRuning)
			{
				return;
			}

			AudioClipExt cl = null;

			// The loop keeps scanning after a match, so the last FXClips entry with this id wins.
			foreach(AudioClipExt s_cl in FXClips)
			{
				if(s_cl.ClipName == ClipNameID.Part_motorB)
				{
					cl = s_cl;

					continue;
				}
			}

			if(cl == null)
			{
				return;
			}

			// A muted reserved source is left alone, so the motor neither restarts nor changes
			// pitch while effects are muted.
			if(activeSpecialEffect[SpecialAudioEffect.MotorFx] && !specialEffectSource[SpecialAudioEffect.MotorFx].mute)
			{
				// Example: a speed of -25 gives pitch 2.5. A restart through playTrack with
				// usePitch false applies the clip's pitch until the next frame sets this value
				// again.
				float tempPitch = Mathf.Abs( CarBlackBox.speed / 10.0f );
				specialEffectSource[SpecialAudioEffect.MotorFx].pitch = tempPitch;

				if(!specialEffectSource[SpecialAudioEffect.MotorFx].isPlaying)
				{
					playTrack(specialEffectSource[SpecialAudioEffect.MotorFx], cl, 0.0f, false);
				}
				else         
				{
					// Restarts 5 ms before the end so the motor loops with no silent gap.
					if(specialEffectSource[SpecialAudioEffect.MotorFx].time >= (cl.Clip.length - 0.005f))
					{
						playTrack(specialEffectSource[SpecialAudioEffect.MotorFx], cl, 0.0f, false);
					}
				}
			}
		}

		private void plaingBoostFx()
		{
			if(!activeSpecialEffect.ContainsKey(SpecialAudioEffect.BoostFx))
			{
				return;
			}

			if(!specialEffectSource.ContainsKey(SpecialAudioEffect.BoostFx))
			{
				return;
			}

			if(specialEffectSource[SpecialAudioEffect.BoostFx] == null)
			{
				return;
			}

			if(CoreData.gameState != CoreData.GameState.gameRuning)
			{
				return;
			}

			AudioClipExt cl = null;

			foreach(AudioClipExt s_cl in FXClips)
			{
				if(s_cl.ClipName == ClipNameID.Part_boost)
				{
					cl = s_cl;

					continue;
				}
			}

			if(cl == null)
			{
				return;
			}

			if(activeSpecialEffect[SpecialAudioEffect.BoostFx] && !specialEffectSource[SpecialAudioEffect.BoostFx].mute)
			{
				if(!specialEffectSource[SpecialAudioEffect.BoostFx].isPlaying)
				{
					// Boost starts 0.1 s in, and once within 0.5 s of the end jumps back to 2.3 s,
					// repeating the middle part; on a clip shorter than 2.3 s playTrack starts it
					// from 0 instead.
					playTrack(specialEffectSource[SpecialAudioEffect.BoostFx], cl, 0.1f, false);
				}
				else         
				{
					if(specialEffectSource[SpecialAudioEffect.BoostFx].time >= (cl.Clip.length - 0.5f))
					{
						playTrack(specialEffectSource[SpecialAudioEffect.BoostFx], cl, 2.3f, false);
					}
				}
			}

		}

		private void plaingFlightFx()
		{
			if(!activeSpecialEffect.ContainsKey(SpecialAudioEffect.FlightFx))
			{
				return;
			}

			if(!specialEffectSource.ContainsKey(SpecialAudioEffect.FlightFx))
			{
				return;
			}

			if(specialEffectSource[SpecialAudioEffect.FlightFx] == null)
			{
				return;
			}

			// The flight sound plays only while the named event is active or PlayAnywayFlightFx
			// was set true.
			if(!CoreData.EventActive("Xmas2015") && !playAnywayFlightFx)
			{
				return;
			}	

			if(CoreData.gameState != CoreData.GameState.gameRuning)
			{
				return;
			}

			AudioClipExt cl = null;

			foreach(AudioClipExt s_cl in FXClips)
			{
				if(s_cl.ClipName == ClipNameID.Part_sleightBell)
				{
					cl = s_cl;

					continue;
				}
			}

			if(cl == null)
			{
				return;
			}

			if(activeSpecialEffect[SpecialAudioEffect.FlightFx] && !specialEffectSource[SpecialAudioEffect.FlightFx].mute)
			{
				if(!specialEffectSource[SpecialAudioEffect.FlightFx].isPlaying)
				{
					playTrack(specialEffectSource[SpecialAudioEffect.FlightFx], cl, 0.0f, false);
				}
				else         
				{
					// Restarts 0.755 s before the end of the clip.
					if(specialEffectSource[SpecialAudioEffect.FlightFx].time >= (cl.Clip.length - 0.755f))
					{
						playTrack(specialEffectSource[SpecialAudioEffect.FlightFx], cl, 0.0f, false);
					}
				}
			}
		}

	}

}
