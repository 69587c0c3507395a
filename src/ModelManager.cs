/*
 * Plays the break or damage sound on the first AudioSource found in the scene; a break also ends
 * the test in the UI.
 */
using UnityEngine;

public class ModelManager : MonoBehaviour
{
    public AudioClip breakSound;

    public AudioClip damageSound;

    // Methods

    public void OnGirderBreak()
    {
        FindObjectOfType<AudioSource>().PlayOneShot(breakSound);
        Singleton<UIManager>.Instance.OnTestEnded();
    }

    public void OnGirderDamaged()
    {
        FindObjectOfType<AudioSource>().PlayOneShot(damageSound);
    }
}
