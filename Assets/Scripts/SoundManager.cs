/*
 * Plays looping music and one-shot effects through two AudioSources that Awake adds, so Awake must
 * run before any Play call. The enum overloads only cast to an index into the clip arrays. Volume
 * is read from the shared SoundVolume only when a sound starts: mute gives 0, and music already
 * playing the asked clip keeps its old volume.
 */
using UnityEngine;

/// <summary>
/// BGMとSEを再生するシングルトン・クラス
/// </summary>
public class SoundManager : SMonoBehaviour<SoundManager> {
	public enum SE { Tap = 0 }
	public enum BGM { Title = 0 }

	/// <summary>BGM: 0 タイトル, 1 ステージ</summary>
	public AudioClip[] BGMClips;
	/// <summary>SE: 0 タップ, 1 戻る, 2 ブロック着地, 3 死亡, 4 6A着地, 5 クリア, 6 8A着地・爆発, 7 破片</summary>
	public AudioClip[] SEClips;
	public SoundVolume volume = new SoundVolume();

	private AudioSource bgmSource;
	private AudioSource seSource;

	void Awake() {
		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;
		seSource = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>BGMをループ再生する。再生中の曲を指定した場合はそのまま流す</summary>
	public void PlayBGM(int index) {
		if (bgmSource.isPlaying && bgmSource.clip == BGMClips[index]) {
			return;
		}
		bgmSource.Stop();
		bgmSource.clip = BGMClips[index];
		bgmSource.volume = volume.Mute ? 0f : volume.BGM;
		bgmSource.Play();
	}

	public void PlayBGM(BGM bgm) {
		PlayBGM((int)bgm);
	}

	/// <summary>SEを一度だけ再生する</summary>
	public void PlaySE(int index) {
		seSource.PlayOneShot(SEClips[index], volume.Mute ? 0f : volume.SE);
	}

	public void PlaySE(SE se) {
		PlaySE((int)se);
	}
}
