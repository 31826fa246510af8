/*
 * Process-wide static login id, token and password; PVPNetwork sends the id and token.
 */
using UnityEngine;
using System;

[Serializable]
public class UserInfo{
	public static string userId;
	public static string token;
	public static string userPassword;
}
