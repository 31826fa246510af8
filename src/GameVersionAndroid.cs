/*
 * Serializable version record for Android builds, with fields for the version, the download link
 * and the update flags.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class GameVersionAndroid
{
    public int versionCode;
    public string versionName;
    public bool requireFullDownload;
    public bool critical;
    public bool activationRequired;
    public string downloadUrl;
    public string description;
    public int announcementId;
}
