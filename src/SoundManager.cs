using UnityEngine;

/// <summary>
/// Plays one-shot sound effects at a point in the scene.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    [Header("Звуки эффектов")]
    public AudioClip explosionSound;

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
    }

    // Создает временный источник звука в точке и удаляет его, когда клип доиграет
    public void PlaySFX(AudioClip clip, Vector3 position, float volume)
    {
        if (clip == null) return;

        GameObject sfxObject = new GameObject("SFX_" + clip.name);
        sfxObject.transform.position = position;

        AudioSource source = sfxObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.Play();

        Destroy(sfxObject, clip.length);
    }
}
