using UnityEngine;

// The game's sound board: effects play on this object's AudioSource at the sfx volume,
// the intro music is the main camera's AudioSource.
public class Sounds : MonoBehaviour
{
	public static Sounds Instance;

	public AudioClip ballBounceS;
	public AudioClip ballBounceM;
	public AudioClip ballBounceL;
	public AudioClip ballLandS;
	public AudioClip ballLandM;
	public AudioClip ballLandL;
	public AudioClip ballEaten;
	public AudioClip ballExplodes;
	public AudioClip ballFight;
	public AudioClip ballInTank;
	public AudioClip ballMerge;
	public AudioClip ballSwells;
	public AudioClip phantomThrow;
	public AudioClip secretAppears;
	public AudioClip tankRotation;
	public AudioClip thunder;
	public AudioClip tileRefuse;
	public AudioClip yourTurn;
	public AudioClip achievementPopup;
	public AudioClip mouseClick;
	public AudioClip mouseRollover;
	public AudioClip sliderSound;
	public AudioSource ingameMusicChannel;
	public AudioSource gameOverChannel;

	private void Awake()
	{
		Instance = this;
	}

	private void Play(AudioClip clip)
	{
		AudioSource source = audio;
		if (clip != null && source != null)
		{
			source.clip = clip;
			source.volume = OptionsManager.Instance.SfxVolume;
			source.Play();
		}
	}

	private void Stop(AudioSource channel)
	{
		if (channel != null)
		{
			channel.Stop();
		}
	}

	public AudioSource FindIntroMusicChannel()
	{
		return Camera.main != null ? Camera.main.audio : null;
	}

	public void PlayIntroMusic()
	{
		AudioSource channel = FindIntroMusicChannel();
		if (channel != null)
		{
			channel.volume = OptionsManager.Instance.MusicVolume;
			channel.Play();
		}
	}

	public void StopIntroMusic() { Stop(FindIntroMusicChannel()); }
	public void StopIngameMusic() { Stop(ingameMusicChannel); }
	public void StopGameOverSounds() { Stop(gameOverChannel); }

	public void PlayBallBounceS() { Play(ballBounceS); }
	public void PlayBallBounceM() { Play(ballBounceM); }
	public void PlayBallBounceL() { Play(ballBounceL); }
	public void PlayBallLandS() { Play(ballLandS); }
	public void PlayBallLandM() { Play(ballLandM); }
	public void PlayBallLandL() { Play(ballLandL); }
	public void PlayBallEaten() { Play(ballEaten); }
	public void PlayBallExplodes() { Play(ballExplodes); }
	public void PlayBallFight() { Play(ballFight); }
	public void PlayBallInTank() { Play(ballInTank); }
	public void PlayBallMerge() { Play(ballMerge); }
	public void PlayBallSwells() { Play(ballSwells); }
	public void PlayPhantomThrow() { Play(phantomThrow); }
	public void PlaySecretAppears() { Play(secretAppears); }
	public void PlayTankRotation() { Play(tankRotation); }
	public void PlayThunder() { Play(thunder); }
	public void PlayTileRefuse() { Play(tileRefuse); }
	public void PlayYourTurn() { Play(yourTurn); }
	public void PlayAchievementPopup() { Play(achievementPopup); }
	public void PlayMouseClick() { Play(mouseClick); }
	public void PlayMouseRollover() { Play(mouseRollover); }
	public void PlaySliderSound() { Play(sliderSound); }
}
