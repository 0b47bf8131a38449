/*
 * Plays sound effects and background music through AudioSources on its own GameObject. PlaySFX
 * maps a string id to a clip array and plays one random clip as a one-shot. World sounds play on
 * the caller's source, and each kind of UI sound plays on its own dedicated source. PlayMusic
 * fades the menu track in or out. PlaySFX returns at once while SFX is off, and PlayMusic refuses
 * to start while music is off.
 */
using UnityEngine;
using DG.Tweening;

public class SFXEngine : MonoBehaviour {
    public AudioClip[] emptySiteTapSounds;
    public AudioClip[] spawnedBuilding;
    public AudioClip[] spawnedVillager;
    public AudioClip[] spawnedWarrior;
    public AudioClip[] spawnedWarriorFemale;
    public AudioClip[] hitWarriorFemale;
    public AudioClip[] spawnedEnemy;

	public AudioClip[] deathScreams;
	public AudioClip[] deathScreamsWoman;

    public AudioClip[] warriorAbility;

    public AudioClip[] meleeSwordSounds;
    public AudioClip[] meleeSwordWhooshSounds;

    public AudioClip[] thuds;
    public AudioClip[] rockExplosions;

    public AudioClip[] footSteps;

    public AudioClip[] uiButtonClick;
    public AudioClip[] uiPopup;
    public AudioClip[] uiMessagePopup;
    public AudioClip[] uiTutorialText;

    public AudioClip gameMusic;
    public AudioClip menuMusic;

    /// <summary>
    /// Fallback source, taken from an AudioSource already on this GameObject; it may be null.
    /// </summary>
    AudioSource audioSource;
    AudioSource musicAudioSource;

    AudioSource uiButtonAudioSource;
    AudioSource uiPopupAudioSource;
    AudioSource uiMessageAudioSource;
    AudioSource uiTutorialAudioSource;

    bool isMusicPlaying;

    public static SFXEngine Instance { get; private set; }

    public void Awake() {
        Instance = this;

        // Five extra sources are added so that music and each kind of UI sound play on their own
        // channel, apart from the fallback.
        audioSource = gameObject.GetComponent<AudioSource>();

        musicAudioSource = gameObject.AddComponent<AudioSource>();
        uiButtonAudioSource = gameObject.AddComponent<AudioSource>();
        uiPopupAudioSource = gameObject.AddComponent<AudioSource>();
        uiMessageAudioSource = gameObject.AddComponent<AudioSource>();
        uiTutorialAudioSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayShootSFX(AudioSource audioSource, bool isMinion) {
        if (audioSource == null) return;
    }

    public void PlaySFX(AudioSource audioSource, string sfxId) {
        if (!Context.Me.FXManager.IsSFXOn)
            return;

        AudioClip[] clips = null;

        // An unknown id leaves clips null, which makes the call return further down without
        // playing anything.
        switch (sfxId) {
            case "SpawnedBuilding":
                clips = spawnedBuilding;
                break;

            case "SpawnedVillager":
                clips = spawnedVillager;
                break;

            case "SpawnedWarrior":
                clips = spawnedWarrior;
                break;

			case "SpawnedWarriorFemale":
				clips = spawnedWarriorFemale;
				break;

            case "SpawnedEnemy":
                clips = spawnedEnemy;
                break;

			case "HitWarriorFemale":
				clips = hitWarriorFemale;
				break;

			case "DeathScream":
				clips = deathScreams;
				break;

			case "DeathScreamWoman":
				clips = deathScreamsWoman;
				break;

			case "WarriorAbility":
				clips = warriorAbility;
				break;

			case "EmptySite":
			    clips = emptySiteTapSounds;
			    break;

            case "MeleeSword":
                clips = meleeSwordSounds;
                break;

            case "MeleeSwordWhoosh":
                clips = meleeSwordWhooshSounds;
                break;

            case "Thud":
                clips = thuds;
                break;

            // UI sounds replace the caller's source with a dedicated one.
            case "UIButtonClick":
                clips = uiButtonClick;
                audioSource = uiButtonAudioSource;
                break;

            case "UIPopup":
                clips = uiPopup;
                audioSource = uiPopupAudioSource;
                break;

            case "UIMessagePopup":
                clips = uiMessagePopup;
                audioSource = uiMessageAudioSource;
                break;
            
            case "UITutorialText":
                clips = uiTutorialText;
                audioSource = uiTutorialAudioSource;
                break;

			case "RockExplosion":
				clips = rockExplosions;
				break;

            case "SFX|FootStep":
                clips = footSteps;
                break;
        }

        // A null caller source falls back to this object's own source. If both are null, nothing
        // plays.
        if (audioSource == null) {
            audioSource = this.audioSource;
            if (audioSource == null) {
                return;
            }
        }

        if (clips == null || clips.Length == 0) return;

		// The int overload of Random.Range excludes the upper bound, so with three clips the index
		// is 0, 1 or 2.
		audioSource.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void PlayMusic(bool play) {
        // While music is off, a request to start is refused, but a request to stop still goes
        // through.
        if (!Context.Me.FXManager.IsMusicOn)
            if (play)
                return;

        if (musicAudioSource != null) {
            // DOKill(true) completes any running fade first, so the new fade starts from that
            // fade's end volume.
            musicAudioSource.DOKill(true);

            // Music starts only from a stopped state: the menu track plays from volume 0 and fades
            // to 1 over two seconds. Stopping fades the volume to 0 over two seconds.
            if (play && !isMusicPlaying) {
                musicAudioSource.clip = menuMusic;
                musicAudioSource.Play();
                musicAudioSource.volume = 0;
                musicAudioSource.DOFade(1, 2);
            }
            else if (!play && isMusicPlaying) {
                musicAudioSource.DOFade(0, 2);
            }

            // Records the requested state even when no fade ran, such as when play is requested
            // while music is already playing.
            isMusicPlaying = play;
        }
    }
}
