using UnityEngine;
using System;
using System.Collections;

public class PlayerObject : MonoBehaviour
{	
	/// <summary>
	/// player Object with loaded Player data.
	/// </summary>
	public PlayerData playerData;	
	public DataBase database;

	public DateTime currentDate;
	public DateTime oldDate;
	public Queue eventQ;

	/// <summary>
	/// The database reference is fetched in Awake, so it is set before any Start on other
	/// components.
	/// </summary>
	void Awake(){
		database = DataBase.Instance();
	}
}
