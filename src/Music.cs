/*
 * Keeps one music AudioSource across scenes; other scripts mute or unmute it, and Menu destroys
 * it.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
    private static Music instance;
    public AudioSource source;

    public static Music Instance
    {
        get => instance;
    }

    void Awake()
    {
        instance = this;
        source = GetComponent<AudioSource>();
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
