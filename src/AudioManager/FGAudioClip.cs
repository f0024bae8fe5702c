/*
 * Inspector-serializable pairing of an audio clip with a simultaneous-play limit.
 */
using System;
using UnityEngine;

[Serializable]
public class FGAudioClip
{
    public AudioClip audioClip;
    public int maxSimultaneous = -1;
}
