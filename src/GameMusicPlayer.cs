/*
 * Keeps one copy reachable through Instance and switches the AudioSource on the same object
 * between the looping gameplay clip and the one-time game-over clip; both public methods go
 * through PlayMusic.
 */
using UnityEngine;

/// <summary>
/// Plays the looping gameplay music and, at game over, the game-over music on its AudioSource.
/// </summary>
public class GameMusicPlayer : MonoBehaviour
{
    public static GameMusicPlayer Instance;

    [Header("Музыка")]
    public AudioClip gameplayMusic;
    public AudioClip gameOverMusic;

    private AudioSource audioSource;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        audioSource = GetComponent<AudioSource>();
    }

    public void PlayGameplayMusic()
    {
        PlayMusic(gameplayMusic, true);
    }

    public void PlayGameOverMusic()
    {
        PlayMusic(gameOverMusic, false);
    }

    private void PlayMusic(AudioClip clip, bool loop)
    {
        // Nothing plays if the object has no AudioSource or the clip field was left empty.
        if (audioSource == null || clip == null) return;

        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.Play();
    }
}
