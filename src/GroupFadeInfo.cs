/*
 * Serializable state for one group volume fade: the target volume, the per-step change, and a
 * completion callback.
 */
using System;
using UnityEngine;

[Serializable]
public class GroupFadeInfo {
    public bool IsActive = true;

    public MasterAudioGroup ActingGroup;
    public string NameOfGroup;
    public float TargetVolume;
    public float VolumeStep;

    public Action<string> completionAction;
}
