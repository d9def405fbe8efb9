/*
 * Plays SoundClip when pressed, replays it while the press is held, and plays it on value changes.
 * FTimeSoundDelay is a shared countdown: each play resets it to TimeSoundDelay, so with 0.3 a held
 * press beeps about every 0.3 s, and OnValueChange stays silent until the countdown ends.
 */
using UnityEngine;

public class BeepsOnPress : MonoBehaviour
{
    public AudioClip SoundClip;
    public AudioSource SoundSource;

    public float FTimeSoundDelay = 0;
    public bool DoPlay = false;
    public float TimeSoundDelay = 0.3f;

    private void OnPress(bool isPressed)
    {
        DoPlay = isPressed;
        if (isPressed)
        {
            SoundSource.PlayOneShot(SoundClip);
            FTimeSoundDelay = TimeSoundDelay;
        }
    }

    private void Update()
    {
        // Repeats once the timer has run down to zero or below.
        if (DoPlay && FTimeSoundDelay <= 0)
        {
            SoundSource.PlayOneShot(SoundClip);
            FTimeSoundDelay = TimeSoundDelay;
        }
        if(FTimeSoundDelay>0) FTimeSoundDelay -= Time.deltaTime;
    }

    public void OnValueChange()
    {
        if (FTimeSoundDelay <= 0)
        {
            SoundSource.PlayOneShot(SoundClip);
            FTimeSoundDelay = TimeSoundDelay;
        }
        
    }
}
