/*
 * Envelope each server reply is parsed into: success flag, message, int code and a data string.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkResponse
{
    public string message;
    public int intValue;
    public bool success;
    public string data;
}
