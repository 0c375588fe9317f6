/*
 * Describes the intro as three timed parts whose durations are set in the Inspector. Play builds
 * the part array on its first call, then asks Cutscenes whether the elapsed time since startTime
 * has passed all the parts.
 */
using System;
using UnityEngine;

[Serializable]
public class Intro
{
    public enum IntroPart
    {
        P1,
        P2,
        P3
    }

    public float P1Duration;
    public float P2Duration;
    public float P3Duration;

    private CutscenePart[] Parts;

    private void Init()
    {
        Parts = new CutscenePart[]
        {
            new CutscenePart((int)IntroPart.P1, P1Duration),
            new CutscenePart((int)IntroPart.P2, P2Duration),
            new CutscenePart((int)IntroPart.P3, P3Duration)
        };
    }

    public void Play(float startTime, float currentTime, out bool finished)
    {
        if (Parts == null)
            Init();
        float t;
        Cutscenes.GetCurrentPart(startTime, currentTime, Parts, out t, out finished);
    }
}
