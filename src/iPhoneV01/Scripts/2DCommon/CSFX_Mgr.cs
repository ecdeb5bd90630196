/*
 * Plays sound effects as one-shots through a static Play. The first component to wake receives
 * every Play call.
 */
using UnityEngine;

public class CSFX_Mgr : MonoBehaviour 
{
	public AudioSource m_audio;
	
	private static CSFX_Mgr g_instance;
	
	public void Awake()
	{
		if ( g_instance == null )
		{
			g_instance = this;
		}
		else
		{
			// Later duplicates remove only this component. Play fails if no instance has woken.
			Destroy(this);
		}
	}
	
	public void play(AudioClip ac, float vol)
	{
		m_audio.PlayOneShot(ac, vol);
	}

	public static void Play(AudioClip ac, float vol = 1f)
	{
		g_instance.play(ac, vol);
	}
}
