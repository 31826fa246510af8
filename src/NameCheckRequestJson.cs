/*
 * Serializable body for the name check: account id, session token and the proposed name.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NameCheckRequestJson
{
    public string id;
    public string token;
    public string charName;
}
